/*
 * Registers cloud printer devices in sys_cloud_print_device and checks whether a device code is
 * registered. Results are returned as ToResultJson, with "000000" for success and "009902" for
 * failure.
 */
using System.Linq;
using System.Linq.Expressions;
using Dapper;
using Luck.Common.Core;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using System.Collections.Generic;
using Luck.Server.DTO;
namespace Luck.Server.Application
{
    public class PrintDeviceService : ServiceBase
    {
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="DeviceCode"></param>
        /// <param name="BrandModel"></param>
        /// <returns></returns>
        public ToResultJson AddModel(string DeviceCode, string BrandModel)
        {
            PrintDevice model = new PrintDevice();
            model.DeviceCode = DeviceCode;
            model.BrandModel = BrandModel;
            // Add returns a count, and a value above 0 is taken as a successful insert. Duplicate
            // device codes are not checked before inserting.
            var addNum = _ServerWriteDapperHelper.Instance.Add<PrintDevice>(model, "sys_cloud_print_device", "id");
            if (addNum > 0)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {

                return new ToResultJson(0, "009902");
            }
        }
        /// <summary>
        /// 打印机类型
        /// </summary>
        /// <returns></returns>
        public List<PrintDevice> GetList()
        {
            
            string sqlStr = @"SELECT * FROM sys_cloud_print_device";
           return _ServerDapperHelper.Instance.Get<PrintDevice>(sqlStr);
        }

        /// <summary>
        /// 检测
        /// </summary>
        /// <param name="code">当前设备编号</param>
        /// <returns></returns>
        public ToResultJson CheckPrint(string code)
        {
            string sqlstr = @"SELECT * FROM sys_cloud_print_device WHERE DeviceCode=@code";
            // Only the first row with that DeviceCode is used.
            PrintDevice model = _ServerDapperHelper.Instance.Get<PrintDevice>(sqlstr, new { code }).FirstOrDefault();
            // Authorisation means only that a matching row exists; none of its other fields are
            // checked.
            if (model == null)
            {
                return new ToResultJson(0, "009902","打印机未授权");
            }
            return new ToResultJson(1, "000000", "检测通过");
        }

    }

}
