using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Secondary code of a goods item. The file name differs from this class name. CompID is an
	/// int, while shop IDs elsewhere are strings.
	/// </summary>
	public class GoodsSecondaryCodeDto
	{

		#region ID
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 商品ID
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodsId { get; set; }
		#endregion

		#region 商品副编码
		/// <summary>
		/// 商品副编码
		/// </summary>
		public string SecondaryCode { get; set; }
		#endregion

		#region 门店ID
		/// <summary>
		/// 门店ID
		/// </summary>
		public int CompID { get; set; }
		#endregion
	}
}
