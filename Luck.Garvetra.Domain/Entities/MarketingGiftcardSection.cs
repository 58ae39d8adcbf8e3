using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Range of card numbers inside a gift card batch, from StartNum to EndNum, given to one
	/// Channel. Numbers are int even though InitialCode on the batch is long.
	/// </summary>
	public class MarketingGiftcardSection : GarvetraCreateEntityBase
	{
		/// <summary>
		/// 礼品卡ID
		/// </summary>
		public string GiftCardID { get; set; }
		/// <summary>
		/// 起始号
		/// </summary>
		public int StartNum { get; set; }
		/// <summary>
		/// 终止号
		/// </summary>
		public int EndNum { get; set; }
		/// <summary>
		/// 渠道
		/// </summary>
		public string Channel { get; set; }
		/// <summary>
		/// 批号状态
		/// </summary>
		public int State { get; set; }
	}
}
