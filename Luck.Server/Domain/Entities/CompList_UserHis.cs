namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 商家在线用户增减历史记录表为一分钟
    /// </summary>
    public class CompList_UserHis 
    {
        /// <summary>
        /// 编号 （自增长主键）
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 最大使用用户数
        /// </summary>
        public int UserNum { get; set; }

        /// <summary>
        /// 客服人员ID
        /// </summary>
        public int KefuID { get; set; }

        /// <summary>
        /// 客服人员姓名
        /// </summary>
        public string KefuName { get; set; }

        /// <summary>
        /// 代理账户
        /// </summary>
        public string AgentAccount { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public System.DateTime CreateTime { get; set; }

        /// <summary>
        /// 修改前账户数
        /// </summary>
        public int UserNumOld { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Caseno { get; set; }
        /// <summary>
        /// 修改后的账户数
        /// </summary>
        public int UserNumNew { get; set; }
    }
}
