using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Empty placeholder type, with no members.
    /// </summary>
    public class MPDesignDto
    {
    }
    /// <summary>
    /// 选中添加的商品分类Dto
    /// </summary>
    public class MPGoodsClassSelectDto
    {
        /// <summary>
        /// 二级分类Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品二级分类名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 商品一级分类
        /// </summary>
        public string ParentID { get; set; }
    }
    /// <summary>
    /// 选中添加的上架商品Dto
    /// </summary>
    public class MPShelfGoodsSelectDto
    {
        /// <summary>
        /// 关联ShopGoods的Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品分类名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品条码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 特惠价格
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 商品销量
        /// </summary>
        public int SalesVolume { get; set; }
    }

    /// <summary>
    /// 选中添加的优惠券Dto
    /// </summary>
    public class MPCouponSelectDto
    {
        /// <summary>
        /// 优惠券Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 优惠券标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 优惠券类型（1、兑换券；2、代金券；3、折扣券；4、商品券；5商品券满减券）
        /// </summary>
        public int Category { get; set; }

        /// <summary>
        /// 优惠券可用类型：（0、全部；1、门店可用；2、商品可用）
        /// </summary>
        public int UseType { get; set; }

        /// <summary>
        /// 包含使用金额
        /// </summary>
        public decimal WithUseAmount { get; set; }

        /// <summary>
        /// 优惠方式：（1 、金额折扣；2、金额减免；3、抵扣金额）
        /// </summary>
        public int DiscountWay { get; set; }

        /// <summary>
        /// 优惠值
        /// </summary>
        public string DiscountValue { get; set; }

        /// <summary>
        /// 优惠开始值
        /// </summary>
        public string DiscountStartValue { get; set; }

        /// <summary>
        /// 优惠结束值
        /// </summary>
        public string DiscountEndValue { get; set; }

        /// <summary>
        /// 优惠商品条码
        /// </summary>
        public string DiscountGoodsCode { get; set; }

        /// <summary>
        /// 优惠商品名称
        /// </summary>
        public string DiscountGoodsName { get; set; }

        /// <summary>
        /// 有效期类型：（1、固定日期区间；2、领取之日起）
        /// </summary>
        public int ValidType { get; set; }

        /// <summary>
        /// 有效期开始时间
        /// </summary>
        public long ValidStartTime { get; set; }

        /// <summary>
        /// 有效期结束期
        /// </summary>
        public long ValidEndTime { get; set; }

        /// <summary>
        /// 有效天数
        /// </summary>
        public int ValidDays { get; set; }

        /// <summary>
        /// 领取方式
        /// </summary>
        public int ReceiveMode { get; set; }

        /// <summary>
        /// 领取消费
        /// </summary>
        public decimal ReceiveCost { get; set; }
    }

    /// <summary>
    /// Notice chosen for a page design. NoticeTime is a long timestamp.
    /// </summary>
    public class MPNoticeSelectDto
    {
        /// <summary>
        /// 公告ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 公告标题
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// 公告图片
        /// </summary>
        public string NoticeImg { get; set; }

        /// <summary>
        /// 公告内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 发表时间
        /// </summary>
        public long NoticeTime { get; set; }
    }

    /// <summary>
    /// Group-buying activity chosen for a page design. GroupSaleNumber is decimal even though it
    /// counts people.
    /// </summary>
    public class MPGroupbuyingSelectDto
    {
        /// <summary>
        /// 团购ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string ActivityName { get; set; }

        /// <summary>
        /// 商品编号  组合商品2，实物0，卡劵1
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品图片
        /// </summary>
        public string GoodsImage { get; set; }

        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal GoodsPrice { get; set; }

        /// <summary>
        /// 团购价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 成团人数
        /// </summary>
        public int GroupNumber { get; set; }

        /// <summary>
        /// 成功总人次
        /// </summary>
        public decimal GroupSaleNumber { get; set; }

        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
    }

    /// <summary>
    /// Recharge activity chosen for a page design. GiveMoney applies when IsGiveMoney is 1.
    /// </summary>
    public class MPRechargeSelectDto
    {
        /// <summary>
        /// 充值ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 活动标题
        /// </summary>
        public string ActName { get; set; }
        /// <summary>
        /// 最小充值金额
        /// </summary>
        public decimal LimitUsedAmount { get; set; }
        /// <summary>
        /// 是否赠送现金开关 1是0否
        /// </summary>
        public int IsGiveMoney { get; set; }
        /// <summary>
        /// 赠送现金金额
        /// </summary>
        public decimal GiveMoney { get; set; }
    }

    /// <summary>
    /// 模板类别Dto
    /// </summary>
    public class MPTemplateClassDto
    {
        /// <summary>
        /// 模板类别Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 模板类别名称
        /// </summary>
        public string ClassName { get; set; }
    }

    /// <summary>
    /// 模板Dto
    /// </summary>
    public class MPTemplateDto
    {
        /// <summary>
        /// 模板Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 模板文件URL
        /// </summary>
        public string TemplateUrl { get; set; }
        /// <summary>
        /// 模板预览图
        /// </summary>
        public string ImgUrl { get; set; }
        /// <summary>
        /// 应用次数
        /// </summary>
        public int UseNum { get; set; }
        /// <summary>
        /// 预览URL
        /// </summary>
        public string PreviewUrl { get; set; }
        
    }
}
