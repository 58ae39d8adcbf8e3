using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Goods row for the mall management list. ShelvesStatus uses -1 for shelves that expired on
    /// their own, which the shelving DTO below does not offer.
    /// </summary>
    public class MPGoodsDto
    {
        /// <summary>
        /// Goods key, matched by MpGoodsShelvesDto.Id when shelving.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 1=实物商品，2=虚拟商品
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 商品特价
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// -1=已到期下架，0=未上架，1=已上架
        /// </summary>
        public int ShelvesStatus { get; set; }
        /// <summary>
        /// 运费模板名称
        /// </summary>
        public string TemplateName { get; set; }
    }

    /// <summary>
    /// Shelving request for one goods item. FixedFreight applies only when FreightTemplate is 1.
    /// Any other value means FreightTemplateID is used.
    /// </summary>
    public class MpGoodsShelvesDto
    {
        /// <summary>
        /// Key of the goods being shelved or unshelved.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 上架状态（0=未上架，1=已上架）
        /// </summary>
        public int ShelvesStatus { get; set; }
        /// <summary>
        /// 运费模板=1为固定运费否则为模板
        /// </summary>
        public int FreightTemplate { get; set; }
        /// <summary>
        /// 固定运费
        /// </summary>
        public decimal FixedFreight { get; set; }
        /// <summary>
        /// 运费模板ID
        /// </summary>
        public string FreightTemplateID { get; set; }
    }
    /// <summary>
    /// Carousel and detail images for one goods item. There are five fixed slots of each kind, so a
    /// sixth image has no slot.
    /// </summary>
    public class MpGoodsInfoIutputDto
    {
        /// <summary>
        /// Key of this image record, separate from GoodsID.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 轮播图1
        /// </summary>
        public string GoodImage1 { get; set; }
        /// <summary>
        /// 轮播图2
        /// </summary>
        public string GoodImage2 { get; set; }
        /// <summary>
        /// 轮播图3
        /// </summary>
        public string GoodImage3 { get; set; }
        /// <summary>
        /// 轮播图4
        /// </summary>
        public string GoodImage4 { get; set; }
        /// <summary>
        /// 轮播图5
        /// </summary>
        public string GoodImage5 { get; set; }
        /// <summary>
        /// 详情图1
        /// </summary>
        public string DetailImage1 { get; set; }
        /// <summary>
        /// 详情图2
        /// </summary>
        public string DetailImage2 { get; set; }
        /// <summary>
        /// 详情图3
        /// </summary>
        public string DetailImage3 { get; set; }
        /// <summary>
        /// 详情图4
        /// </summary>
        public string DetailImage4 { get; set; }
        /// <summary>
        /// 详情图5
        /// </summary>
        public string DetailImage5 { get; set; }
    }
    /// <summary>
    /// Adds the goods name for display. The name is output only, so it is not part of the input
    /// shape.
    /// </summary>
    public class MpGoodsInfoOutputDto: MpGoodsInfoIutputDto
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
    }
    /// <summary>
    /// One category node. ParentID links a child to its parent category.
    /// </summary>
    public class MpGoodsClassDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 类别名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 父级ID
        /// </summary>
        public string ParentID { get; set; }
    }
    /// <summary>
    /// A top-level category with its children nested one level deep. Deeper levels have no place in
    /// this shape.
    /// </summary>
    public class MpAllGoodsClassDto
    {
        /// <summary>
        /// Category key. Sub-categories carry it as their ParentID.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Display name of the top-level category.
        /// </summary>
        public string ClassName { get; set; }
        //子类集合
        public List<MpGoodsClassDto> SubGoodsClassList { get; set; }
    }
    /// <summary>
    /// Goods search from the mini-shop. OpenID and AppID identify the caller. Key and ClassID
    /// narrow the results.
    /// </summary>
    public class MPGoodsListFilterDto
    {
        /// <summary>
        /// Member's OpenID within the app named by AppID.
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// App the OpenID belongs to. An OpenID is only meaningful together with its AppID.
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// 搜索
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassID { get; set; }
    }
    /// <summary>
    /// Goods row for the mini-shop list. IsDiscount selects among 0 no discount, 1 discount price
    /// and 2 member discount. MinDiscount is the lowest discount allowed.
    /// </summary>
    public class MPGoodsListInfoDto
    {
        /// <summary>
        /// Goods key used by the detail and specification lookups.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 所属分类
        /// </summary>
        public string GoodsClass { get; set; }
        /// <summary>
        /// 父级分类
        /// </summary>
        public string ParentClassID { get; set; }
        /// <summary>
        /// 商品销量
        /// </summary>
        public int SalesVolume { get; set; }
        /// <summary>
        /// 商品类型 默认 1=实物商品
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 会员价可不填写，后台可配置
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 主图 
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 是否积分商品 1=是 否
        /// </summary>
        public int IsPoint { get; set; }
        /// <summary>
        /// 商品兑换积分
        /// </summary>
        public decimal PointType { get; set; }
        /// <summary>
        /// 允许折扣 0 =不折扣 1=折扣价 2=享受会员折扣
        /// </summary>
        public int IsDiscount { get; set; }
        /// <summary>
        /// 最低折扣
        /// </summary>
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// 商品单位 默认 件
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 商品特价
        /// </summary>
        public decimal Specials { get; set; }
        /// <summary>
        /// 商品总库存
        /// </summary>
        public decimal StockNum { get; set; }
        /// <summary>
        /// 重量商品
        /// </summary>
        public int IsWeighable { get; set; }
        /// <summary>
        /// Specification type, with no documented values here. The group-buying DTOs document 1 as
        /// single and 2 as multiple specifications.
        /// </summary>
        public int SpecsType { get; set; }
        /// <summary>
        /// Specification list serialized as a single string.
        /// </summary>
        public string SpecsList { get; set; }
        /// <summary>
        /// Display name of the selected or default specification.
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 启用口味规格
        /// </summary>
        public int IsEnableGoodsFlavor { get; set; }
        /// <summary>
        /// 售卖价格类型 1=规格外 2=计价 4=启用规格
        /// </summary>
        public int SellingPriceType { get; set; }
    }
    /// <summary>
    /// Detail view of one goods item. It adds five carousel and five detail image slots plus a
    /// remark to the list row.
    /// </summary>
    public class MPGoodsInfoDto: MPGoodsListInfoDto
    {
        /// <summary>
        /// 商品销量
        /// </summary>
        public int SalesVolume { get; set; }
        /// <summary>
        /// 商品轮播图片1
        /// </summary>
        public string GoodImage1 { get; set; }
        /// <summary>
        /// 商品轮播图片2
        /// </summary>
        public string GoodImage2 { get; set; }
        /// <summary>
        /// 商品轮播图片3
        /// </summary>
        public string GoodImage3 { get; set; }
        /// <summary>
        /// 商品轮播图片4
        /// </summary>
        public string GoodImage4 { get; set; }
        /// <summary>
        /// 商品轮播图片5
        /// </summary>
        public string GoodImage5 { get; set; }
        /// <summary>
        /// 商品详情图片1
        /// </summary>
        public string DetailImage1 { get; set; }
        /// <summary>
        /// 商品详情图片2
        /// </summary>
        public string DetailImage2 { get; set; }
        /// <summary>
        /// 商品详情图片3
        /// </summary>
        public string DetailImage3 { get; set; }
        /// <summary>
        /// 商品详情图片4
        /// </summary>
        public string DetailImage4 { get; set; }
        /// <summary>
        /// 商品详情图片5
        /// </summary>
        public string DetailImage5 { get; set; }
        /// <summary>
        /// 商品备注
        /// </summary>
        public string Remark { get; set; }
    }
    /// <summary>
    /// Identifies one specification of a goods item by key/value pairs chosen in the mini-shop.
    /// </summary>
    public class MPGoodsSpecsInfoInputDto
    {
        /// <summary>
        /// App the OpenID belongs to.
        /// </summary>
        public string AppID { get; set; }
        /// <summary>
        /// Member making the selection.
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// One entry per specification key. Each key maps to the chosen value.
        /// </summary>
        public List<MPGoodsSpecsKVInputDto> GoodsSpecsKVList { get; set; }
    }
    /// <summary>
    /// One chosen pair: a specification key and the value picked for it.
    /// </summary>
    public class MPGoodsSpecsKVInputDto
    {
        /// <summary>
        /// Specification key, such as a size or flavor dimension.
        /// </summary>
        public string SpecsKeyID { get; set; }
        /// <summary>
        /// Value chosen under that key.
        /// </summary>
        public string SpecsValueID { get; set; }
    }

    /// <summary>
    /// Goods name together with how often it was searched.
    /// </summary>
    public class GoodsSearchInfoDto {
        /// <summary>
        /// Goods name as searched.
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// Search count used to rank names.
        /// </summary>
        public int SearchNum { get; set; }
    }

    /// <summary>
    /// Quantity sold for one goods item.
    /// </summary>
    public class MPGoodsSalesVolumeDto
    {
        /// <summary>
        /// Goods the count belongs to.
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// Quantity sold, in whole units.
        /// </summary>
        public int Number { get; set; }
    }
}
