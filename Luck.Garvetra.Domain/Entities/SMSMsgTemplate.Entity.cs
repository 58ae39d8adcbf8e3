namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 信息模板表
    /// </summary>
    public  class SMSMsgTemplate: GarvetraCreateEntityBase
    {
        /// <summary>
        /// 模板名称
        /// </summary>
        public string TempName { get; set; }


        /// <summary>
        /// 模板KEY
        /// </summary>
        public string TempKey { get; set; }

        /// <summary>
        /// 模板CODE
        /// </summary>
        public int TempCode { get; set; }

        /// <summary>
        /// 模板分类 0短信模板 1微信模板
        /// </summary>
        public int TempType { get; set; }

        /// <summary>
        /// 信息模板
        /// </summary>
        public string TempContent { get; set; }

        /// <summary>
        /// 状态 0关闭  1打开
        /// </summary>
        public int IsAble { get; set; }

        /// <summary>
        /// 状态 1: 待支付 2：支付成功，3：支付失败，4：发货，5：关闭 群发状态0：待发载 1：处理中 2：成功 3：失败
        /// </summary>
        public int State { get; set; }


        /// <summary>
        ///微信模板系统预设 0不是1是
        /// </summary>
        public int IsSys { get; set; }

        /// <summary>
        /// 状态失败原因
        /// </summary>
        public string Reason { get; set; }
       
    }
}
