using Luck.Common.Extensions;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 积分变动记录查询
    /// </summary>
    public class PointLogFilterDto
    {
        /// <summary>
        /// 查询过滤-变动时间开始
        /// </summary>
        public long BTime { get; set; }

        /// <summary>
        /// 查询过滤-变动时间结束
        /// </summary>
        public long ETime { get; set; }

        /// <summary>
        /// 查询过滤-积分类型（1：积分增加 2：积分抵扣）
        /// </summary>
        public int? PointType { get; set; }

        /// <summary>
        /// 查询过滤-会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 查询过滤-门店编码
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 查询过滤-操作员编码
        /// </summary>
        public string CreateUid { get; set; }
    }

    /// <summary>
    /// 积分变动输出dto
    /// </summary>
    public class PointLogOutputDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 变动积分
        /// </summary>
        public decimal ChangePoint { get; set; }

        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员姓名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 手机号
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员头像
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 发生门店
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
    }
}
