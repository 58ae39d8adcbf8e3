namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Base gift fields shared with GoodsGiveawayListDto. A property added here also appears in
	/// every list row.
	/// </summary>
	public class GoodsGiveawayInfoDto
	{
		#region ID
		/// <summary>
		/// ID
		/// </summary>
		public string Id { get; set; }
		#endregion

		#region 赠品编号
		/// <summary>
		/// 赠品编号
		/// </summary>
		public string GoodsCode { get; set; }
		#endregion

		#region 赠品名称
		/// <summary>
		/// 赠品名称
		/// </summary>
		public string GoodsName { get; set; }
		#endregion

		#region 赠品简码
		/// <summary>
		/// 赠品简码
		/// </summary>
		public string NameCode { get; set; }
		#endregion

		#region 赠品分类
		/// <summary>
		/// 赠品分类
		/// </summary>
		public string GoodsClass { get; set; }
		#endregion

		#region 赠品类型
		/// <summary>
		/// 赠品类型
		/// </summary>
		public int GoodsType { get; set; }
		#endregion

		#region 参考进价
		/// <summary>
		/// 参考进价
		/// </summary>
		public decimal XPrice { get; set; }
		#endregion

		#region 图片
		/// <summary>
		/// 图片
		/// </summary>
		public string Images { get; set; }
		#endregion

		#region 计量单位
		/// <summary>
		/// 计量单位
		/// </summary>
		public string MeasureUnit { get; set; }
		#endregion

		#region 排序
		/// <summary>
		/// 排序
		/// </summary>
		public int Sort { get; set; }
		#endregion
	}
}
