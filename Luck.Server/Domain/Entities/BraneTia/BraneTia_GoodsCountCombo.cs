namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商品组合表
    /// </summary>
    public class BraneTia_GoodsCountCombo : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 组合编号
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 组合名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 购买组合数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 购买总次数
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 是否参与积分(0:否;1:是)
        /// </summary>
        public byte IsPoint { get; set; }

        /// <summary>
        /// 积分计算方式(0:消费满足多少金额积一分;1：消费多少金额积一分)
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 是否可拆零(0:否;1:是)
        /// </summary>
        public byte IsDiscount { get; set; }

        /// <summary>
        /// 最低折扣
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 是否删除(0.正常;1.已删除)
        /// </summary>
        public byte IsDelete { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 组合商品JSON
        /// </summary>
        public string ComboDetail { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion
    }

    /// <summary>
    /// 商品计次详情字段
    /// </summary>
    public class CountComboData
    {
        /// <summary>
        /// One line of a count-based combo. It has the same fields as BraneTia_ComboData but is a
        /// separate type, so a change to one does not carry over to the other.
        /// </summary>
        public string Id
        {
            get;
            set;
        }
        public string GoodsID
        {
            get;
            set;
        }
        public string GoodsName
        {
            get;
            set;
        }
        /// <summary>
        /// 商品类型(0:标准;1:计次)
        /// </summary>
        public byte GoodsType
        {
            get;
            set;
        }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Qty
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 商品计次详情汇总字段
    /// </summary>
    public class CountComboList
    {
        public string Id
        {
            get;
            set;
        }
        public string GoodsID
        {
            get;
            set;
        }
        public string GoodsName
        {
            get;
            set;
        }
        /// <summary>
        /// 商品售价
        /// </summary>
        public decimal Price
        {
            get;
            set;
        }
        /// <summary>
        /// 商品类型(0:标准;1:计次)
        /// </summary>
        public byte Type
        {
            get;
            set;
        }
        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal TotalNum
        {
            get;
            set;
        }
    }
}
