namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Input for changing the shelf state of one goods item. ShelvesStatus is an int flag, not a
	/// bool.
	/// </summary>
	public class GoodsShelvesInputDto
	{
		#region GoodsID
		/// <summary>
		/// GoodsID
		/// </summary>
		public string GoodsID { get; set; }
		#endregion

		#region 是否上架
		/// <summary>
		/// 是否上架
		/// </summary>
		public int ShelvesStatus { get; set; }
		#endregion

	}
}
