using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 次卡表
	/// </summary>
	public class MemberCountCard : EntityBase<string>
	{
		/// <summary>
		/// IsLimit defaults to 1, meaning limited (1 is yes, 2 is no), so a newly built card has a
		/// use limit unless this is changed. Number holds the remaining count and starts from
		/// TotalNum, for example 10 of 10. PassDate is a long timestamp, not a DateTime.
		/// </summary>
		public MemberCountCard()
		{
			this.IsLimit = 1;
		}
		/// <summary>
		/// 会员ID
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 单据编码
		/// </summary>
		public string BillCode { get; set; }
		/// <summary>
		/// 商品ID
		/// </summary>
		public string GoodsID { get; set; }
		/// <summary>
		/// 商品编码
		/// </summary>
		public string GoodsCode { get; set; }
		/// <summary>
		/// 商品名称
		/// </summary>
		public string GoodsName { get; set; }
		/// <summary>
		/// 总次数
		/// </summary>
		public decimal TotalNum { get; set; }
		/// <summary>
		/// 总金额
		/// </summary>
		public decimal TotalMoney { get; set; }
		/// <summary>
		/// 优惠金额
		/// </summary>
		public decimal DiscountAmount { get; set; }
		/// <summary>
		/// 单价
		/// </summary>
		public decimal ItemPrice { get; set; }
		/// <summary>
		/// 单价
		/// </summary>
		public decimal Price { get; set; }
		/// <summary>
		/// 剩余次数
		/// </summary>
		public decimal Number { get; set; }
		/// <summary>
		/// 有效期
		/// </summary>
		public long PassDate { get; set; }
		/// <summary>
		/// 门店ID
		/// </summary>
		public string ShopID { get; set; }
		/// <summary>
		/// 所属公司编号
		/// </summary>
		public int CompID { get; set; }
		/// <summary>
		/// 是否限制数量使用(1-是,2-否)
		/// </summary>
		public int IsLimit { get; set; }
		/// <summary>
		/// 数据状态(0正常,1删除)
		/// </summary>
		public int IsDelete { get; set; }
		/// <summary>
		/// 是否套餐次卡(1是)
		/// </summary>
		public int IsCombo { get; set; }
	}
}
