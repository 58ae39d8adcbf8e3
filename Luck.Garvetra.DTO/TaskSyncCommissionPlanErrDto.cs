/*
 * Records one failure syncing a head-office commission plan to a branch: the plan ID, the branch
 * name and the error text, each with a Description label.
 */
using Luck.Garvetra.Core;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
	public class TaskSyncCommissionPlanErrDto
	{
		#region 总部的员工提成计划ID
		/// <summary>
		/// 总部的员工提成计划ID
		/// </summary>
		[Description("总部的套餐提成方案ID")]
		public string CommissionPlanID { get; set; }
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
