namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Minimal gift summary: name, numeric type and decimal quantity.
	/// </summary>
	public class GiveawayInfoOutputDto
	{
		#region 赠品名称
		/// <summary>
		/// 赠品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion

		#region 赠品类型
		/// <summary>
		/// 赠品类型
		/// </summary>
		public int GoodsType { get; set; }
		#endregion

		#region 赠品数量
		/// <summary>
		/// 赠品数量
		/// </summary>
		public decimal GiveawayNum { get; set; }
		#endregion

	}
}
