namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 商品信息表
    /// </summary>
    public sealed class BraneTia_GoodsInfo : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 不加载数据库字段，统一判断加载
        /// </summary>
        public BraneTia_GoodsInfo()
        { }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品简称
        /// </summary>
        public string NameCode { get; set; }

        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClass { get; set; }

        /// <summary>
        /// 商品类型(0:标准;1:计次)
        /// </summary>
        public byte GoodsType { get; set; }

        /// <summary>
        /// 售价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 售价单位(0:元;1:份)
        /// </summary>
        public byte PriceUnit { get; set; }

        /// <summary>
        /// 价格份数
        /// </summary>
        public int PriceNum { get; set; }

        /// <summary>
        /// 成本价
        /// </summary>
        public decimal XPrice { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// 是否参与积分(0:否;1:是)
        /// </summary>
        public byte IsPoint { get; set; }

        /// <summary>
        /// 积分计算方式(0:消费满足多少金额积一分;1：消费多少金额积一分)
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 最低折扣(1表示无折扣，小于1的小数表示折扣)
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 是否可拆零(0:否;1:是)
        /// </summary>
        public byte IsDiscount { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 是否删除(0.正常;1.已删除)
        /// </summary>
        public byte IsDelete { get; set; }

        /// <summary>
        /// 是否是彩页商品:0普通,1彩页
        /// </summary>
        public byte IsGift { get; set; }

        /// <summary>
        /// 兑换所需积分
        /// </summary>
        public decimal ExchangePoint { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 主账户编号
        /// </summary>
        public string MasterID { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }

        /// <summary>
        /// 特效：0无,1满减,2限时特价,3限时秒杀
        /// </summary>
        public decimal Specials { get; set; }

        /// <summary>
        /// 上架状态：0已下架,1已上架
        /// </summary>
        public byte IsShelf { get; set; }

        /// <summary>
        /// 运费模板id
        /// </summary>
        public string FreightTemplateID { get; set; }
        #endregion
    }
}
