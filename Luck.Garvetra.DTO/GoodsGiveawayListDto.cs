using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;


namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// List row that adds class name, shelf state, shop and creation time to the base gift fields.
	/// </summary>
	public class GoodsGiveawayListDto: GoodsGiveawayInfoDto
	{

		#region 赠品分类
		/// <summary>
		/// 赠品分类
		/// </summary>
		public string GoodsClassName
		{
			// Display name of the class. The inherited GoodsClass property holds the class key.
			get; set;
		}
		#endregion

		#region 是否上架
		/// <summary>
		/// 是否上架
		/// </summary>
		public int IsShelf { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID
		{
			get; set;
		}
		#endregion

		#region 门店名称
		/// <summary>
		/// 门店名称
		/// </summary>
		public string ShopName
		{
			get; set;
		}
		#endregion

		#region 创建时间
		/// <summary>
		/// 创建时间
		/// </summary>
		public long CreateTime { get; set; }
		#endregion
	}
}
