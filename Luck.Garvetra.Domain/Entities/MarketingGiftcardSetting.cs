/*
 * Holds gift card settings: images, a remark, the online sale mode, and switches for the courier
 * phone, SMS notice and logistics freight.
 */
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	public class MarketingGiftcardSetting : GarvetraModifyEntityBase
	{

		/// <summary>
		/// A new setting starts with Imgs and Remark as empty strings rather than null, and with
		/// every switch at 0, which the property comments read as off or not opened.
		/// </summary>
		public MarketingGiftcardSetting()
		{
			this.Imgs = "";
			this.Remark = "";
			this.OnlineSaleModel = 0;
			this.IsExpressPhone = 0;
			this.IsSmsNotice = 0;
			this.IsLogisticsFreight = 0;
			
		}
		public string Imgs { get; set; }
		public string Remark { get; set; }
		/// <summary>
		/// 线上销售模式：0未开通实卷；1未开通电子卡；2已开通实卷；3已开通电子卡
		/// </summary>
		public int OnlineSaleModel { get; set; }
		/// <summary>
		/// 是否开启快递员电话：0否；1是
		/// </summary>
		public int IsExpressPhone { get; set; }
		/// <summary>
		/// 是否开启短信告知 0否；1是
		/// </summary>
		public int IsSmsNotice { get; set; }
		/// <summary>
		/// 是否开启物流运费 0否；1是
		/// </summary>
		public int IsLogisticsFreight { get; set; }
	}
}
