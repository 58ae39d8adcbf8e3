/*
 * Records one failure syncing a head-office count combo to a branch: the combo's ID, code and
 * name, the combo detail row involved, the branch name and the error text.
 */
using Luck.Garvetra.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// CountCombo holds the head-office goods code, not an ID, and CountComboDetailID points to one
	/// detail row of that combo.
	/// </summary>
	public class TaskSyncCountComboErrDto
	{
		#region 总部的计次套餐ID
		/// <summary>
		/// 总部的计次套餐ID
		/// </summary>
		[Description("总部的套餐商品ID")]
		public string CountComboID { get; set; }
		#endregion

		#region 总部的商品编号
		/// <summary>
		/// 总部的商品编号
		/// </summary>
		[Description("总部的套餐商品编号")]
		public string CountCombo { get; set; }
		#endregion

		#region 总部的商品名称
		/// <summary>
		/// 总部的商品名称
		/// </summary>
		[Description("总部的套餐商品名称")]
		public string CountComboName { get; set; }
		#endregion

		#region 关联总部的计次套餐项目表ID
		/// <summary>
		/// 关联套餐详情ID
		/// </summary>
		[Description("总部的套餐商品详情ID")]
		public string CountComboDetailID { get; set; }
		#endregion

		#region 分店名称
		/// <summary>
		/// 分店名称
		/// </summary>
		[Description("分店名称")]
		public string ShopName { get; set; }
		#endregion

		#region 错误信息
		/// <summary>
		/// 错误信息
		/// </summary>
		[Description("错误信息")]
		public string Remark { get; set; }
		#endregion
	}
}
