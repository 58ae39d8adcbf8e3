using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 礼品卡核销物流费支付记录
	/// </summary>
	public class MarketingGiftCardWriteOffFreightLog
	{
		/// <summary>
		/// 自增
		/// </summary>
		[DatabaseGenerated(DatabaseGeneratedOption.None)]
		public long Id { get; set; }
		/// <summary>
		/// 礼品卡核销编号
		/// </summary>
		public long GiftCardWriteOffLogID { get; set; }
		/// <summary>
		/// 核销物流费
		/// </summary>
		public decimal PayMoney { get; set; }
		/// <summary>
		/// 支付方式编码
		/// </summary>
		public string PaymentCode { get; set; }
		/// <summary>
		/// 支付流水号
		/// </summary>
		public string OutTradeNo { get; set; }
		/// <summary>
		/// 交易类型
		/// </summary>
		public int OrderType { get; set; }
		/// <summary>
		/// 创建人
		/// </summary>
		public string CreateUid { get; set; }
		/// <summary>
		/// 创建时间
		/// </summary>
		public long CreateTime { get; set; }
		/// <summary>
		/// 公司主键
		/// </summary>
		public int CompID { get; set; }
	}
}
