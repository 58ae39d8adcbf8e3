/*
 * Method attribute that holds a list of permission names. AllowMultiple lets several instances
 * stack on one method, and the params constructor takes any number of names, including none.
 */
using System;
using Luck.Garvetra.Application;
using System.Web;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Luck.Garvetra.Core;

namespace Luck.Garvetra.API.Filters
{
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
    public  class ModuleAuthorizationAttribute:Attribute
    {
        public ModuleAuthorizationAttribute(params string[] authorization)
        {
            Authorizations = authorization;
        }

        /// <summary>
        /// 权限集合
        /// </summary>
        public string[] Authorizations { get;set; }
    }
}
