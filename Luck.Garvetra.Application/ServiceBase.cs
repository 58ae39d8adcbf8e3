/*
 * Base class for application services. It holds the caller's work context and a unit of work over
 * the Garvetra database, opened with the context's write and read connection strings. Its log
 * helpers take before and after objects and serialize them to JSON. They fill in the current time,
 * a new id and the user, company, shop and IP from the context, then pass the record to LuckLog.
 * Any exception from that write is caught and sent to LoggerHelper, so a failed log never fails
 * the calling operation.
 */
using System;
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Common.Core;
using Luck.Common.Core.EntityFramework;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    public class ServiceBase
    {
        /// <summary>
        /// Read by every log builder for caller identity and connection strings; subclasses share
        /// the same instance.
        /// </summary>
        protected readonly ChainWorkContext _WorkContext;

        protected readonly IUnitOfWork<GarvetraDbContext> _UnitOfWork;

        /// <summary>
        /// 服务
        /// </summary>
        public ServiceBase(ChainWorkContext workContext)
        {
            _WorkContext = workContext;
            // Built once per service instance, so the context must already carry both connection
            // strings when the service is constructed.
            _UnitOfWork = new UowOfAllowRW<GarvetraDbContext>(_WorkContext.ConnectString, _WorkContext.ReadConnectString);
        }

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="model"></param>
        public void CreateLog(LuckLogModel model)
        {
            try
            {
                LuckLog.Instance.WriteLog(model);
            }
            catch (Exception ex)
            {
                // The exception is swallowed after this call, so callers cannot tell that the log
                // write failed.
                LoggerHelper.Error("操作日志写入异常,数据：【"+ SerializeWithoutConnectionString(model) + "】", ex);
            }
        }
        
        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="oldv">操作前数据</param>
        /// <param name="newv">操作后数据</param>
        /// <param name="actions">操作类型</param>
        /// <param name="areaName">操作模块</param>
        /// <param name="remark">操作备注</param>
        /// <param name="status">执行状态1:成功0:失败</param>
        public void CreateLog(object oldv, object newv, ActionsType actions, string areaName, string remark = null, byte status = 1)
        {
            // The "N" format gives 32 hex digits with no hyphens. A null oldv or newv is stored as
            // null rather than the JSON text "null". The record goes to the log connection string,
            // not the unit of work's database.
            var model = new LuckLogModel()
            {
                Id = Guid.NewGuid().ToString("N"),
                Area = areaName,
                CompID = _WorkContext.CompID,
                CreateTime = System.DateTime.Now.ToLongValue(),
                UserName = _WorkContext.UserName,
                UserId = _WorkContext.UID,
                UserAccount = _WorkContext.UserCode,
                OldValue = oldv == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(oldv),
                NewValue = newv == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(newv),
                ShopID = _WorkContext.ShopID,
                ShopName = _WorkContext.ShopName,
                ActionType = (int)actions,
                IpAddress = _WorkContext.IP,

                Remark = remark,
                Status = status,
                ConnectionString = _WorkContext.LogConnectString
            };

            CreateLog(model);
        }


        /// <summary>
        /// 写入日志: the typed form of CreateLog, for callers that name the logged entity type.
        /// </summary>
        public void CreateLog<T>(T oldv, T newv, ActionsType actions, string areaName, string remark = null, byte status = 1) where T : class
        {
            // The casts make overload resolution pick the object-typed CreateLog. Without them the
            // call would bind to this generic method again and recurse until the stack overflows.
            CreateLog((object)oldv, (object)newv, actions, areaName, remark, status);
        }

        /// <summary>
        /// 写入用户操作流水日志
        /// </summary>
        /// <param name="model"></param>
        public void CreateFlowLog(LuckLogModel model)
        {
            try
            {
                LuckLog.Instance.WriteFlowLog(model);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("用户操作流水日志写入异常,数据：【" + SerializeWithoutConnectionString(model) + "】", ex);
            }
        }

        /// <summary>
        /// 写入用户操作流水日志
        /// </summary>
        /// <param name="oldv">操作前数据</param>
        /// <param name="newv">操作后数据</param>
        /// <param name="actions">操作类型</param>
        /// <param name="areaName">操作模块</param>
        /// <param name="remark">操作备注</param>
        /// <param name="status">执行状态1:成功0:失败</param>
        public void CreateFlowLog(object oldv, object newv, ActionsType actions, string areaName, string remark = null, byte status = 1)
        {
            // Built exactly as in CreateLog, but the record is passed on through WriteFlowLog
            // instead of WriteLog.
            var model = new LuckLogModel()
            {
                Id = Guid.NewGuid().ToString("N"),
                Area = areaName,
                CompID = _WorkContext.CompID,
                CreateTime = System.DateTime.Now.ToLongValue(),
                UserName = _WorkContext.UserName,
                UserId = _WorkContext.UID,
                UserAccount = _WorkContext.UserCode,
                OldValue = oldv == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(oldv),
                NewValue = newv == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(newv),
                ShopID = _WorkContext.ShopID,
                ShopName = _WorkContext.ShopName,
                ActionType = (int)actions,
                IpAddress = _WorkContext.IP,

                Remark = remark,
                Status = status,
                ConnectionString = _WorkContext.LogConnectString
            };

            CreateFlowLog(model);
        }

        /// <summary>
        /// Produces the JSON used in error messages without exposing the connection string. It does
        /// this by changing the passed model in place for the duration of the call.
        /// </summary>
        private static string SerializeWithoutConnectionString(LuckLogModel model)
        {
            // A null model has no connection string to hide and serializes to the text "null".
            if (model == null)
                return Newtonsoft.Json.JsonConvert.SerializeObject(model);
            var connectionString = model.ConnectionString;
            // Until the finally block runs, any other code reading this same model sees a null
            // connection string.
            model.ConnectionString = null;
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(model);
            }
            finally
            {
                // Runs even when serialization throws, so the caller's model always gets its
                // connection string back.
                model.ConnectionString = connectionString;
            }
        }

    }
}
