using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
	/// <summary>
	/// 会员账户
	/// </summary>
	public class MemberAccount : EntityBase<string>
	{
		/// <summary>
		/// Owning member. The Money, PetrolMoney, DieselOilMoney and NaturalGasMoney balances are
		/// stored separately, so any total across them has to be calculated. TotalGiveMoney and
		/// TotalBuy carry the same label; the code gives nothing to tell them apart.
		/// </summary>
		public string MemID { get; set; }
		/// <summary>
		/// 余额
		/// </summary>
		public decimal Money { get; set; }
		/// <summary>
		/// 汽油
		/// </summary>
		public decimal PetrolMoney { get; set; }
		/// <summary>
		/// 柴油
		/// </summary>
		public decimal DieselOilMoney { get; set; }
		/// <summary>
		/// 天燃气
		/// </summary>
		public decimal NaturalGasMoney { get; set; }
		/// <summary>
		/// 储值赠送金额
		/// </summary>
		public decimal GiveMoney { get; set; }
		/// <summary>
		/// 积分数
		/// </summary>
		public decimal Point { get; set; }
		/// <summary>
		/// 剩余次卡数
		/// </summary>
		public decimal RemainingCount { get; set; }
		/// <summary>
		/// 累计付款金额
		/// </summary>
		public decimal TotalPay { get; set; }
		/// <summary>
		/// 累计赠送积分
		/// </summary>
		public decimal TotalPoint { get; set; }
		/// <summary>
		/// 储值赠送总额
		/// </summary>
		public decimal TotalBuy { get; set; }
		/// <summary>
		/// 累计消费次数
		/// </summary>
		public decimal TotalCount { get; set; }
		/// <summary>
		/// 最近消费时间
		/// </summary>
		public long LastBuy { get; set; }
		/// <summary>
		/// 公司编号
		/// </summary>
		public int CompID { get; set; }
		/// <summary>
		/// 储值赠送总额
		/// </summary>
		public decimal TotalGiveMoney { get; set; }
	}
}
