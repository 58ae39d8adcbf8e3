namespace Luck.Server.DTO
{
    /// <summary>
    /// User account record. The modify, delete and last-login fields are nullable, so null means
    /// not yet set. CreateTime and CreateUid are non-nullable and read 0 when unset.
    /// </summary>
    public class SysUserDto
    {
        /// <summary>
        /// sys_user
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string UserAccount { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string UserPwd { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public int RoleID { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string WeChatCode { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string WeChatQrCode { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public int AccessPermissions { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string Alliance { get; set; }

        /// <summary>
        /// Int flag next to AccessPermissions; 0 when unset.
        /// </summary>
        public int IsWelrelixKefu { get; set; }

        public string DingDingCode { get; set; }

        /// <summary>
        /// AgentID is an int here but AgentId is a string on WelrelixValueServiceLog, so convert when
        /// matching.
        /// </summary>
        public int AgentID { get; set; }

        /// <summary>
        /// sys_user
        /// </summary>
        public int IsDelete { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public int CreateUid { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public long? ModifyTime { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public int? ModifyUid { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public long? DeleteTime { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public int? DeleteUid { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public long? LastLoginTime { get; set; }
        /// <summary>
        /// sys_user
        /// </summary>
        public string Remark { get; set; }
    }
}
