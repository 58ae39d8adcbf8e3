using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 仓库调拨单
    /// </summary>
    public class CargolistLog
    {
        /// <summary>
        /// Numeric key that detail lines reference through their OrderID; ListType uses 1 in, 2
        /// out, 3 transfer.
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 单据类型（1入库 2出库 3调拨）
        /// </summary>
        public int ListType { get; set; }

        /// <summary>
        /// 入库门店
        /// </summary>
        public string InShop { get; set; }

        /// <summary>
        /// 发起门店
        /// </summary>
        public string OutShop { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        public long VldTime { get; set; }

        /// <summary>
        /// 数量合计
        /// </summary>
        public decimal GoodsCount { get; set; }

        /// <summary>
        /// 成交金额合计
        /// </summary>
        public decimal GoodsAmount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 审核状态
        /// </summary>
        public int ApplyStatus { get; set; }

        /// <summary>
        /// 审核时间
        /// </summary>
        public long ApplyTime { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string ApplyUid { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 发起门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 操作用户
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        public long CreateTime { get; set; }       

        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }

        /// <summary>
        /// 关联单据ID
        /// </summary>
        public long? FormOrderID { get; set; }

        /// <summary>
        /// 关联单据号
        /// </summary>
        public string FormOrderCode { get; set; }
        

    


    }
}
