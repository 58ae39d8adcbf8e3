using Luck.Common.Core;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// Gift card batch definition. GiftCardState uses negative codes whose meaning depends on the
	/// card kind, as listed on that field, so the same number means different things per kind. Card
	/// codes come from InitialCodeStr plus a sequence starting at InitialCode, and CodeNumber sets
	/// how many there are. ShopNames is NotMapped, so Entity Framework never saves or loads it; it
	/// has to be filled separately after reading.
	/// </summary>
	public class MarketingGiftcard : GarvetraEntityBase
	{
		/// <summary>
		/// 礼品卡名称
		/// </summary>
		public string GiftCardName { get; set; }
		/// <summary>
		/// 礼品卡类型
		/// </summary>
		public int GiftCardType { get; set; }
		/// <summary>
		/// 卡编码规则
		/// </summary>
		public int EncodingRule { get; set; }
		/// <summary>
		/// 卡编码数量
		/// </summary>
		public int CodeNumber { get; set; }
		/// <summary>
		/// 激活数量
		/// </summary>
		public int ActivationNum { get; set; }
		/// <summary>
		/// 初始编码
		/// </summary>
		public long InitialCode { get; set; }
		/// <summary>
		/// 充值余额(余额储值卡必填)
		/// </summary>
		public decimal GiftCardAmount { get; set; }
		/// <summary>
		/// 激活限制
		/// </summary>
		public int ActivationLimit { get; set; }
		/// <summary>
		/// 对应的会员级别IDs
		/// </summary>
		public string MemLevelIDs { get; set; }
		/// <summary>
		/// 备注
		/// </summary>
		public string GiftCardRemark { get; set; }
		/// <summary>
		/// 礼品卡状态【物流礼品卡：-3已领完-2已发出-1流转中】【普通礼品卡：-3已领完-2未激活 -1已激活】【次卡礼品卡：-3已领完-1流转中】
		/// </summary>
		public int GiftCardState { get; set; }
		/// <summary>
		/// 激活时间
		/// </summary>
		public long StartTime { get; set; }
		/// <summary>
		/// 过期时间
		/// </summary>
		public long EndTime { get; set; }
		/// <summary>
		/// 宣传图片地址
		/// </summary>
		public string Images { get; set; }
		/// <summary>
		/// 初始编码前缀
		/// </summary>
		public string InitialCodeStr { get; set; }
		/// <summary>
		/// 批号前缀
		/// </summary>
		public string GiftNoStr { get; set; }
		/// <summary>
		/// 配送方式
		/// </summary>
		public string DeliveryMethod { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopIds { get; set; }
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodsIds { get; set; }
		/// <summary>
		/// 领取数量
		/// </summary>
		public int GetQuanity { get; set; }
		/// <summary>
		/// 自动领取
		/// </summary>
		public int IsSankeGet { get; set; }
		/// <summary>
		/// 门店名称
		/// </summary>
		[NotMapped]
		public string ShopNames { get; set; }
		/// <summary>
		/// 1批次提货2领取
		/// </summary>
		public int ExtractType { get; set; }
		/// <summary>
		/// 批次给提取商品数量
		/// </summary>
		public int ExtractBatchNum { get; set; }
		/// <summary>
		/// 单次提取商品数量
		/// </summary>
		public int OnceExtractGoodsNum { get; set; }
		/// <summary>
		/// 批次提货间隔天数
		/// </summary>
		public int BatchExtractIntervalDays { get; set; }
	}
}
