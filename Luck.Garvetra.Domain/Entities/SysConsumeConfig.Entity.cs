namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Merchant-wide cash register settings; most int fields are 0/1 switches.
    /// </summary>
    public class SysConsumeConfig: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 金额精度
        /// </summary>
        public int MoneyPrecision { get; set; }

        /// <summary>
        /// 积分精度
        /// </summary>
        public int PointPrecision { get; set; }

        /// <summary>
        /// 允许修改商品价格
        /// </summary>
        public int IsAllowModifyGoodsPrice { get; set; }

        /// <summary>
        /// 允许修改消费金额
        /// </summary>
        public int IsAllowModifyOrderTotal { get; set; }

        /// <summary>
        ///  零头去位
        /// </summary>
        public int ZeroErasingUnit { get; set; }
        /// <summary>
        /// 禁止输入卡号消费
        /// </summary>
        public int IsForbidInputCardID { get; set; }

        /// <summary>
        /// 积分抵扣百分比
        /// </summary>
        public decimal PointOffsetCashPrecent { get; set; }

        /// <summary>
        /// 系统设置 - 销售参数设置 -允许门店共享商品选项
        /// </summary>
        public int GoodsIsSharedBetweenShop { get; set; }

        /// <summary>
        /// 撤单密码
        /// </summary>
        public string RevokePwd { get; set; }

        /// <summary>
        /// 启用撤单密码
        /// </summary>
        public byte IsEnableRevokePwd { get; set; }
        /// <summary>
        /// 启用电子称规则
        /// </summary>
        public int IsEnableECRules { get; set; }

        /// <summary>
        /// 条码类型
        /// </summary>
        public int EWSCodeType { get; set; }

        /// <summary>
        /// 条码格式
        /// </summary>
        public int EWSCodeFormat { get; set; }

        /// <summary>
        /// Switch for whether cashiers may edit the commission amount on an order.
        /// </summary>
        public int IsAllowModifyCommission { get; set; }
        /// <summary>
        /// 多店提成分配方式，1：平均分配、2：提成比例分配
        /// </summary>
        public int ManyStaffCommissionWay { get; set; }

        /// <summary>
        /// 是否启用系统短信  0未启用  1启用
        /// </summary>
        public int IsSystemSMS { get; set; }
       
        /// <summary>
        /// 短信合并
        /// </summary>
        public int IsSMSMemCountMerge { get; set; }
        /// <summary>
        /// 消费单据归档设置
        /// </summary>
        public int IsEnableOrderArchive { get; set; }
        /// <summary>
        /// Days kept before orders are archived; used only when IsEnableOrderArchive is on.
        /// </summary>
        public int OrderArchiveDays { get; set; }

        /// <summary>
        /// 收银允许使用多张优惠券（赠礼券除外）
        /// </summary>
        public int IsAllowUseManyConpon { get; set; }
        /// <summary>
        /// 收银允许使用多张油券优惠券
        /// </summary>
        public int IsAllowUseManyOilConpon { get; set; }




        /// <summary>
        /// 生日活动发放规则
        /// </summary>
        public int BirthdayActivityRule { get; set; }
      
        /// <summary>
        /// 是否允许赠送时使用钱包
        /// </summary>
        public int IsAllowGiveWayMoney { get; set; }



        /// <summary>
        /// 是否可以赠送预付款
        /// </summary>
        public int IsOpenGiveAccount { get; set; }

        /// <summary>
        /// 可使用赠送预付款首次发放日期
        /// </summary>
        public int FirstUseAccount { get; set; }

        /// <summary>
        /// 每次可以使用赠送预付款百分比
        /// </summary>
        public decimal GiveAccountUseRatio { get; set; }

        /// <summary>
        /// 每次可以使用赠送预付款最大金额
        /// </summary>
        public decimal GiveAccountUseMoney { get; set; }

        /// <summary>
        /// 禁止散客消费
        /// </summary>
        public int DisableSankeConsume { get; set; }

        /// <summary>
        /// 是否分享员工业绩
        /// </summary>
        public int IsCountShare { get; set; }

        /// <summary>
        /// 分享员工赠送业绩
        /// </summary>
        public int IsCountGiftShare { get; set; }



        /// <summary>
        /// Switch whose meaning the code does not state; kept as it stands.
        /// </summary>
        public int IsAdminWork { get; set; }


        /// <summary>
        /// 是否允许负库存
        /// </summary>
        public int IsAallowNegativeInventory { get; set; }

        /// <summary>
        /// 油品数量计算方式 31加气机计算 32油枪计算
        /// </summary>
        public int OilsNumComputeWay { get; set; }
      

        /// <summary>
        /// 商品消费开启手输水单
        /// </summary>
        public int IsConsumeInputWaterBillCode { get; set; }

        /// <summary>
        /// 充值是否强制选择员工
        /// </summary>
        public int IsTopUpMandatoryStaff { get; set; }

        /// <summary>
        /// 售卡是否必须选择员工
        /// </summary>
        public int IsSellingCardMandatoryStaff { get; set; }

        /// <summary>
        /// 现金赠送是否必须选择员工
        /// </summary>
        public int IsRechargeCountMandatoryStaff { get; set; }

        /// <summary>
        /// 消费是否必须选择员工
        /// </summary>
        public int IsConsumeMandatoryStaff { get; set; }


        /// <summary>
        /// 允许时段（开始时间）
        /// </summary>
        public string BeginTime { get; set; }

        /// <summary>
        /// 允许时段（结束时间）
        /// </summary>
        public string EndTime { get; set; }
    }
}
