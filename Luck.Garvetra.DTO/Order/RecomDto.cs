using System.ComponentModel;

namespace Luck.Garvetra.DTO.Order
{
    /// <summary>
    /// 推荐人统计搜索Dto
    /// </summary>
    public class RecomSearchDto
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public long STime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string MemLevel { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 多个门店id
        /// </summary>
        public string dataLimitShopIdList { get; set; }
    }

    /// <summary>
    /// 推荐人统计Dto
    /// </summary>
    public class RecomDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string Id { get; set; }
        
        /// <summary>
        /// 车牌
        /// </summary>
        [Description("车牌号")]
        public string PlateNumber { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        [Description("会员卡号")]
        public string CardID { get; set; }

        /// <summary>
        /// 会员卡姓名
        /// </summary>
        [Description("会员姓名")]
        public string CardName { get; set; }

        /// <summary>
        /// 会员等级名称
        /// </summary>
        [Description("会员等级")]
        public string LevelName { get; set; }

        /// <summary>
        /// 推荐数量
        /// </summary>
        [Description("推荐人数")]
        public int RecomCount { get; set; }

        /// <summary>
        /// 推荐人消费汽油总数量
        /// </summary>
        [Description("推荐人消费汽油总数量")]
        public string SumGasoline { get; set; }
        
        /// <summary>
        /// 推荐人消费汽油总金额
        /// </summary>
        [Description("推荐人消费汽油总金额")]
        public string SumGasolineMoney { get; set; }

        /// <summary>
        /// 推荐人消费柴油总数量
        /// </summary>
        [Description("推荐人消费柴油总数量")]
        public string SumDieseloil { get; set; }
        
        /// <summary>
        /// 推荐人消费柴油总金额
        /// </summary>
        [Description("推荐人消费柴油总金额")]
        public string SumDieseloilMoney { get; set; }
        
        /// <summary>
        /// 推荐人消费天然气总数量
        /// </summary>
        [Description("推荐人消费天然气总数量")]
        public string SumGasoil { get; set; }
        
        /// <summary>
        /// 推荐人消费天然气总金额
        /// </summary>
        [Description("推荐人消费天然气总金额")]
        public string SumGasoilMoney { get; set; }
    }
}
