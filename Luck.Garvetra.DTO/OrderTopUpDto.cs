using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    #region 下单数据来源输入输出对象
    #region 订单基类
    /// <summary>
    /// 卡充值单据
    /// </summary>
    public class TopupBillDto
    {
        #region 批量新增卡充值单据
        /// <summary>
        /// 卡充值订单信息
        /// </summary>
        public TopUpOrderDto Order { get; set; }
        /// <summary>
        /// 支付订单信息
        /// </summary>
        public List<OrderPaymentDto> Payments { get; set; }
        /// <summary>
        /// 员工提成
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
        /// <summary>
        /// 活动信息
        /// </summary>
        public List<OrderActivityLogDto> Activitys { get; set; }
        /// <summary>
        /// 版本号[v3.3]
        /// </summary>
        public int APIVersionNumber { get; set; }
        /// <summary>
        /// Iot机器打印回执 0:打 1:不打
        /// </summary>
        public string IotReceiptSend { get; set; }

        /// <summary>
        /// Iot机器打印设备ID
        /// </summary>
        public string IotDeviceID { get; set; }
        /// <summary>
        /// Iot机器打印ftoken
        /// </summary>
        public string IotFtoken { get; set; }
        /// <summary>
        /// Iot机器打印支付宝服务窗UID
        /// </summary>
        public string IotAlipayUID { get; set; }

        #endregion
    }
    #endregion
    #region POS机
    /// <summary>
    /// 卡充值订单
    /// </summary>
    public class TopUpOrderDto
    {
        /// <summary>
        /// The constructor sets the account type explicitly, so an unset order is treated as a
        /// points card.
        /// </summary>
        public TopUpOrderDto()
        {
            // 0 is the points card and 1 is the stored-value card.
            this.AccountType = 0;
        }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// Amount of the recharge.
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Amount actually received.
        /// </summary>
        public decimal RealMoney { get; set; }
        /// <summary>
        /// Extra amount given on top of the recharge.
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// Modify flag. Its meaning is not stated in this model.
        /// </summary>
        public int IsModify { get; set; }
        /// <summary>
        /// Remark for the recharge.
        /// </summary>
        public string Remark { get; set; }
        #region v3.0新增
        /// <summary>
        /// 来源:1:pos机 2.掌柜宝 3微信点餐[对应OrderType] 4：自助终端下单
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 1充值2卡续费
        /// </summary>
        public int BillType { get; set; }
        /// <summary>
        /// 充值时间[时间戳，精确到毫秒]
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// 0积分卡1储值卡
        /// </summary>
        public int AccountType { get; set; }

        #endregion
    }
    #endregion
    #region 撤销卡充值单
    /// <summary>
    /// 撤销卡充值单输入模型
    /// </summary>
    public class RevokeTopUpOrderDto
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 撤销密码
        /// </summary>
        public string RevokePwd { get; set; }
        /// <summary>
        /// [v3.3新增][1:现金支付 2:微信支付 3:支付宝 4:余额支付 5:会员次卡6:POS刷卡 7:支票支付 8:积分支付 99:其他支付方式]
        /// </summary>
        public string PaymentCode { get; set; }
    }
    #endregion
    #endregion
}
