namespace Luck.Garvetra.DTO.Statistics
{
    //店铺结算出参
    public class ShopSettlementOutDto
    {
        //门店Id
        public string Id { get; set; }
        //门店名称
        public string ShopName { get; set; }
        //余额消费总额
        public decimal ConsumeMoney { get; set; }
        //余额充次总额
        public decimal RechargeCountMoney { get; set; }
        //充值总额
        public decimal TopUpMoney { get; set; }
        //结算金额
        public decimal SettlementMoney { get; set; }
        //赠送账户消费总额
        public decimal Give_ConsumeMoney { get; set; }
        //赠送账户充次消费总额
        public decimal Give_RechargeCountMoney { get; set; }
        //赠送账户充值总额
        public decimal Give_TopUpMoney { get; set; }
        //赠送账户结算金额
        public decimal Give_SettlementMoney { get; set; }
    }

    //店铺结算入参
    public class ShopSettlementFilterDto
    {
        //开始时间
        public long StartTime { get; set; }
        //结束时间
        public long EndTime { get; set; }
        //门店ID
        public string ShopID { get; set; }
        //门店权限
        public string dataLimitShopIdList { get; set; }
    }

    //余额消费出参
    public class ConsumeMoneyOutDto
    {
        //单据号
        public string BillCode { get; set; }
        //总金额
        public decimal TotalMoney { get; set; }
        //优惠金额
        public decimal DiscountMoney { get; set; }
        //支付金额
        public decimal PayMoney { get; set; }
        //支付方式
        public string PaymentCode { get; set; }
        //操作人
        public string UserName { get; set; }
        //操作店铺
        public string ShopName { get; set; }
        //门店id
        public string ShopID { get; set; }
        //创建时间
        public long CreateTime { get; set; }
    }

    //余额充次出参
    public class RechargeCountMoneyOutDto
    {
        //单据号
        public string BillCode { get; set; }
        //总金额
        public string TotalMoney { get; set; }
        //支付金额
        public decimal PayMoney { get; set; }
        //支付方式
        public string PaymentCode { get; set; }
        //创建时间
        public string CreateTime { get; set; }
        //操作人
        public string UserName { get; set; }
        //操作店铺
        public string ShopName { get; set; }
        //门店id
        public string ShopID { get; set; }
    }

    //充值出参
    public class TopUpMoneyOutDto
    {
        //单据号
        public string BillCode { get; set; }
        //总金额
        public decimal TotalMoney { get; set; }
        //赠送金额
        public decimal GiveMoney { get; set; }
        //创建时间
        public string CreateTime { get; set; }
        //操作人
        public string UserName { get; set; }
        //操作店铺
        public string ShopName { get; set; }
        //门店id
        public string ShopID { get; set; }
    }

    //优惠账户消费券出参
    public class GiveAccountMoneyLogOutDto
    {
        //单据号
        public string BillCode { get; set; }
        //总金额
        public decimal GiveMoney { get; set; }
        //创建时间
        public string CreateTime { get; set; }
        //门店id
        public string ShopID { get; set; }
    }

    //店铺结算导出
    public class ShopSettlementExportOutDto
    {
        //门店Id
        public string Id { get; set; }
        //门店名称
        [System.ComponentModel.Description("店铺名称")]
        public string ShopName { get; set; }
        //余额消费总额
        [System.ComponentModel.Description("余额消费总额")]
        public string ConsumeMoney { get; set; }
        //余额充次总额
        [System.ComponentModel.Description("余额充次总额")]
        public string RechargeCountMoney { get; set; }
        //充值总额
        [System.ComponentModel.Description("充值总额")]
        public string TopUpMoney { get; set; }
        //结算金额
        [System.ComponentModel.Description("结算金额")]
        public string SettlementMoney { get; set; }
        //赠送账户消费总额
        [System.ComponentModel.Description("赠送账户消费总额")]
        public string Give_ConsumeMoney { get; set; }
        //赠送账户充次消费总额
        [System.ComponentModel.Description("赠送账户充次消费总额")]
        public string Give_RechargeCountMoney { get; set; }
        //赠送账户充值总额
        [System.ComponentModel.Description("赠送账户充值总额")]
        public string Give_TopUpMoney { get; set; }
        //赠送账户结算金额
        [System.ComponentModel.Description("赠送账户结算金额")]
        public string Give_SettlementMoney { get; set; }
    }
}
