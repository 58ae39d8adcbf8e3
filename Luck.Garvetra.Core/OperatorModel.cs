/*
 * Plain data holder for a signed-in operator: identity, password, company and shop, role, login
 * IP, token, login time and an admin flag, with no behaviour of its own.
 */
namespace Luck.Garvetra.Core
{
    using System;

    public class OperatorModel
    {
        public string UserId {get;set;}

        public string UserAccount {get;set;}

        public string UserName {get;set;}

        public string UserPwd {get;set;}

        public int CompID {get;set;}

        public string ShopID {get;set;}

        public string RoleId {get;set;}

        public string LoginIP {get;set;}

        public string LoginToken {get;set;}

        public DateTime LoginTime {get;set;}

        public bool IsAdmin {get;set;}
    }
}
