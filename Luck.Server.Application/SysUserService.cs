/*
 * Looks up an active top-level system user by account name and password, hashing the password with
 * SecureHelper.MD532 before comparing it to the stored value.
 */
using System.Collections.Generic;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using SqlSugar;
using Luck.Server.DTO;
using Luck.Common.Utility;

namespace Luck.Server.Application
{
    public class SysUserService
    {
        private static ServerDapperHelper _ServerDapperHelper = new ServerDapperHelper(Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);

        public SysUserDto GetUserInfo(string userName, string passWord)
        {
            // Only rows with AgentID=0 and IsDelete=0 can match.
            string sqlStr = "SELECT * FROM sys_user where AgentID=0 and IsDelete=0 and  UserAccount = @userName AND UserPwd = @userPwd";
            // UserPwd is compared against the MD5 hash of the input, never the plain text.
            List<SysUserDto> result = _ServerDapperHelper.Instance.Get<SysUserDto>(sqlStr, new { userName, userPwd = SecureHelper.MD532(passWord) });
            // Returns the first match when there are several, and null when there is none.
            if (result != null && result.Count > 0)
            {
                return result[0];
            }
            return null;
        }
    }
}
