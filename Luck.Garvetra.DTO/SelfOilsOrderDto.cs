using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Extensions;
using Luck.Garvetra.DTO.Goods;
using Luck.Common.Core;
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Self-service fuel payment request. PayDetail holds the full fuel order to be placed once
    /// payment succeeds, so it nests a whole OilsOrderDto.
    /// </summary>
    public class SelfOilsOrderDto
    {
        /// <summary>
        /// OpenID
        /// </summary>
        public string OpenID { get; set; }
        /// <summary>
        /// 操作金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 授权码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 成功后的操作金额
        /// </summary>
        public OilsOrderDto PayDetail { get; set; }
        /// <summary>
        /// 预充值ID
        /// </summary>
        public string TopupId { get; set; }

        /// <summary>
        /// 支付方式Code
        /// </summary>
        public string PayType { get; set; }
        /// <summary>
        /// 订单时间
        /// </summary>
        public long CreateTime { get; set; }

        //0 储值类, 1次卡、2计时卡、3计次非卡
        public int AccountType { get; set; }
        /// <summary>
        /// Parent card member ID; spelled MasterId here but Masterid inside OilsOrderDto, so both
        /// spellings must be kept in step when mapped.
        /// </summary>
        public string MasterId { get; set; }
    }
    /// <summary>
    /// Summary of a self-service top-up. TopupMoney may differ from PayMoney, holding the credited
    /// amount as opposed to the amount paid.
    /// </summary>
    public class SelfOilsOrderDetailDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemberId { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal PayMoney { get; set; }
        /// <summary>
        /// 到账金额
        /// </summary>
        public decimal TopupMoney { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 商品名
        /// </summary>
        public string Goods { get; set; }
        /// <summary>
        /// 订单类型：1-普通带入，2-挂单带入
        /// </summary>
        public int OrderType { get; set; }
    }
}
