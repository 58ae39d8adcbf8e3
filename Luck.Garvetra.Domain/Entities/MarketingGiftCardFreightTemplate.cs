using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Freight template. Because of DatabaseGeneratedOption.None, Entity Framework will not
	/// generate the long Id, so the caller must assign a unique Id before inserting.
	/// </summary>
	public class MarketingGiftCardFreightTemplate
	{
		/// <summary>
		/// 自增
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public long Id { get; set; }
		/// <summary>
		/// 模板名称
		/// </summary>
		public string TemplateName { get; set; }
		/// <summary>
		/// 配送区域
		/// </summary>
		public string ServiceArea { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public long CreateTime { get; set; }
		/// <summary>
		/// 创建人
		/// </summary>
		public string CreateUid { get; set; }
		/// <summary>
		/// 公司主键
		/// </summary>
		public int CompID { get; set; }
	}
}
