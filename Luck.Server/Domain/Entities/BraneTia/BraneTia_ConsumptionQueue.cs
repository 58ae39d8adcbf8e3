namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 消单数据存储
    /// </summary>
    public class BraneTia_ConsumptionQueue
    {
        #region 公共属性
        /// <summary>
        /// 编号
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 消单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 日志订单信息JSON
        /// </summary>
        public string OrderLog { get; set; }

        /// <summary>
        /// 日志订单详情JSON 
        /// </summary>
        public string OrderDetail { get; set; }

        /// <summary>
        /// 消费获得积分
        /// </summary>
        public decimal AcquirePoint { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public string MoneyLog { get; set; }

        /// <summary>
        /// 日志积分JSON
        /// </summary>
        public string PointLog { get; set; }

        /// <summary>
        /// 使用券优惠活动
        /// </summary>
        public string ActivityLog { get; set; }

        /// <summary>
        /// 库存明细JSON
        /// </summary>
        public string StockDetailLog { get; set; }

        /// <summary>
        /// 导购员JSON
        /// </summary>
        public string StaffData { get; set; }

        /// <summary>
        /// 相关会员卡信息JSON
        /// </summary>
        public string MemCard { get; set; }

        /// <summary>
        /// 时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 结单次数
        /// </summary>
        public int CallNumber { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 一卡通类型(4：微信小程序)
        /// </summary> 
        public byte QueueType { get; set; }
        #endregion
    }

    /// <summary>
    /// Member search conditions. Each *_Opt int sits beside the value it qualifies (Point_Opt with
    /// Point, Money_Opt with Money, and so on). The comparison each code means is not set in this
    /// class.
    /// </summary>
    public class BraneTia_MemberFilterCondition
    {
        /// <summary>
        /// Sex starts at -1 rather than int's default 0, so a new condition holds a value distinct
        /// from 0 until a caller sets one. Note that BraneTia_MemCard.Sex is a string while this
        /// Sex is an int.
        /// </summary>
        public BraneTia_MemberFilterCondition()
        {
            Sex = -1;
        }
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 真实姓名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 生日月份
        /// </summary>
        public int BirthdayMonth { get; set; }
        /// <summary>
        /// 门店编号
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 商户编号
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 会员卡等级
        /// </summary>
        public string Level { get; set; }
        /// <summary>
        /// 会员卡状态
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }
        /// <summary>
        /// 积分条件
        /// </summary>
        public int Point_Opt { get; set; }
        /// <summary>
        /// 积分值
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 余额条件
        /// </summary>
        public int Money_Opt { get; set; }
        /// <summary>
        /// 储值余额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 总消费金额条件
        /// </summary>
        public int TotalBuy_Opt { get; set; }
        /// <summary>
        /// 总消费金额
        /// </summary>
        public decimal TotalBuy { get; set; }
        /// <summary>
        /// 总收银金额条件
        /// </summary>
        public int TotalPay_Opt { get; set; }
        /// <summary>
        /// 总收银金额
        /// </summary>
        public decimal TotalPay { get; set; }
        /// <summary>
        /// The four nullable dates are the two ends of the created-time range and the expiry range.
        /// Null leaves that end open. The card entity stores CreateTime and PassDate as long, so a
        /// DateTime here has to be converted before it can be compared with them.
        /// </summary>
        public System.DateTime? CreateTime_BTime { get; set; }
        public System.DateTime? CreateTime_ETime { get; set; }
        public System.DateTime? PassDate_BTime { get; set; }
        public System.DateTime? PassDate_ETime { get; set; }
        /// <summary>
        /// 预留1
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 登录信息标识
        /// </summary>
        public int TempCode { get; set; }
        /// <summary>
        /// 删除ID
        /// </summary>
        public string delID { get; set; }
        /// <summary>
        /// 角色ID
        /// </summary>
        public string RoleId { get; set; }
        /// <summary>
        /// 商户名称
        /// </summary>
        public string MasterName { get; set; }
        /// <summary>
        /// 车牌号
        /// </summary>
        public string PlateNumber { get; set; }
    }
}
