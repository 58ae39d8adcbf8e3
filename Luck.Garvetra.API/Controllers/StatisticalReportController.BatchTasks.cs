/*
 * Three POST actions for batch tasks: saving a task, fetching a template, and checking an uploaded
 * sheet before it is run. Each action takes the per-request work context and its JSON parameters
 * from the request's property bag, not from the body argument. Each stores the context in the
 * shared _WorkContext field and hands it to a new BatchProcessService. Any exception inside the
 * try becomes a CustomValidException with the same message and code.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Security.Principal;
using Newtonsoft.Json;
using System.Web.Configuration;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Luck.Weixin.Application;

namespace Luck.Garvetra.API.Controllers
{
    public partial class StatisticalReportController : ApiController
    {
        #region 批量修改价格

        /// <summary>
        /// 保存批量任务
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveBatchTaskLog([FromBody]string param_style)
        {
            // A null work context returns status 0 at once, before any parameter is read.
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The string in ApiActionParameters is parsed here; the param_style argument is
                // ignored. A JSON body of "null" yields null and takes the early return below.
                var input = JsonConvert.DeserializeObject<TaskWorkFilterHandleDto>(this.Request.Properties["ApiActionParameters"].ToString());
                if (input == null)
                {
                    return new ToResultJson(0, "009901");
                }

                #region 先判断是否有进行中的批量任务

                // The task-type check runs before the save, so a second task of the same type
                // cannot start while one is in progress.
                var svc = new Luck.Garvetra.Application.DoTaskLogService(_WorkContext);
                var isHas = svc.HasTask(input.TaskType, 0);
                if (isHas)
                {
                    // An object initializer is used so this reply can carry a message along with
                    // status 0.
                    return new ToResultJson()
                    {
                        status = 0,
                        code = "009901",
                        msg = "已存在进行中的任务，请等待完成"
                    };
                }

                #endregion

                // The service's return value is passed back unchanged as the data of a status-1
                // reply.
                var result = new BatchProcessService(_WorkContext).SaveBatchTaskLog(input);
                return new ToResultJson(1, "000000", "", result);
            }
            catch (Exception ex)
            {
                // Service failures are also caught here and reported as a parameter format error,
                // carrying the inner exception of the caught one.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 下载批量模板
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DownBatchTemplateExcel([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var input = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                // TryGetValue leaves type null when the key is absent, so the check below catches
                // both a missing and a blank value. The key lookup is case-sensitive.
                var type = string.Empty;
                input.TryGetValue("type", out type);
                if (string.IsNullOrWhiteSpace(type))
                {
                    return new ToResultJson(0, "009904", "模板类型不能为空");
                }

                // A non-numeric type such as "abc" makes int.Parse throw, and the catch turns that
                // into a CustomValidException.
                var result = new BatchProcessService(_WorkContext).DownBatchTemplateExcel(int.Parse(type));
                return new ToResultJson(1, "000000", "", result);
            }
            catch (Exception ex)
            {
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        /// <summary>
        /// 转换对象 列表结果
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BatchOperationDataValidationByExcel()
        {
            _WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                var input = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(this.Request.Properties["ApiActionParameters"].ToString());

                var taskType = string.Empty;
                var ossPath = string.Empty;
                // These keys are case-sensitive, so "taskType" would not be found and would be
                // reported as an empty type.
                input.TryGetValue("TaskType", out taskType);
                input.TryGetValue("OssPath", out ossPath);

                if (string.IsNullOrWhiteSpace(taskType))
                {
                    return new ToResultJson(0, "009904", "类型不能为空");
                }

                // The type is checked first, so it is the reported error when both are missing.
                // The service later gets the last path segment as the file name, e.g.
                // "batch/prices.xlsx" gives "prices.xlsx".
                if (string.IsNullOrWhiteSpace(ossPath))
                {
                    return new ToResultJson(0, "009904", "上传文件路径不能为空");
                }

                // When both values are present, the service reads the uploaded sheet and answers
                // the count of good rows and the errors of the bad ones.
                return new BatchProcessService(_WorkContext).BatchOperationDataValidationByExcel(int.Parse(taskType), ossPath, System.IO.Path.GetFileName(ossPath));
            }
            catch (Exception ex)
            {
                // A bad TaskType number and any failure while reading the sheet both end here with
                // the same message.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion
    }
}
