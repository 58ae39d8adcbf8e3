namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 用于员工交接班报表统计的实体类
    /// </summary>
    public class UserShiftTurnoverStatistics: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 交接班操作员工ID
        /// </summary>
        public string OperatorUid { get; set; }

        /// <summary>
        ///统计明细:日期（unix时间戳 为0表示统计期间）
        /// </summary>
        public long StatisticalTime { get; set; }
        

        /// <summary>
        /// 统计明细:发卡数量
        /// </summary>
        public int OpenCardNum { get; set; }


        /// <summary>
        /// 统计明细:发卡列表 [{MemCode:"000000001","StaffID":"abcdehfk;ldsaf"}]
        /// </summary>
        public string OpenCardDetail { get; set; }


        /// <summary>
        /// 统计明细:售卡总额
        /// </summary>
        public decimal SaleCardAmount{ get; set; }

        /// <summary>
        /// 统计明细:客户（会员）延时充值 钱包
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }

        /// <summary>
        /// 统计明细:客户（会员）延时充值 余额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }

        /// <summary>
        /// 统计明细:消费笔数
        /// </summary>
        public int ConsumeCount { get; set; }

        /// <summary>
        /// 统计明细:散客消费次数
        /// </summary>
        public int SankeConsumeNum { get; set; }

        /// <summary>
        /// 统计明细:会员消费次数
        /// </summary>
        public int MemberConsumeNum { get; set; }


        /// <summary>
        /// 统计明细:客户（会员）消费总额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }




        /// <summary>
        /// 统计明细:客户（会员）消费总邮费
        /// </summary>
        public decimal PostageTotalAmount { get; set; }

        /// <summary>
        /// 统计明细:消费项目汇总
        /// </summary>
        public string ConsumeDetail { get; set; }

        /// <summary>
        /// 统计明细:优惠项目汇总
        /// </summary>
        public string PreferentialDetail { get; set; }

        /// <summary>
        /// 统计明细:客户（会员）积分兑换
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }

        /// <summary>
        /// 统计明细:商户收到的充值总和
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }

        /// <summary>
        /// 统计明细:会员充值次数
        /// </summary>
        public int MemberTopUpCount { get; set; }

        /// <summary>
        /// 统计明细:会员充值明细
        /// </summary>
        public string TopUpDetail { get; set; }



        /// <summary>
        /// 统计明细:赠送的钱包总和
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }



        /// <summary>
        /// 统计明细:钱包提现金额
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }


        /// <summary>
        /// 统计明细:次卡充值金额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }


        /// <summary>
        /// 统计明细:会员次卡充值次数
        /// </summary>
        public int MemberRechargeCount { get; set; }


        /// <summary>
        /// 统计明细:会员次卡充值明细
        /// </summary>
        public string RechargeCountDetail { get; set; }

        /// <summary>
        /// 统计明细:次卡充值优惠活动
        /// </summary>
        public string RechargeCountPreferentialDetail { get; set; }



        /// <summary>
        /// 统计明细:退货明细
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }
        /// <summary>
        /// 统计明细:退货明细
        /// </summary>
        public string ReturnGoodsDetail { get; set; }


        /// <summary>
        /// 统计明细:员工总收入
        /// </summary>
        public decimal TotalInCome { get; set; }

        /// <summary>
        /// 统计明细:员工收入明细
        /// </summary>
        public string TotalInComeDetail { get; set; }



        /// <summary>
        /// 交接班报表状态:　0未交班，　1已交班
        /// </summary>
        public int TurnOverStatus { get; set; }

        /// <summary>
        ///交接班报表日期（unix时间戳 为0表示统计期间）
        /// </summary>
        public long TurnOverTime { get; set; }



        /// <summary>
        /// 交接班报表备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 售卡详情 JSON
        /// </summary>
        public string SaleCardDetail { get; set; }

        /// <summary>
        /// 延时充值总金额
        /// </summary>
        public decimal MemberDelayTotalAmount { get; set; }

        /// <summary>
        /// 延时充值记录
        /// </summary>
        public string MemberDelayDetail { get; set; }
    }
}
