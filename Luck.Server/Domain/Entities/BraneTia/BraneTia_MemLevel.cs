namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 会员等级
    /// </summary>
    public class BraneTia_MemLevel : BraneTiaEntityBase
    {
        #region 公共属性
        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 是否为储值卡(0:否;1:是)
        /// </summary>
        public byte IsValueCard { get; set; }

        /// <summary>
        /// 单次充值达到多少金额
        /// </summary>
        public int StartValue { get; set; }

        /// <summary>
        /// 是否积分卡(0:否;1:是)
        /// </summary>
        public byte IsPointCard { get; set; }

        /// <summary>
        /// 积分比例
        /// </summary>
        public string PointPercent { get; set; }

        /// <summary>
        /// 消费多少金额积多少分
        /// </summary>
        public string PointInfo { get; set; }

        /// <summary>
        /// 是否折扣卡(0:否;1:是)
        /// </summary>
        public byte IsDiscountCard { get; set; }

        /// <summary>
        /// 折扣比例
        /// </summary>
        public string DiscountPercent { get; set; }

        /// <summary>
        /// 是否计次会员卡(0:否;1:是)
        /// </summary>
        public byte IsCountCard { get; set; }

        /// <summary>
        /// 单次充值达到多少金额赠送多少次(例:100-2,200-5)
        /// </summary>
        public string StartCount { get; set; }

        /// <summary>
        /// 是否计时卡(0:否;1:是)
        /// </summary>
        public byte IsTimeCard { get; set; }

        /// <summary>
        /// 开卡后续费缩时(0:按月,1:按年)
        /// </summary>
        public int TimeCardType { get; set; }

        /// <summary>
        /// 开卡后赠送续费时间(例：一月，三月，半年，一年)
        /// </summary>
        public int TimeCardQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 是否满足升级条件(1:消费总金额满n升级，2:储值后满足n升级)
        /// </summary>
        public byte UpLevelType { get; set; }

        /// <summary>
        /// 满足升级条件N
        /// </summary>
        public decimal UpLevelNum { get; set; }

        /// <summary>
        /// 满足金额升级
        /// </summary>
        public string UpLevelID { get; set; }
        #endregion

        #region 关联字段
        /// <summary>
        /// 升级至新的等级
        /// </summary>
        public string UpLevelName { get; set; }

        /// <summary>
        /// 是否将新开会自动升级至等级卡(0:不变更,1:变更)
        /// </summary>
        public byte UpLevelDown { get; set; }

        /// <summary>
        /// 是否删除(0.正常;1.已删除)
        /// </summary>
        public byte IsDelete { get; set; }

        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 针对会员购卡卡费的具体金额(在服务端没有注明的不起作用)
        /// </summary>
        public decimal SaleMoney { get; set; }

        /// <summary>
        /// 储值规则([{储值金额1,储值赠送金额1,备注},{储值金额2,储值赠送金额2,备注}])
        /// </summary>
        public string TopUpRules { get; set; }

        /// <summary>
        /// （0：非全物品储值卡，1：全物品储值卡）
        /// </summary>
        public byte IsFixedAmount { get; set; }

        /// <summary>
        /// （全物品储值卡固定额度）
        /// </summary>
        public decimal FixedAmount { get; set; }

        /// <summary>
        /// 普通会员等级
        /// </summary>
        public byte IsDefault { get; set; }
        #endregion
    }
}
