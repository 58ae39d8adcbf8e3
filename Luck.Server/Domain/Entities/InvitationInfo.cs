namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;

    /// <summary>
    /// 商家邀约表
    /// </summary>
    public class InvitationInfo : EntityBase
    {
        /// <summary>
        /// 邀约商家状态
        /// </summary>
        public int State
        {
            // State codes are not defined here.
            get; set;
        }
        /// <summary>
        /// 转卡卡数量
        /// </summary>
        public int Num
        {
            // Card count kept as int.
            get; set;
        }
        /// <summary>
        /// 商家手机号
        /// </summary>
        public string Mobile
        {
            get; set;
        }
        /// <summary>
        /// 商家联系人姓名
        /// </summary>
        public string Name
        {
            get; set;
        }
        /// <summary>
        /// 商家编码
        /// </summary>
        public string CompCode
        {
            get; set;
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime
        {
            // DateTime here, unlike the long timestamps used by most logs.
            get; set;
        }
    }
}
