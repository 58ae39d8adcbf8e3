/*
 * Plain property bags for goods, combos, flavors, specifications, time billing and batch purchase
 * or transfer rows, with input shapes paired against list, detail and API output shapes. Only
 * three members hold logic, all read-only: a goods-plus-service total, and two parsers that turn a
 * colon-separated time string into an integer. Input shapes carry data-annotation attributes,
 * which take effect only when a validator such as model binding runs them; nothing here checks a
 * value when it is assigned. Several shapes nest lists of other shapes, and one specification node
 * nests lists of its own type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;


namespace Luck.Garvetra.DTO
{
    public class ComboGoodsInfoDto
    {
        /// <summary>
        /// Combo input validates only ComboCode and ComboName; every other member, Id included,
        /// accepts any value, null among them.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// RegularExpressionAttribute treats null and empty as valid, and the {0,20} bound would
        /// also let "" through. [Required] rejects null and, with its default AllowEmptyStrings of
        /// false, empty or whitespace-only text. Together they give one to twenty ASCII letters or
        /// digits, so "AB12" passes and "AB-12" fails on the hyphen.
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9]{0,20}$", ErrorMessage = "必须是字母,数字组成，输入长度1-20位字符")]
        public string ComboCode { get; set; }
        /// <summary>
        /// The pattern admits ASCII letters, digits, underscore, CJK characters from U+4E00 to
        /// U+9FA5, any whitespace and the listed dot, bracket, dash and bar symbols, up to twenty
        /// in all. "Set A (L)" passes and "Set#1" fails on '#'. A whitespace-only name is stopped
        /// by [Required], not by the pattern.
        /// </summary>
        [Required]
        [RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FA5\s\·\（\）\-\【\】\|\(\)]{0,20}$", ErrorMessage = "必须是中文、字母、数字、常用符号(·、（、）、-、【、】、|、(、))组成，输入长度1-20位字符")]
        public string ComboName { get; set; }
        public int ComboType { get; set; }
        public decimal Number { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// The Is* members are ints rather than bools; other shapes in this file document 1 as on
        /// and 0 as off for IsPoint and IsDiscount.
        /// </summary>
        public int IsPoint { get; set; }
        public decimal PointType { get; set; }
        public int IsDiscount { get; set; }
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// ComboDetail is one string here, but ComboGoodsInfoAPIDto declares the member as a
        /// List&lt;GoodsDetailDto&gt;. Converting between the two shapes therefore needs an
        /// explicit step, and a mapper that matches by member name cannot copy it as is.
        /// </summary>
        public string ComboDetail { get; set; }
        public string Remark { get; set; }
        public string ShopID { get; set; }

        public string Images { get; set; }
    }


    /// <summary>
    /// API variant of the combo input, with ComboDetail as structured lines and different rules on
    /// code and name.
    /// </summary>
    public class ComboGoodsInfoAPIDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Only presence is checked: any non-blank code of any length or character set passes,
        /// unlike the 1–20 alphanumeric rule on ComboGoodsInfoDto.ComboCode.
        /// </summary>
        [Required]
        public string ComboCode { get; set; }
        /// <summary>
        /// The + quantifier needs at least one character and sets no upper length. It allows ASCII
        /// letters, digits, underscore and CJK from U+4E00 to U+9FFF, a wider block than the U+9FA5
        /// limit on the other combo name. Spaces and brackets are rejected, so "Set A" passes
        /// ComboGoodsInfoDto but fails here.
        /// </summary>
        [Required]
        [RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$", ErrorMessage = "必须是字母,数字,汉字,下划线")]
        public string ComboName { get; set; }
        public int ComboType { get; set; }
        public decimal Number { get; set; }
        public decimal Price { get; set; }
        public int IsPoint { get; set; }
        public decimal PointType { get; set; }
        public int IsDiscount { get; set; }
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// Each GoodsDetailDto entry names one goods item and its Qty within this combo.
        /// </summary>
        public List<GoodsDetailDto> ComboDetail { get; set; }
        public string Remark { get; set; }
        public string ShopID { get; set; }
        public string Images { get; set; }
    }


    /// <summary>
    /// One line of a combo: which goods item, how many, and its type and picture for display. Qty
    /// is a decimal, so a fractional amount such as 0.5 fits.
    /// </summary>
    public class GoodsDetailDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal Qty { get; set; }
        public int GoodsType { get; set; }
        public string GoodsTypeName { get; set; }
        public string Images { get; set; }
    }


    /// <summary>
    /// Counterpart of GoodsDetailDto used by BaseCountGoodsAPIDto.ComboDetail. In place of type and
    /// image it carries two ints, EffectiveValue and EffectiveType, whose codes these types do not
    /// define.
    /// </summary>
    public class CountGoodsDetailDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public decimal Qty { get; set; }
        public int EffectiveValue { get; set; }
        public int EffectiveType { get; set; }
    }


    /// <summary>
    /// 组合商品详情列表商品Dto
    /// </summary>
    public class ComboDetailOutputDto : GoodsDetailDto
    {
        /// <summary>
        /// 是否称重 1-是 0-否
        /// </summary>
        public int IsWeighable { set; get; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { set; get; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { set; get; }
    }

    /// <summary>
    /// 商品组合输出Dto(列表用)
    /// </summary>
    public class ComboGoodsInfoOutDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 组合款号
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 组合名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 促销组合数量
        /// </summary>
        public decimal Number { set; get; }

        /// <summary>
        /// 组合类型
        /// </summary>
        public int ComboType { set; get; }

        public string Images { get; set; }
    }

    /// <summary>
    /// 商品组合输出详情Dto
    /// </summary>
    public class ComboGoodsDetailOutDto
    {
        /// <summary>
        /// The detail shape repeats every member of ComboGoodsInfoOutDto and adds the line items,
        /// shop, remark and point and discount settings. It does not inherit from the list shape,
        /// so a member added there must be added here by hand for the two to stay aligned.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 组合款号
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 组合名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 原价
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 促销组合数量
        /// </summary>
        public decimal Number { set; get; }

        /// <summary>
        /// 组合类型
        /// </summary>
        public int ComboType { set; get; }

        public string Images { get; set; }

        /// <summary>
        /// 商品组合明细
        /// </summary>
        public List<ComboDetailOutputDto> ComboDetail { set; get; }

        public string ShopID { get; set; }
        public string Remark { set; get; }

        /// <summary>
        ///  1-积分抵现  0-不积分抵现
        /// </summary>
        public int IsPoint { set; get; }

        /// <summary>
        /// 积分抵现规则
        /// </summary>
        public decimal PointType { set; get; }

        /// <summary>
        /// 1-启用折扣  0-禁用折扣
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 折扣限制
        /// </summary>
        public decimal MinDiscount { get; set; }
    }

    /// <summary>
    /// 商品风味投放Dto
    /// </summary>
    public class GoodsFlavorDto
    {
        /// <summary>
        /// A flavor group is tied to one goods item by GoodsID and owns its choices through
        /// ItemList, whose entries point back by the same FlavorID. SelectType, IsMustBeSelected
        /// and the minimum and maximum item counts are plain ints with no range check, so this type
        /// itself does not keep MinSelectedItems at or below MaxSelectedItems or ItemList.Count.
        /// </summary>
        public string FlavorID { get; set; }
        public string GoodsID { get; set; }
        public string FlavorName { get; set; }

        /// <summary>
        /// 选择类型 1-选择1项 2-选择N项
        /// </summary>
        public int SelectType { get; set; }

        /// <summary>
        /// 是否必选
        /// </summary>
        public int IsMustBeSelected { get; set; }

        /// <summary>
        /// 最少选择项目数
        /// </summary>
        public int MinSelectedItems { get; set; }

        /// <summary>
        /// 最多选择项目数
        /// </summary>
        public int MaxSelectedItems { get; set; }

        /// <summary>
        /// 风味List
        /// </summary>
        public List<GoodsFlavorValueDto> ItemList { get; set; }
    }

    /// <summary>
    /// 商品风味投放详情List
    /// </summary>
    public class GoodsFlavorValueDto
    {
        /// <summary>
        /// One selectable choice in a flavor group. ItemPrice is a decimal amount, and IsSelected
        /// is an int flag rather than a bool.
        /// </summary>
        public string FlavorValueID { get; set; }
        public string FlavorID { get; set; }
        public string ItemName { get; set; }
        public decimal ItemPrice { get; set; }
        public int IsSelected { get; set; }
    }

    /// <summary>
    /// 订单详情商品风味List
    /// </summary>
    public class OrderDetailGoodsFlavorValueDto
    {
        /// <summary>
        /// Keeps the IDs, name and price of GoodsFlavorValueDto and drops IsSelected, so copying
        /// between the two by member name moves everything except that flag.
        /// </summary>
        public string FlavorID { get; set; }
        public string FlavorValueID { get; set; }
        public string ItemName { get; set; }
        public decimal ItemPrice { get; set; }
    }

    /// <summary>
    /// 微信商品查询dto
    /// </summary>
    public class WxGoodsListDto
    {
        /// <summary>
        /// Listing row for goods. Price, Specials and DiscountPrice are three separate stored
        /// decimals; nothing here derives one from another, so whoever builds the row sets each
        /// one.
        /// </summary>
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string NameCode { get; set; }
        public decimal Price { get; set; }
        public decimal ExchangePoint { get; set; }
        /// <summary>
        /// StockNum and TotalNumber are separate values; GoodsInfoDto documents TotalNumber as
        /// stock summed over member accounts and this shop, so the two can differ.
        /// </summary>
        public decimal StockNum { get; set; }
        public decimal TotalNumber { get; set; }
        public decimal MinDiscount { get; set; }
        public int IsDiscount { get; set; }
        public decimal Specials { get; set; }
        public string GoodsClass { get; set; }
        public decimal DiscountPrice { get; set; }
        public string Images { get; set; }
        public int GoodsType { get; set; }
        public string MeasureUnit { get; set; }
    }

    /// <summary>
    /// Ranking row: TotalNumbers is an int count attached to one goods ID, code and name. Ordering
    /// is up to whoever builds the list.
    /// </summary>
    public class GoodsTopDto
    {
        public int TotalNumbers { get; set; }
        public string GoodsID { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
    }

    public class GoodsListPageStatementDto
    {
       /// <summary>
       /// Computed on every read from GoodsNum + ServiceNum and has no setter, so it cannot drift
       /// from its parts: with GoodsNum 12 and ServiceNum 3 it reports 15. A JSON serializer writes
       /// it out, but it cannot be set from input and is always recomputed from the two counts.
       /// </summary>
       public int TotalNum { get => GoodsNum + ServiceNum; }//商品数量
        public int GoodsNum { get; set; }       //商品数量
        public int ServiceNum { get; set; }     //服务数量

        /// <summary>
        /// The four stock bands are independent counters set by the caller. Nothing here checks
        /// that they add up to TotalNum or that the bands do not overlap.
        /// </summary>
        public int Lowerthan0 { get; set; }     //0库存的数量  小于等于0
        public int Lowerthan5 { get; set; }     //小于5库存的数量 但大于0
        public int Lowerthan10 { get; set; }    //小于10库存的数量 但大于5
        public int Lowerthan15 { get; set; }    //小于15库存的数量 但大于10

        /// <summary>
        /// The three newest-name slots are fixed fields rather than a list; a slot that is not set
        /// stays null.
        /// </summary>
        public string GoodsNameTop1 { get; set; }//最新创建的商品名称
        public string GoodsNameTop2 { get; set; }//最新创建的商品名称
        public string GoodsNameTop3 { get; set; }//最新创建的商品名称
    }

    /// <summary>
    /// 服务基本信息表
    /// </summary>
    public class ServiceGoodsBaseInfoDto : BaseGoodsTableDto
    {
    }

    /// <summary>
    /// Shared table row for goods. ServiceGoodsBaseInfoDto derives from it without adding members,
    /// so both serialize to the same shape and differ only in type name. Declaring the subclass
    /// above its base is legal in C#.
    /// </summary>
    public class BaseGoodsTableDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品的简码
        /// </summary>
        public string NameCode { get; set; }
        /// <summary>
        /// 零售价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 赠品标识 1-赠品 0-非赠品
        /// </summary>
        public int IsGift { get; set; }
        /// <summary>
        /// 商品类型标识
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string GoodsTypeName { get; set; }
        /// <summary>
        /// 称重标识 1-称重 0-非称重
        /// </summary>
        public int IsWeighable { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }
    }


    public class BaseGoodsSearchDto
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// isAll is a byte with no documented values. It and the int switches below default to 0
        /// when a request leaves them out, so 0 has to be read as the "not given" case.
        /// </summary>
        public byte isAll { get; set; }
        /// <summary>
        /// 商品分类IDs
        /// </summary>
        public string classid { get; set; }
        /// <summary>
        /// 商品是否多规格
        /// </summary>
        public int isSpecs { get; set; }
        /// <summary>
        /// 商品是否上架
        /// </summary>
        public int isShelf { get; set; }
        /// <summary>
        /// 商品是否称重
        /// </summary>
        public int isWeighable { get; set; }
    }

    /// <summary>
    /// Carries the purchase price beside the retail Price. It does not derive from
    /// BaseGoodsTableDto and lacks that type's goods type, weighable and image members, so shared
    /// members are declared twice.
    /// </summary>
    public class BaseGoodsTableXPriceDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品的简码
        /// </summary>
        public string NameCode { get; set; }
        /// <summary>
        /// 零售价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 进货价
        /// </summary>
        public decimal XPrice { get; set; }
        /// <summary>
        /// 赠品标识 1-赠品 0-非赠品
        /// </summary>
        public int IsGift { get; set; }
    }


    /// <summary>
    /// Smallest goods reference: ID, code and name only.
    /// </summary>
    public class BaseGoodsInfoDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
    }

    public class SearchGoodsDto
    {
        public string GoodsName { get; set; }
        public string GoodsClass { get; set; }
        /// <summary>
        /// GoodsType is a byte here, while the goods shapes declare it as an int. LogicPrice and
        /// LogicMinDiscount are byte selectors paired with Price and MinDiscount; these types do
        /// not define their codes.
        /// </summary>
        public byte GoodsType { get; set; }
        public string MasterID { get; set; }
        public Byte LogicPrice { get; set; }
        public decimal Price { get; set; }
        public Byte LogicMinDiscount { get; set; }
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// StartTime and EndTime are nullable, so an omitted bound stays null rather than becoming
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        //自定义字段
        public string FieldName1 { get; set; }
        /// <summary>
        /// Custom-field conditions come in three fixed name/value pairs, so one search holds at
        /// most three of them.
        /// </summary>
        public string FieldValue1 { get; set; }
        public string FieldName2 { get; set; }
        public string FieldValue2 { get; set; }
        public string FieldName3 { get; set; }
        public string FieldValue3 { get; set; }
    }

    /// <summary>
    /// Export row in which every value, price and time included, is already text, so formatting
    /// happens before a row is built. Each caption sits in a Description attribute, so renaming a
    /// property does not change its caption.
    /// </summary>
    public class ExportGoodsDto
    {
        [Description("商品编号")]
        public string GoodsCode { get; set; }
        [Description("商品名称")]
        public string GoodsName { get; set; }
        [Description("商品简码")]
        public string NameCode { get; set; }
        [Description("商品分类")]
        public string ClassName { get; set; }
        [Description("商品类型")]
        public string GoodsType { get; set; }
        [Description("零售价格")]
        public string Price { get; set; }
        [Description("商品特价")]
        public string Specials { get; set; }
        [Description("操作时间")]
        public string CreateTime { get; set; }
        [Description("店铺")]
        public string ShopName { get; set; }
    }

    public class GoodsInfoDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string NameCode { get; set; }
        public string GoodsClass { get; set; }
        public int GoodsType { get; set; }
        public string GoodsTypeName { get; set; }
        public decimal Price { get; set; }
        public decimal XPrice { get; set; }
        public string Images { get; set; }
        public int IsPoint { get; set; }
        public decimal PointType { get; set; }
        public decimal MinDiscount { get; set; }
        public int IsDiscount { get; set; }
        public string Remark { get; set; }
        public int IsGift { get; set; }
        public decimal ExchangePoint { get; set; }
        public string MeasureUnit { get; set; }
        public decimal Specials { get; set; }
        public string ShopID { get; set; }
        /// <summary>
        /// CreateTime is a long rather than a DateTime; its unit and epoch are set by the code that
        /// fills it.
        /// </summary>
        public long CreateTime { get; set; }
        public int IsShelf { get; set; }
        public int ShelvesStatus { get; set; }
        public int IsWeighable { get; set; }
        /// <summary>
        /// 是否启用商品风味 1-启用 0-不启用
        /// </summary>
        public int IsEnableGoodsFlavor { get; set; }
        /// <summary>
        /// 商品风味权限List
        /// </summary>
        public List<GoodsFlavorDto> GoodsFlavorList { get; set; }
        /// <summary>
        /// 商品自定义字段List
        /// </summary>
        public List<GoodsCustomField> GoodsCustomField { get; set; }


        /// <summary>
        ///单规格为0-默认 单规格检查规格类型
        ///双规格为1
        /// </summary>
        public int SpecsType { get; set; }


        /// <summary>
        /// 2020-09-07商品规格重构字段
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// SpecsList is a string here, while GoodsInfoInputDto.SpecsList is a
        /// List&lt;SpecsListDto&gt;; in this shape the list of SpecsListDto rows is AllSpecsList.
        /// Copying by member name between the input and output shapes therefore does not carry
        /// specification rows across.
        /// </summary>
        public string SpecsList { get; set; }

        /// <summary>
        /// codeList keeps its lower-case name in both this shape and GoodsInfoInputDto, so the two
        /// match on it.
        /// </summary>
        public List<SecondaryCodeDto> codeList { get; set; }

        public List<SpecsListDto> AllSpecsList { get; set; }

        /// <summary>
        /// PriceRange is a single text value, separate from the numeric LowSellingPrice and
        /// MaxSellingPrice below.
        /// </summary>
        public string PriceRange { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// 库存数量 2020-09-07 商品规格重构新加字段
        /// </summary>
        public decimal StockNum { get; set; }

        /// <summary>
        /// 商品库存数  合计会员账户本店库存
        /// </summary>
        public decimal TotalNumber { get; set; }

        /// <summary>
        /// 时段计费规则json
        /// </summary>
        public TimeGoodsBillingRulesDto BillingRules { get; set; }

        /// <summary>
        /// 售价类型 0-默认价格 ，1-售价区间
        /// </summary>
        public int SellingPriceType { get; set; }

        /// <summary>
        /// 最低售价
        /// </summary>
        public decimal LowSellingPrice { get; set; }

        /// <summary>
        /// 最高售价
        /// </summary>
        public decimal MaxSellingPrice { get; set; }
    }


    /// <summary>
    /// Output form of one custom-field value: the field ID and its value as text.
    /// </summary>
    public class GoodsCustomField
    {
        public string FieldId { get; set; }
        public string FieldValue { get; set; }
    }


    /// <summary>
    /// Create and edit payload for goods. Validation attributes sit only on code, name, short code,
    /// class and type; every other member is taken as sent.
    /// </summary>
    public class GoodsInfoInputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// Letters, digits and hyphen, up to 30. [Required] removes the empty case that the {0,30}
        /// bound allows, so "A-100" passes and "A 100" fails on the space.
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9\\-]{0,30}$", ErrorMessage = "必须是字母,数字组成，输入长度1-30位字符")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// Only presence is enforced: any non-blank text of any length or character set passes.
        /// </summary>
        [Required]
        public string GoodsName { get; set; }
        /// <summary>
        /// One to fifty ASCII letters or digits, with no hyphen allowed as GoodsCode does, so
        /// "ab-1" fails here.
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9]{0,50}$", ErrorMessage = "必须是字母,数字组成，输入长度1-50位字符")]
        public string NameCode { get; set; }
        [Required]
        public string GoodsClass { get; set; }
        /// <summary>
        /// An int can never be null, so [Required] is met by any value, 0 included.
        /// </summary>
        [Required]
        public int GoodsType { get; set; }
        public decimal Price { get; set; }
        public decimal XPrice { get; set; }
        public string Images { get; set; }
        public int IsPoint { get; set; }
        public decimal PointType { get; set; }
        /// <summary>
        /// The attribute formats the decimal as text and matches that text. The text must be "0",
        /// "1", or "0." followed by at most two digits, so 0.85 passes and 0.855 fails. A decimal
        /// keeps its scale in the text, so a value held as 1.00 gives "1.00", which does not match.
        /// </summary>
        [RegularExpression(@"^(0\.[0-9]{0,2}|0|1)$", ErrorMessage = "只能输入0到1之间的2位小数")]
        public decimal MinDiscount { get; set; }
        public int IsDiscount { get; set; }
        public string Remark { get; set; }
        public int IsGift { get; set; }
        public decimal ExchangePoint { get; set; }
        public string MeasureUnit { get; set; }
        public decimal Specials { get; set; }
        public string ShopID { get; set; }

        /// <summary>
        /// 单双规格标记 0-单规格，1-多规格
        /// </summary>
        public int SpecsType { get; set; }

        /// <summary>
        /// 是否称重 0-不称重 , 1-称重
        /// </summary>
        public int IsWeighable { get; set; }

        /// <summary>
        /// 多规格标题行
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal StockNum { get; set; }
        /// <summary>
        /// 供应商
        /// </summary>
        public string SupplierId { get; set; }
        /// <summary>
        /// 二次编码集合的json
        /// </summary>
        public List<SecondaryCodeDto> codeList { get; set; }
        /// <summary>
        /// 自定义字段集合的json
        /// </summary>
        public List<CustomFieldValueInputDto> CustomFields { get; set; }

        /// <summary>
        /// 规格集合的json
        /// </summary>
        public List<SpecsListDto> SpecsList { get; set; }

        public int Sort { get; set; }

        /// <summary>
        /// 时段计费规则json
        /// </summary>
        public TimeGoodsBillingRulesDto BillingRules { get; set; }

        /// <summary>
        /// 是否启用商品风味 1-启用 0-不启用
        /// </summary>
        public int IsEnableGoodsFlavor { get; set; }
        /// <summary>
        /// 商品风味入参List
        /// </summary>
        public List<GoodsFlavorDto> GoodsFlavorList { get; set; }

        /// <summary>
        /// 售价类型 0-默认价格 ，1-售价区间
        /// </summary>
        public int SellingPriceType { get; set; }

        /// <summary>
        /// 最低售价
        /// </summary>
        public decimal LowSellingPrice { get; set; }

        /// <summary>
        /// 最高售价
        /// </summary>
        public decimal MaxSellingPrice { get; set; }

        public string EditionType { get; set; }
    }

    /// <summary>
    /// Billing rule for timed goods: a start block given as minutes, price and minimum minutes, an
    /// overtime block given the same way, a base Price, and special slots. All amounts are decimals
    /// except ExceedMinMinutes, which is an int.
    /// </summary>
    public class TimeGoodsBillingRulesDto
    {
        public decimal StartMinutes { get; set; }
        public decimal StartPrice { get; set; }
        public decimal StartMinMinutes { get; set; }
        public decimal ExceedMinutes { get; set; }
        public decimal ExceedPrice { get; set; }
        public int ExceedMinMinutes { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Each SpecialTimeSlotDto entry uses its Type to decide which of Weeks, Solt or
        /// StartTime/EndTime carries the rule, as that type's comments describe.
        /// </summary>
        public List<SpecialTimeSlotDto> SpecialTimeSlot { get; set; }
    }

    public class SpecialTimeSlotDto
    {
        /// <summary>
        /// Id is an int here, unlike the string IDs used elsewhere in this file.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 1 周2-日期 3-时间段 4-具体某天
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// type=1则只有该字段有值
        /// </summary>
        public string Weeks { get; set; }
        /// <summary>
        /// 规则文本
        /// type=2 的字段值类似 2021-1-1 至 2022-1-9
        /// type=3 的字段值类似 08:00:00至10:00:00
        /// type=5 的字段值类似 2021-1-1
        /// </summary>
        public string Solt { get; set; }

        /// <summary>
        /// Start removes every colon from StartTime and parses the rest as an int: "08:30:00" gives
        /// 83000 and "10:00:00" gives 100000, which order like the clock times. Null, empty or
        /// non-numeric text such as "8h30" gives -1. Each read parses twice, once through TryParse
        /// as a test and once through Parse for the value.
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// End applies the same rule to EndTime. Results compare correctly only when both strings
        /// use one layout: "12:00" becomes 1200 but "12:00:00" becomes 120000. int.TryParse also
        /// accepts surrounding whitespace and a leading sign, so " -1:00" yields -100.
        /// </summary>
        public string EndTime { get; set; }

        /// <summary>
        /// 整数的时分秒
        /// </summary>
        public int Start { get => int.TryParse(StartTime?.Replace(":", ""), out _) ? int.Parse(StartTime.Replace(":", "")) : -1; }
        /// <summary>
        ///  整数的时分秒
        /// </summary>
        public int End { get => int.TryParse(EndTime?.Replace(":", ""), out _) ? int.Parse(EndTime.Replace(":", "")) : -1; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// One specification row. It describes up to three key/value pairs through the numbered slots,
    /// and an unused slot stays null. IsDelete is a string flag, while IsEnable is an int.
    /// </summary>
    public class SpecsListDto
    {
        public string Id { get; set; }
        public string SpecsNo { get; set; }
        public decimal XPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Specials { get; set; }
        public decimal StockNum { get; set; }

        public string SpecsKeyID1 { get; set; }
        public string SpecsValueID1 { get; set; }

        public string SpecsKeyID2 { get; set; }
        public string SpecsValueID2 { get; set; }

        public string SpecsKeyID3 { get; set; }
        public string SpecsValueID3 { get; set; }

        /// <summary>
        /// A supplier per specification row, alongside the goods-level
        /// GoodsInfoInputDto.SupplierId.
        /// </summary>
        public string SupplierId { get; set; }

        public string IsDelete { get; set; }

        /// <summary>
        /// 规格启用禁用状态 0-禁用 1-启用
        /// </summary>
        public int IsEnable { get; set; }
    }

    public class SecondaryCodeDto
    {
        public string Id { get; set; }
        public string SecondaryCode { get; set; }
    }


    /// <summary>
    /// TotalPrice and TotalNum are stored values, not sums computed from Goods, so whoever fills
    /// the object has to keep them consistent with the list.
    /// </summary>
    public class GoodsInfoAPIShowDto
    {
        /// <summary>
        /// 总价
        /// </summary>
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 连带商品列表
        /// </summary>
        public List<GoodsInfoAPIDto> Goods { get; set; }
    }

    /// <summary>
    /// 4/5级  商品列表/ 服务列表 查询dto
    /// </summary>
    public class BaseGoodsAPIDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 商品款号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string GoodsClass { get; set; }
        /// <summary>
        /// 商品父级分类ID
        /// </summary>
        public string ParentGoodsClassID { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        ///  1-积分抵现  0-不积分抵现
        /// </summary>
        public int IsPoint { set; get; }

        /// <summary>
        /// 积分抵现规则
        /// </summary>
        public decimal PointType { set; get; }

        /// <summary>
        /// 折扣限制
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 1-启用折扣  0-禁用折扣
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { set; get; }

        /// <summary>
        /// 特价
        /// </summary>
        public decimal Specials { set; get; }

        /// <summary>
        /// 商品类型  1-多次卡商品 4-普通商品 5-服务商品 6-计时商品 7-定次商品
        /// </summary>
        public int GoodsType { set; get; }
        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string GoodsTypeName { set; get; }

        /// <summary>
        /// 1-称重商品 0-非称重
        /// </summary>
        public int IsWeighable { set; get; }

        /// <summary>
        /// 是否多规格 1-是 0-否
        /// </summary>
        public int SpecsType { set; get; }

        /// <summary>
        /// 是否启用商品风味 1-启用 0-不启用
        /// </summary>
        public int IsEnableGoodsFlavor { set; get; }

        /*********2020-12-28添加******************/

        /// <summary>
        /// 商品规格特征型号
        /// </summary>
        public string SpecsList { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }

        // 时段计费新增 start
        public List<GoodsDetailDto> ComboDetail { get; set; }

        /// <summary>
        /// 实时价格
        /// </summary>
        public decimal TimeGoodsStartPrice { get; set; }

        /// <summary>
        /// 店铺id
        /// </summary>
        public string ShopID { set; get; }

        // 时段计费新增 end
    }

    /// <summary>
    /// Extends the list query shape with stock, batch, expiry, specification and count-card
    /// members. TotalNum here is a decimal, unlike the int TotalNum on GoodsListPageStatementDto.
    /// </summary>
    public class GoodsInfoConsumeAPIDto : BaseGoodsAPIDto
    {
        /// <summary>
        /// 库存数量
        /// </summary>
        public decimal StockNum { get; set; }

        /// <summary>
        /// 商品库存数  合计会员账户本店库存
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 生产日期  用于计算保质期
        /// </summary>
        public long PassDate { get; set; }

        /// <summary>
        /// 是否过期  0-未过期 1-已过期
        /// </summary>
        public int IsBeOverdue { get; set; }

        /// <summary>
        /// 1-赠送次卡 0-不赠送次卡
        /// </summary>
        public int IsGiveCountCard { set; get; }

        /// <summary>
        /// 商品批次
        /// </summary>
        public string BatchCode { set; get; }

        /// <summary>
        /// 规格特征值
        /// </summary>
        public string SpecsDetail { set; get; }

        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { set; get; }

        /// <summary>
        ///  会员次卡方案ID
        /// </summary>
        public string MemberCountCardID { get; set; }

        /// <summary>
        /// 是否具有非次卡商品 0-全部都是次卡商品 1-有非次卡商品
        /// </summary>
        public int HasNormalGoods { get; set; }

        /// <summary>
        /// 是否有限制
        /// </summary>
        public int IsLimit { set; get; }

        /*********2020-12-28添加******************/

        /// <summary>
        /// 售价类型 0-默认价格 ，1-售价区间
        /// </summary>
        public int SellingPriceType { get; set; }
    }

    /// <summary>
    /// Trimmed goods row, the element type of GoodsInfoAPIShowDto.Goods.
    /// </summary>
    public class GoodsInfoAPIDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsClass { get; set; }
        public int GoodsType { get; set; }
        public string GoodsTypeName { get; set; }
        public decimal Price { get; set; }
        public string Images { get; set; }
        public decimal StockNum { get; set; }
        public string MeasureUnit { get; set; }
        public int IsShelf { get; set; }
        public int ShelvesStatus { get; set; }
        public string ShopID { get; set; }
        public int IsWeighable { get; set; }
        public int SpecsType { get; set; }
    }

    /// <summary>
    /// Gift row priced in points through ExchangePoint; it has no Price member.
    /// </summary>
    public class GiftInfoAPIDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string GoodsClass { get; set; }
        public int GoodsType { get; set; }
        public decimal ExchangePoint { get; set; }
        public string Images { get; set; }
        public decimal StockNum { get; set; }
    }

    /// <summary>
    /// 4/5级 计时商品  商品列表/服务列表 查询dto
    /// </summary>
    public class BaseCountGoodsAPIDto
    {
        /// <summary>
        /// Parallel to BaseGoodsAPIDto rather than derived from it. It lacks ParentGoodsClassID,
        /// flavor, shop, SpecsList and start-price members, adds SellingPriceType, and types
        /// ComboDetail as List&lt;CountGoodsDetailDto&gt;.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商品款号
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品分类ID
        /// </summary>
        public string GoodsClass { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        ///  1-积分抵现  0-不积分抵现
        /// </summary>
        public int IsPoint { set; get; }

        /// <summary>
        /// 积分抵现规则
        /// </summary>
        public decimal PointType { set; get; }

        /// <summary>
        /// 折扣限制
        /// </summary>
        public decimal MinDiscount { get; set; }

        /// <summary>
        /// 1-启用折扣  0-禁用折扣
        /// </summary>
        public int IsDiscount { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { set; get; }

        /// <summary>
        /// 特价
        /// </summary>
        public decimal Specials { set; get; }

        /// <summary>
        /// 商品类型  1-多次卡商品 4-普通商品 5-服务商品 6-计时商品 7-定次商品
        /// </summary>
        public int GoodsType { set; get; }
        /// <summary>
        /// 商品类型名称
        /// </summary>
        public string GoodsTypeName { set; get; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }

        /// <summary>
        /// 1-称重商品 0-非称重
        /// </summary>
        public int IsWeighable { set; get; }

        /// <summary>
        /// 是否多规格 1-是 0-否
        /// </summary>
        public int SpecsType { set; get; }

        /// <summary>
        /// 售价类型 0-默认价格 ，1-售价区间
        /// </summary>
        public int SellingPriceType { get; set; }

        /// <summary>
        /// 规则营销模式下的计时规则列表
        /// </summary>
        public List<CountGoodsDetailDto> ComboDetail { get; set; }
    }

    /// <summary>
    /// Each numeric condition pairs an int *_Opt code with its value. These types do not define the
    /// codes, and an omitted code arrives as 0.
    /// </summary>
    public class GoodsAdvancedFilterDto
    {
        public string GoodsName { get; set; }
        public string GoodsClass { get; set; }
        public int GoodsType { get; set; }
        public string MasterID { get; set; }
        public string ShopID { get; set; }

        public int Price_Opt { get; set; }
        public decimal Price { get; set; }

        public int MinDiscount_Opt { get; set; }
        public decimal MinDiscount { get; set; }

        public int ExchangePoint_Opt { get; set; }
        public decimal ExchangePoint { get; set; }

        /// <summary>
        /// Nullable creation-time bounds, so a missing bound stays distinct from any real date.
        /// </summary>
        public DateTime? CreateTime_BTime { get; set; }

        public DateTime? CreateTime_ETime { get; set; }

        /// <summary>
        /// StockNum is an int here, while stock is a decimal in the goods shapes, so this filter
        /// cannot hold a fractional stock threshold.
        /// </summary>
        public int StockNum { get; set; }
    }

    /// <summary>
    /// 商品详情接口 商品规格入参dto
    /// </summary>
    public class GoodsSpecsInfoAPIInputDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 规格kv
        /// </summary>
        public List<GoodsSpecsKVInputDto> GoodsSpecsKVList { get; set; }
    }


    /// <summary>
    /// 商品详情接口 商品规格入参dto
    /// </summary>
    public class GoodsSpecsInfoAPIInputNewDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsID { get; set; }
    }

    /// <summary>
    /// 商品详情接口 商品规格入参dto
    /// </summary>
    public class GoodsSpecsKVInputDto
    {
        /// <summary>
        /// 规格名称ID
        /// </summary>
        public string SpecsKeyID { get; set; }

        /// <summary>
        /// 规格值ID
        /// </summary>
        public string SpecsValueID { get; set; }
    }

    /// <summary>
    /// Price, special price and stock for one specification ID.
    /// </summary>
    public class GoodsSpecsPriceStockNumAPIDto
    {
        public string SpecsID { get; set; }
        public decimal Price { get; set; }
        public decimal Specials { get; set; }
        public decimal StockNum { get; set; }
    }


    /// <summary>
    /// 库存不足dto 用于异常信息返回
    /// </summary>
    public class GoodsStockShortageDto
    {
        /// <summary>
        /// Carries the goods and, where set, the specification that ran short, together with the
        /// StockNum reported for it.
        /// </summary>
        public string GoodsID { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public string SpecsID { get; set; }
        public decimal StockNum { get; set; }
    }

    public class GoodsSpecsPriceStockNumAPINewDto
    {
        /// <summary>
        /// 规格唯一标识ID
        /// </summary>
        public string GoodsSpecsID { get; set; }
        /// <summary>
        /// A node of a specification tree. Each node names one key/value pair by ID and display
        /// name, and MainInfo can carry the price and stock of a specification.
        /// </summary>
        public string SpecsKeyID { get; set; }

        public string SpecsKeyName { get; set; }
        public string SpecsValueID { get; set; }
        public string SpecsValueName { get; set; }


        /// <summary>
        /// SoftNum is a per-node int, also present on SpecsDetailDto.
        /// </summary>
        public int SoftNum { get; set; }
        public GoodsSpecsPriceStockNumAPIDto MainInfo { get; set; }

        /// <summary>
        /// Item holds nodes of this same type, so nesting can go to any depth. A null or empty Item
        /// marks a node without children, and a serializer walks the tree recursively.
        /// </summary>
        public List<GoodsSpecsPriceStockNumAPINewDto> Item { get; set; }
    }

    /// <summary>
    /// Flattened specification row with three key slots and three value slots, each an ID plus a
    /// display name; key slot n pairs with value slot n.
    /// </summary>
    public class GoodsSpecsInfoDto
    {
        public string Id { get; set; }
        public string GoodsID { get; set; }
        public string SpecsNo { get; set; }
        public decimal XPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Specials { get; set; }

        /// <summary>
        /// 规格启用禁用状态 0-禁用 1-启用
        /// </summary>
        public int IsEnable { get; set; }
        public decimal StockNum { get; set; }

        public string SpecsKey1 { get; set; }
        public string SpecsKeyName1 { get; set; }

        public string SpecsKey2 { get; set; }
        public string SpecsKeyName2 { get; set; }
        public string SpecsKey3 { get; set; }
        public string SpecsKeyName3 { get; set; }

        public string SpecsValue1 { get; set; }
        public string SpecsValueName1 { get; set; }
        public string SpecsValue2 { get; set; }
        public string SpecsValueName2 { get; set; }
        public string SpecsValue3 { get; set; }
        public string SpecsValueName3 { get; set; }
    }

    /// <summary>
    /// 规格详情实体类
    /// </summary>
    public class SpecsDetailDto
    {
        /// <summary>
        /// Holds one key/value pair per object, with both IDs and display text, where
        /// GoodsSpecsInfoDto spreads up to three pairs over numbered slots.
        /// </summary>
        public string GoodsSpecsID { get; set; }
        public string SpecsKeyID { get; set; }
        public string SpecsValueID { get; set; }
        public string SpecsName { get; set; }
        public string SpecsValue { get; set; }
        public int SoftNum { get; set; }
    }

    #region 批量操作

    #region 批量进货

    /// <summary>
    /// 商品批量进货 从商品表获取问题数据
    /// </summary>
    public class PurchaseGoodsBatchDataDto
    {
        /// <summary>
        /// Goods row from the goods table beside the raw spreadsheet cells. ExcelXPrice and
        /// ExcelStockNum stay strings, so the cell text is kept as read even when it is not a
        /// number, while XPrice and StockNum are decimals.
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
        /// 商品货号
        /// </summary>
        public string SpecsNo { get; set; }
        /// <summary>
        /// 进价
        /// </summary>
        public decimal XPrice { get; set; }

        /// <summary>
        /// excel表进价
        /// </summary>
        public string ExcelXPrice { get; set; }

        /// <summary>
        /// excel表库存
        /// </summary>
        public string ExcelStockNum { get; set; }

        public string SpecsID { get; set; }
        public decimal StockNum { get; set; }
        public string SupplierID { get; set; }
        /// <summary>
        /// 调入门店
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 连锁ID
        /// </summary>
        public int CompID { get; set; }
    }

    /// <summary>
    /// Error row in which every member, prices and counts included, is text, so a rejected row
    /// keeps what was read. Captions come from the Description attributes.
    /// </summary>
    public class PurchaseGoodsBatchDataErrDto
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        [Description("商品编号")]
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品货号
        /// </summary>        
        [Description("商品货号")]
        public string SpecsNo { get; set; }

        /// <summary>
        /// 商品供应商
        /// </summary>
        [Description("供应商编号")]
        public string SupplierID { get; set; }

        [Description("进货价")]
        public string XPrice { get; set; }
        [Description("进货数量")]
        public string StockNum { get; set; }

        [Description("错误信息")]
        public string Remark { get; set; }
    }

    #endregion


    #region 批量调拨

    /// <summary>
    /// 商品批量调拨 从商品表获取问题数据
    /// </summary>
    public class AllotGoodsBatchDataDto
    {
        /// <summary>
        /// Same pattern as PurchaseGoodsBatchDataDto for a transfer between two shops. Only the
        /// stock cell is kept as raw text, and there is no supplier or spreadsheet price.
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
        /// 商品货号
        /// </summary>
        public string SpecsNo { get; set; }
        /// <summary>
        /// 进价
        /// </summary>
        public decimal XPrice { get; set; }

        /// <summary>
        /// 调出店铺
        /// </summary>
        public string DCShopID { get; set; }
        /// <summary>
        /// 调入店铺
        /// </summary>
        public string DRShopID { get; set; }

        /// <summary>
        /// excel表库存
        /// </summary>
        public string ExcelStockNum { get; set; }



        /// <summary>
        /// StockNum is a decimal beside the raw ExcelStockNum text. CompID is an int, while the
        /// shop IDs are strings.
        /// </summary>
        public string SpecsID { get; set; }
        public decimal StockNum { get; set; }
        /// <summary>
        /// 连锁ID
        /// </summary>
        public int CompID { get; set; }
    }
    #endregion
    #endregion
}
