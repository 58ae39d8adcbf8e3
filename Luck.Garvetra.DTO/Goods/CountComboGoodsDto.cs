using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Goods
{
    /// <summary>
    /// 次卡套餐
    /// </summary>
    public class CountComboGoodsDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string ComboImg { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public int TotalNum { get; set; }

        /// <summary>
        /// 积分设置（0-不累积，1-累积）
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 额外积分
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 套餐内容
        /// </summary>
        public string Remark { get; set; }
        
        /// <summary>
        /// ShopID and ShopName carry no summary comment, unlike the other members here. They appear
        /// on this type but not on CountComboGoodsInputDto or CountComboGoodsOutDto, so values set
        /// here are not carried across by a plain property-by-property copy to either of those
        /// types.
        /// </summary>
        public string ShopID { get; set; }
        
        public string ShopName { get; set; }

        /// <summary>
        /// 是否开通权限（1-开通，0-不开通）
        /// </summary>
        public int IsEnable { get; set; }
    }

    /// <summary>
    /// A slimmed-down set of package fields: key, code, name and shop. It spells ShopId with a
    /// lower-case d, whereas CountComboGoodsDto uses ShopID, so code that maps properties by exact
    /// name will not pair the two.
    /// </summary>
    public class BaseCountComboGoodsInfoDto
    {
        /// <summary>
        /// These four members carry no summary comments. Id and ComboCode share their names with
        /// CountComboGoodsDto, so mapping by name carries those across, while ShopId only matches
        /// where the target spells it the same way.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// ComboCode and ComboName hold the same code and name as on the full package types; the
        /// other fields there, including price, quantities and details, have no counterpart here.
        /// </summary>
        public string ComboCode { get; set; }
        public string ComboName { get; set; }
        /// <summary>
        /// Spelled ShopId here but ShopID on CountComboGoodsDto, so copying between the two by
        /// exact property name leaves this one unset.
        /// </summary>
        public string ShopId { get; set; }
    }

    /// <summary>
    /// 套餐录入
    /// </summary>
    public class CountComboGoodsInputDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string ComboImg { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public int TotalNum { get; set; }

        /// <summary>
        /// 积分设置（0-不累积，1-累积）
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 额外积分
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 套餐内容
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否开通权限（1-开通，0-不开通）
        /// </summary>
        public int IsEnable { get; set; }

        /// <summary>
        /// 次卡套餐明细
        /// </summary>
        public List<CountComboGoodsDetailInputDto> ComboDetail { get; set; }
    }
    /// <summary>
    /// 套餐明细录入
    /// </summary>
    public class CountComboGoodsDetailInputDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }
        
        /// <summary>
        /// 有效期
        /// </summary>
        public int EffectiveValue { get; set; }
        
        /// <summary>
        /// 有效期类型（0-天，1-月，2-年）
        /// </summary>
        public int EffectiveType { get; set; }
    }
    
    /// <summary>
    /// 套餐出参
    /// </summary>
    public class CountComboGoodsOutDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        public string ComboCode { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string ComboName { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string ComboImg { get; set; }

        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// 赠送数量
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public int TotalNum { get; set; }

        /// <summary>
        /// 积分设置（0-不累积，1-累积）
        /// </summary>
        public int IsPoint { get; set; }

        /// <summary>
        /// 额外积分
        /// </summary>
        public decimal PointType { get; set; }

        /// <summary>
        /// 套餐内容
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否开通权限（1-开通，0-不开通）
        /// </summary>
        public int IsEnable { get; set; }

        /// <summary>
        /// 次卡套餐明细
        /// </summary>
        public List<CountComboGoodsDetailOutDto> ComboDetail { get; set; }
    }
    /// <summary>
    /// 套餐明细出参
    /// </summary>
    public class CountComboGoodsDetailOutDto
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public string uuid { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编号
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Qty { get; set; }

        /// <summary>
        /// 商品价格
        /// </summary>
        public decimal Price { get; set; }
        
        /// <summary>
        /// 有效期
        /// </summary>
        public int EffectiveValue { get; set; }
        
        /// <summary>
        /// 有效期类型（0-天，1-月，2-年）
        /// </summary>
        public int EffectiveType { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Images { get; set; }
    }
    
    /// <summary>
    /// 次卡详细小票明细表
    /// </summary>
    public class PrinterComboGoodsDetailDto
    {
        /// <summary>
        /// 明细名称
        /// </summary>
        public string GoodsName { get; set; }
        
        /// <summary>
        /// 明细数量
        /// </summary>
        public string Qty  { get; set; }
        
        /// <summary>
        /// 商品是否有限制（0-无限制，1-次限制，2-天限制，3-月限制）
        /// </summary>
        public int IsLimit  { get; set; }
    }

    /// <summary>
    /// 同步次卡套餐参数
    /// </summary>
    public class TaskSyncCountComboDto
    {
        /// <summary>
        /// 次卡ID
        /// </summary>
        public string CountComboIds { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopIds { get; set; }
        /// <summary>
        /// 同步数据类型
        /// </summary>

        public string SyncType { get; set; }
        /// <summary>
        /// 同步数据优先级
        /// </summary>
        public string Priority { get; set; }
    }
}
