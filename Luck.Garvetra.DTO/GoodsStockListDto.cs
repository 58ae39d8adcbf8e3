using Luck.Garvetra.Core;
using System.Collections.Generic;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// 库存
	/// </summary>
	public class GoodsStockPageDto
	{
		/// <summary>
		/// 合计
		/// </summary>
		public GoodsStockListTotal SumTotal { get; set; }

		/// <summary>
		/// 内容集合
		/// </summary>
		public List<GoodsStockListDto> List { get; set; }
	}

	/// <summary>
	/// 规格特例
	/// </summary>
	public class SpecsGoodsDto
	{
		/// <summary>
		/// id
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// 商品id
		/// </summary>
		public string GoodsID { get; set; }

		/// <summary>
		/// 规格id
		/// </summary>
		public string SpecsId { get; set; }

		/// <summary>
		/// 商品编号
		/// </summary>
		[Description("商品编号")]
		public string GoodsCode { get; set; }

		/// <summary>
		/// 规格编号
		/// </summary>
		[Description("规格编号")]
		public string SpecsNo { get; set; }

		/// <summary>
		/// 规格明细 [{"Key":"SpecsKeyID","Value":"SpecsValueID"}]
		/// </summary>
		public string SpecsDetail { get; set; }

		/// <summary>
		/// 商品名称
		/// </summary>
		[Description("商品名称")]
		public string GoodsName { get; set; }

		/// <summary>
		/// 参考进价
		/// </summary>
		[Description("参考进价")]
		public decimal GXPrice { get; set; }

		/// <summary>
		/// 平均进价
		/// </summary>
		[Description("平均进价")]
		public decimal PXPrice { get; set; }

		/// <summary>
		/// 库存数量
		/// </summary>
		[Description("库存数量")]
		public decimal StockNum { get; set; }

		/// <summary>
		/// 商品规格名称
		/// </summary>
		[Description("规格信息")]
		public string SpecsName { get; set; }
		/// <summary>
		/// 平均进价
		/// </summary>
		public string AveragePrice { get; set; }

		/// <summary>
		/// 是否称重
		/// </summary>
		public int IsWeighable { get; set; }
		/// <summary>
		/// 计量单位
		/// </summary>
		public string MeasureUnit { get; set; }

		/// <summary>
		/// 图片
		/// </summary>
		public string Images { get; set; }
	}

	/// <summary>
	/// 标签打印商品
	/// </summary>

	public class TagPrintGoodsDto : SpecsGoodsDto
	{
		/// <summary>
		/// 商品分类名称
		/// </summary>
		public string ClassName { get; set; }
		/// <summary>
		/// 门店
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 门店名称
		/// </summary>
		public string ShopName { get; set; }

		/// <summary>
		/// 规格类型
		/// </summary>
		public int SpecsType { get; set; }


		/// <summary>
		/// Selling-price type, as on the other goods DTOs. It is added here for label printing.
		/// </summary>
		public int SellingPriceType { get; set; }

		
	}


	/// <summary>
	/// 打印标签查询参数
	/// </summary>
	public class TagPrintSearchGoodsDto
	{
		/// <summary>
		/// 关键词
		/// </summary>
		public string key { get; set; }

		/// <summary>
		/// 分类id
		/// </summary>
		public string classid { get; set; }
	}

	/// <summary>
	/// Totals shown above a stock page. TotalPrice should match the sum of the rows' TotalPrice,
	/// for example 3 × 10 + 2 × 5 = 40.
	/// </summary>
	public class GoodsStockListTotal
	{
		/// <summary>
		/// 库存总数量
		/// </summary>
		public decimal TotalNum { get; set; }
		/// <summary>
		/// 总价
		/// </summary>
		public decimal TotalPrice { get; set; }
		
	}
	/// <summary>
	/// 库存
	/// </summary>
	public class GoodsStockListDto
	{
		/// <summary>
		/// 
		/// </summary>
		public string Id { get; set; }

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
		/// 库存数量
		/// </summary>
		public decimal StockNum { get; set; }
		/// <summary>
		/// 平均加权进价
		/// </summary>
		public decimal AveragePrice { get; set; }

		/// <summary>
		/// 是否赠品
		/// </summary>
		public int IsGift { get; set; }

		/// <summary>
		/// 总价
		/// </summary>
		public decimal TotalPrice => StockNum * AveragePrice;

		/// <summary>
		/// Int shop key, kept beside the string ShopID.
		/// </summary>
		public int CompID
		{
			get; set;
		}

		/// <summary>
		/// 门店id
		/// </summary>
		public string ShopID
		{
			// String shop ID. It is set independently of CompID.
			get; set;
		}

		/// <summary>
		/// 商品规格编号
		/// </summary>
		public string SpecsNo { get; set; }

		/// <summary>
		/// 规格明细 [{"Key":"SpecsKeyID","Value":"SpecsValueID"}]
		/// </summary>
		public string SpecsDetail { get; set; }

		/// <summary>
		/// 商品规格名称
		/// </summary>
		public string SpecsName { get; set; }
		/// <summary>
		/// 图片
		/// </summary>
		public string Images { get; set; }

		/// <summary>
		/// 是否称重
		/// </summary>
		public int IsWeighable { get; set; }

		/// <summary>
		/// 规格类型
		/// </summary>
		public int SpecsType { get; set; }

		/// <summary>
		/// 商品类型
		/// </summary>
		public int GoodsType { get; set; }


		/// <summary>
		/// Display text for GoodsType. It is not derived here.
		/// </summary>
		public string GoodsTypeName { get; set; }
	}
}
