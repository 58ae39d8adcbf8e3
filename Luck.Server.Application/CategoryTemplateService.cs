/*
 * Reads category template data from the shared MySQL database. It returns the base template list
 * ordered by its sort column, and the custom fields of each template grouped by temp_key.
 */
using System.Collections.Generic;
using System.Linq;

using Luck.Common.Log4Net;
using Luck.Common.Utility;

using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using System.Configuration;

namespace Luck.Server.Application
{
    public class CategoryTemplateService
    {
        /// <summary>
        /// Static, so every instance shares one helper. The connection string is read once during
        /// type initialization, and a missing WelrelixCommonWriteConnStr entry makes that
        /// initialization fail. Both methods here only read, although they go through this write
        /// connection.
        /// </summary>
        private static ServerDapperHelper _WelrelixCommonDapperWriteHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySql, ConfigurationManager.ConnectionStrings["WelrelixCommonWriteConnStr"].ConnectionString);

        public List<BaseCategoryTemplateDto> GetBaseCategoryTemplateList()
        {
            string sqlCmd = $@"select temp_key,temp_name,sort from base_category_template order by sort";
            return _WelrelixCommonDapperWriteHelper.Instance.Get<BaseCategoryTemplateDto>(sqlCmd);
        }
        public List<CategoryTemplateCustomFiled> GetCategoryTemplateCustomFiled()
        {
            List<CategoryTemplateCustomFiled> CategoryTemplateCustomFiledList = new List<CategoryTemplateCustomFiled>();
            string sqlCmd = $@"select temp_key,wild_card,type from category_template_custom_filed";
            List<CategoryTemplateCustomFiledInfo> templateCustomFiledList = _WelrelixCommonDapperWriteHelper.Instance.Get<CategoryTemplateCustomFiledInfo>(sqlCmd);
            if (templateCustomFiledList != null && templateCustomFiledList.Any())
            {
                // Keys keep the order in which each temp_key first appears. For example, rows
                // (A,x), (B,y), (A,z) give A with [x, z] followed by B with [y].
                List<string> keys = templateCustomFiledList.GroupBy(s => s.temp_key).Select(p => p.Key).ToList();
                foreach ( string item in keys)
                {
                    CategoryTemplateCustomFiledList.Add(new CategoryTemplateCustomFiled() 
                    { 
                     temp_key=item,
                     TemplateCustomFiledList=templateCustomFiledList.Where(s=>s.temp_key==item).ToList()
                    });
                }
            }
            // Returns an empty list, never null, when the query yields null or no rows.
            return CategoryTemplateCustomFiledList;
        }


    }
}
