using Luck.Garvetra.Core;


namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// Search filter for the gift log. STime and ETime are longs, unlike the string dates in
	/// GoodsGiveawaySearchDto. An int GoodsType cannot be null, so 0 arrives whenever it is
	/// omitted.
	/// </summary>
	public class OilGiveawayLogSearchDto
	{
		//卡号ID 传汉字
		public string CardId { get; set; }
		//订单编号
		public string BillCode { get; set; }
		//赠品编号
		public string GoodsCode { get; set; }
		//赠品类型
		public int GoodsType { get; set; }
		//门店ID  传汉字
		public string ShopId { get; set; }
		//开始时间
		public long STime { get; set; }
		//结束日期
		public long ETime { get; set; }
		//门店主体ID  传汉字(必须传  因为这是权限)
		public string MasterId { get; set; }
	}
}
