/*
 * Describes one database server entry. It holds a name, outside and inside info strings for the
 * main, read, log and read-log databases, and a user log entry. It also has a remark, sort order,
 * delete and customization flags, multi-merchant state, an API path and a cloud-oil flag.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class VipDbServer : EntityBase
    {
        public string ServerName { get; set; }
        /// <summary>
        /// Each DbInfo value pairs with an Outside twin, except UserLogDbInfo, which has none.
        /// </summary>
        public string DbInfoOutside { set; get; }
        public string ReadDbInfoOutside { set; get; }
        public string LogDbInfoOutside { set; get; }
        public string ReadLogDbInfoOutside { set; get; }
        public string DbInfo { set; get; }
        public string ReadDbInfo { set; get; }
        public string LogDbInfo { set; get; }
        public string ReadLogDbInfo { set; get; }
        public string UserLogDbInfo { set; get; }

        public string Remark { set; get; }
        public int Sort { set; get; }

        /// <summary>
        /// 是否删除  0正常 1逻辑删除
        /// </summary>
        public int IsDelete { set; get; }

        /// <summary>
        /// 是否定制数据库
        /// </summary>
        public int IsCustomized { set; get; }

        /// <summary>
        /// 是否开通多商户 0也没 1开通 2开通并且把旧信息迁移到新库
        /// </summary>
        public int IsOpenMultiMerchant { set; get; }


        /// <summary>
        /// V8Api 域名地址
        /// </summary>
        public string V8ApiPath { set; get; }

        /// <summary>
        /// 是否开通云油
        /// </summary>
        public  int  IsWelrelixOil { set; get; }
    }
}
