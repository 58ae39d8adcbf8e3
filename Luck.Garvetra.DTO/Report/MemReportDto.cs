using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Report
{
    /// <summary>
    /// 会员用户统计
    /// </summary>
    public class vipCountDto
    {
        /// <summary>
        /// 会员数量
        /// </summary>
        public int MemCount { get; set; }

        /// <summary>
        /// 会员消费金额
        /// </summary>
        public decimal MemConsumeMoney { get; set; }

        /// <summary>
        /// 会员充值总金额
        /// </summary>
        public decimal MemTopUpTotalMoney { get; set; }
    }

    /// <summary>
    /// 会员概述
    /// </summary>
    public class MemClassDto
    {
        /// <summary>
        /// 会员分类消费饼状图
        /// </summary>
        public List<MemberConsumptionDto> MemberConsumptionDto { get; set; }

        /// <summary>
        /// 会员分类储值饼状图
        /// </summary>
        public List<MemberOfTheStoredValueDto> MemberOfTheStoredValueDto { get; set; }

        /// <summary>
        /// 会员用户统计
        /// </summary>
        public vipCountDto vipCountDtos { get; set; }
    }

    /// <summary>
    /// 会员分类消费饼状图容器
    /// </summary>
    public class MemberConsumptionDto
    {
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal ConsumeMoney { get; set; }
    }

    /// <summary>
    /// 会员分类储值饼状图容器
    /// </summary>
    public class MemberOfTheStoredValueDto
    {
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string CardName { get; set; }


        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal TopUpMoney { get; set; }
    }
}
