using Luck.Common.Core;
using System;

namespace Luck.Server.Domain.Entities.BraneTia
{/// <summary>
 /// 系统提醒邮箱管理
 /// </summary>
    public sealed class BraneTia_EmailInfo : BraneTiaEntityBase
    {/// <summary>
     /// 标题
     /// </summary>
        public string EmailTitle { get; set; }
        /// <summary>
        /// 邮件内容
        /// </summary>
        public string EmailConcent { get; set; }
        /// <summary>
        /// 邮件的接送方
        /// </summary>
        public string Emailsendee { get; set; }
        /// <summary>
        /// 发送方
        /// </summary>
        public string Emaildespatcher { get; set; }
        /// <summary>
        /// 发送时间
        /// </summary>
        public Int64 EmailSendTime { get; set; }
        /// <summary>
        /// 加盟商ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 操作员
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 操作员邮箱
        /// </summary>
        public string EmailPhoe { get; set; }
    }
}
