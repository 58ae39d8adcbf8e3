/*
 * Serves the gift card and mall site-building endpoints of a partial Web API controller: gift card
 * settings, write-off (redemption) code handling and export, gift card freight templates, mall
 * delivery business hours, image upload and paged mall lookups. Each action first casts
 * Request.Properties["ApiWorkContext"] into the shared _WorkContext field and stops with status 0
 * if it is null. Actions that take input parse the JSON string in
 * Request.Properties["ApiActionParameters"] rather than the bound param_style body. Most then
 * build a fresh service from the context and either return its ToResultJson or wrap its data in a
 * status 1, code 000000 envelope. The write-off action also coordinates concurrent requests
 * through a static lock and a cache flag keyed by company code and write-off code ID.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// One monitor shared by every request in the process; ExchangeGiftCardWriteOff holds it
        /// only around the cache check-and-set, never during the service call, so write-offs of
        /// different codes wait on each other only for those two cache operations.
        /// </summary>
        private static readonly object _giftCardWriteOffLock = new object();

        /// <summary>
        /// 删除段号
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelSectionNo([FromBody] string param_style)
        {
            // The work context is read from the request properties and stored in the controller's
            // _WorkContext field, which every service constructor below receives.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                // Without a context no service can be built, so the action stops here before
                // reading any parameters.
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // Parameters come from the ApiActionParameters property, a JSON object string; mapping
            // it to Dictionary<string,string> means a nested object or array value cannot be
            // converted and makes deserialization throw.
            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string Id = string.Empty;
            // TryGetValue sets Id to null when the key is absent, replacing the empty-string
            // initial value; the IsNullOrEmpty check below covers both missing and empty.
            dParams.TryGetValue("Id", out Id);

            if (string.IsNullOrEmpty(Id))
            {
                return new ToResultJson() { status = 0, code = "990024", message = "礼品卡编号不能为空" };
            }

            // The service's own ToResultJson is nested as data inside a success envelope, so the
            // outer status is 1 whatever status the inner result carries.
            ToResultJson result = new MarketingGiftcardService(_WorkContext).DelSectionNo(Id);

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = result };
        }

        #region 礼品卡功能设置
        /// <summary>
        ///  获取礼品卡功能设置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGiftSetting([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // No request parameters are read; the single model returned by GetOneModel is sent
            // back as data.
            return new ToResultJson()
            {
                status = 1,
                code = "000000",
                message = "操作成功",
                data = new MarketingGiftcardSettingService(_WorkContext).GetOneModel()
            };
        }

        /// <summary>
        /// 更新礼品卡功能设置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson UpdateGiftSetting([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // The whole parameter JSON is mapped onto the entity; properties missing from the JSON
            // keep the entity's default values, and the service's result is returned unchanged.
            MarketingGiftcardSetting model = JsonConvert.DeserializeObject<MarketingGiftcardSetting>(Request.Properties["ApiActionParameters"].ToString());

            return new MarketingGiftcardSettingService(_WorkContext).Update(model);

        }
        #endregion

        #region 礼品卡核销
        /// <summary>
        /// 批量作废礼品卡核销码
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BatchAbandonedGiftCardCode([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string GiftCardLogIDs = string.Empty;
            // All the IDs arrive as one string; any splitting or format checking is left to
            // BatchAbandonedGiftCardCode, so only emptiness is checked here.
            dParams.TryGetValue("GiftCardLogIDs", out GiftCardLogIDs);

            if (string.IsNullOrEmpty(GiftCardLogIDs))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "礼品卡核销码ID不能为空" };
            }

            return new MarketingGiftcardService(_WorkContext).BatchAbandonedGiftCardCode(GiftCardLogIDs);

        }

        /// <summary>
        /// 获取礼品卡核销信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindGiftCardWriteOffInfo([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string GiftCardLogID = string.Empty;
            string SearchType = string.Empty;
            dParams.TryGetValue("GiftCardLogID", out GiftCardLogID);
            dParams.TryGetValue("SearchType", out SearchType);

            if (string.IsNullOrEmpty(GiftCardLogID))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "礼品卡核销码ID不能为空" };
            }
            // A missing or blank SearchType defaults to 0; any other value goes to int.Parse,
            // which throws on non-numeric text and is not caught in this action.
            if (string.IsNullOrWhiteSpace(SearchType))
            {
                SearchType = "0";
            }

            // This endpoint always passes empty strings for the last two arguments.
            return new MarketingGiftcardService(_WorkContext).FindGiftCardWriteOffInfo(GiftCardLogID, int.Parse(SearchType), "", "");

        }

        /// <summary>
        /// 礼品卡兑换核销
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExchangeGiftCardWriteOff([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // The whole parameter object binds to the input DTO; a body of JSON null yields null
            // and is rejected before the cache flag is touched.
            ExchangeGiftCardWriteOffInputDto reqmodel = JsonConvert.DeserializeObject<ExchangeGiftCardWriteOffInputDto>(Request.Properties["ApiActionParameters"].ToString());
            if (reqmodel == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // The try covers the check-and-set, the service call and the delete, so an exception
            // thrown after the flag is set still reaches the catch, which clears it.
            try
            {

                lock (_giftCardWriteOffLock)
                {
                    // The code counts as busy only when the key exists and holds "1". Example: two
                    // requests for write-off code ID 88 of company C both build key
                    // global:C:giftcard_88; the first sets it to "1", the second finds "1" and
                    // gets code 400003.
                    if (LuckCache.CacheInstance.StringExist($"global:{_WorkContext.CompCode}:giftcard_{reqmodel.GiftCardLogID}") && LuckCache.CacheInstance.StringGet($"global:{_WorkContext.CompCode}:giftcard_{reqmodel.GiftCardLogID}") == "1")
                    {
                        // This return leaves the try normally, so neither the delete after the
                        // service call nor the catch runs, and the other request's flag stays in
                        // place.
                        return new ToResultJson() { status = 0, code = "400003", message = "该核销码正在其他设备核销" };
                    }
                    // The lock is taken before calling the service and expires after five minutes. If
                    // the process dies before the delete below runs, the code stays blocked until that
                    // expiry. The check above and this set run together under a process-wide lock, so
                    // two requests arriving together in this process cannot both pass the check.
                    LuckCache.CacheInstance.StringSet($"global:{_WorkContext.CompCode}:giftcard_{reqmodel.GiftCardLogID}", "1", DateTime.Now.AddMinutes(5));
                }

                // ShopID is always overwritten from the work context, so any shop ID sent in the
                // body is discarded before the service sees it.
                reqmodel.ShopID = _WorkContext.ShopID;
                var result = new MarketingGiftcardService(_WorkContext).ExchangeGiftCardWriteOff(reqmodel);

                // The flag is cleared as soon as the service returns, whatever status it reports,
                // so a failed write-off can be retried at once instead of after the five-minute
                // expiry.
                LuckCache.CacheInstance.StringDelete($"global:{_WorkContext.CompCode}:giftcard_{reqmodel.GiftCardLogID}");

                return result;
            }
            catch (Exception ex)
            {
                // An exception from the service or the cache clears the flag and is returned as a
                // status 0 result carrying the exception's message instead of propagating.
                LuckCache.CacheInstance.StringDelete($"global:{_WorkContext.CompCode}:giftcard_{reqmodel.GiftCardLogID}");
                return new ToResultJson() { status = 0, code = "009902", message = ex.Message };
            }

        }

        /// <summary>
        /// 分页获取礼品卡核销记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGiftCardWriteOffLogPage([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // The same JSON is parsed twice: once into the typed filter and once into a dictionary
            // to read Page and Rows, which use capitalised keys here, unlike the lower-case keys
            // of the mall page endpoints.
            var paramJson = Request.Properties["ApiActionParameters"].ToString();
            GiftCardWriteOffLogFilterDto filterDto = JsonConvert.DeserializeObject<GiftCardWriteOffLogFilterDto>(paramJson);
            if (filterDto == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }
            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(paramJson);

            string page = string.Empty;
            string rows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // A missing or empty Page defaults to 1 and Rows to 20; a present but non-numeric
            // value is rejected rather than defaulted. Example: Page "abc" fails TryParse and
            // returns code 990001, while no Page key at all gives page 1.
            if (!dParams.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!dParams.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }
            if (!int.TryParse(page, out iPage))
            {
                return new ToResultJson() { status = 0, code = "990001" };
            }
            if (!int.TryParse(rows, out iRows))
            {
                return new ToResultJson() { status = 0, code = "990002" };
            }

            try
            {
                int totalSize = 0;
                // The service fills totalSize through the out parameter; it is returned beside the
                // page of records in one anonymous object.
                var result2 = new MarketingGiftcardService(_WorkContext).GetGiftCardWriteOffLogPage(iPage, iRows, filterDto, out totalSize);
                return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = new { TotalSize = totalSize, Data = result2 } };
            }
            catch
            {
                // Any exception from the query becomes a bare status 0 result with no message, so
                // its details are not passed to the caller.
                return new ToResultJson() { status = 0, code = "009901" };
            }
        }

        /// <summary>
        /// 获取礼品卡核销记录详情
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindGiftCardWriteOffDetail([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string WriteOffLogID = string.Empty;
            dParams.TryGetValue("WriteOffLogID", out WriteOffLogID);

            if (string.IsNullOrEmpty(WriteOffLogID))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "礼品卡核销记录ID不能为空" };
            }

            // long.Parse runs outside any try, so a non-numeric WriteOffLogID throws out of the
            // action instead of returning a status 0 result.
            var result = new MarketingGiftcardService(_WorkContext).FindGiftCardWriteOffDetail(long.Parse(WriteOffLogID));
            if (result == null)
            {
                // A null from the service is the only not-found signal; it is turned into code
                // 009905 instead of a success with null data.
                return new ToResultJson() { status = 0, code = "009905", message = "未查询到详情信息" };
            }


            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = result };

        }

        /// <summary>
        /// 导出核销记录数据
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportGiftCardWriteOffLog_Plan([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            try
            {
                // The running-task check happens before parameters are read; when HasTask reports
                // a task for the fixed arguments shown, the request ends with status 0 and no
                // export is planned.
                if (new DoTaskLogService(_WorkContext).HasTask(1, 142))
                {
                    return new ToResultJson() { status = 0, code = "009901", message = "已存在进行中的任务，请等待完成" };
                }

                var paramJson = Request.Properties["ApiActionParameters"].ToString();
                // A body of JSON null gives a null filter, which is rejected before the service is
                // called.
                GiftCardWriteOffLogFilterDto filterDto = JsonConvert.DeserializeObject<GiftCardWriteOffLogFilterDto>(paramJson);
                if (filterDto == null)
                {
                    return new ToResultJson() { status = 0, code = "009901" };
                }

                // searchInfo holds only the export date from the server's local clock, formatted
                // with Chinese year, month and day markers.
                string searchInfo = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");

                return new MarketingGiftcardService(_WorkContext).ExportGiftCardWriteOffLog_Plan(filterDto, searchInfo);
            }
            catch (Exception ex)
            {
                // Every exception in the block, including one from the task check or the service,
                // is rethrown as CustomValidException built from the caught exception's
                // InnerException, not from the caught exception itself.
                throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
            }

        }
        #endregion

        #region 礼品卡-配送方式

        /// <summary>
        /// 获取礼品卡包邮模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindGiftCardFreightTemplateInfo([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // No parameters are read; whatever the service returns is sent as data with status 1,
            // including a null result.
            var result = new MarketingGiftcardSettingService(_WorkContext).FindGiftCardFreightTemplateInfo();

            return new ToResultJson() { status = 1, code = "000000", data = result };

        }

        /// <summary>
        /// 保存礼品卡包邮模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGiftCardFreightTemplate([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // Values are read as dynamic so ServiceArea can be a nested JSON structure; Newtonsoft
            // returns JToken objects for nested values, which SerializeObject below turns back
            // into JSON text.
            Dictionary<string, dynamic> dParams = JsonConvert.DeserializeObject<Dictionary<string, dynamic>>(Request.Properties["ApiActionParameters"].ToString());

            dynamic Id = string.Empty;
            // Id is optional; when absent TryGetValue leaves it null and it is passed on as is.
            dParams.TryGetValue("Id", out Id);

            dynamic TemplateName = string.Empty;
            // Only the key's presence is checked; a TemplateName that is present but null or empty
            // still passes.
            if (!dParams.TryGetValue("TemplateName", out TemplateName))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "模板名称不能为空" };
            }

            dynamic ServiceArea = string.Empty;
            if (!dParams.TryGetValue("ServiceArea", out ServiceArea))
            {
                return new ToResultJson() { status = 0, code = "009904", message = "配送区域不能为空" };
            }

            // Id and TemplateName are converted from dynamic at run time, so a value of the wrong
            // JSON type fails with a runtime binder exception here rather than at compile time;
            // ServiceArea is stored as its serialized JSON text.
            MarketingGiftCardFreightTemplateDto configmodel = new MarketingGiftCardFreightTemplateDto()
            {
                Id = Id,
                TemplateName = TemplateName,
                ServiceArea = JsonConvert.SerializeObject(ServiceArea)
            };

            return new MarketingGiftcardSettingService(_WorkContext).SaveGiftCardFreightTemplate(configmodel);
        }
        #endregion

        #region 商城上门配送 - 营业设置

        /// <summary>
        /// 获取商城上门配送营业设置
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindMPMallBusinessHoursInfo([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            // The service builds the whole ToResultJson, which is returned unchanged.
            return new MpHomeSettingService(_WorkContext).FindMPMallBusinessHoursInfo();

        }

        /// <summary>
        /// 保存商城上门配送营业设置
        /// </summary>
        /// <returns></returns>
        public ToResultJson SaveMPMallBusinessHoursInfo([FromBody] string param_style)
        {
            // This action has no HttpPost attribute; Web API treats an action whose name starts
            // with no HTTP verb as POST by default, so it is reached like the other actions.
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            var paramJson = Request.Properties["ApiActionParameters"].ToString();
            MPMallBusinessHoursDto mpHomeSetting = null;

            // Deserialization is wrapped so malformed JSON returns code 009901 instead of
            // throwing; a JSON null body yields a null model, caught by the check below.
            try
            {
                mpHomeSetting = JsonConvert.DeserializeObject<MPMallBusinessHoursDto>(paramJson);

            }
            catch
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            if (mpHomeSetting == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            return new MpHomeSettingService(_WorkContext).SaveMPMallBusinessHoursInfo(mpHomeSetting);

        }
        #endregion

        #region 商城建站

        #region 上传

        /// <summary>
        /// 商城上传图片
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CustomUpload]
        public ToResultJson MPUploadImg([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }
            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string Type = string.Empty;
            string ImgData = string.Empty;//image的base64字符串
            string FileName = string.Empty;//后缀名
            // Type must be present but may be empty here; the membership test below rejects an
            // empty value.
            if (!dParams.TryGetValue("Type", out Type))
            {
                return new ToResultJson() { status = 0, code = "990017" };
            }

            // Type must exactly equal one of the strings "1" to "5"; " 1" or "01" are rejected,
            // and passing this test is what lets int.Parse below succeed.
            string[] types = { "1", "2", "3", "4", "5" };
            if (!types.Contains(Type))
            {
                return new ToResultJson() { status = 0, code = "009901", message = "上传图片类型无效" };
            }

            if (!dParams.TryGetValue("ImgData", out ImgData) || string.IsNullOrEmpty(ImgData))
            {
                return new ToResultJson() { status = 0, code = "990022" };
            }

            if (!dParams.TryGetValue("FileName", out FileName) || string.IsNullOrEmpty(FileName))
            {
                return new ToResultJson() { status = 0, code = "990023" };
            }

            // GetFolderUrl receives the numeric type, the company ID, the file name and the base64
            // data and returns a path; a null or empty path is reported as an upload failure.
            string rtnpath = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl(int.Parse(Type), _WorkContext.CompID, FileName, ImgData);

            if (!string.IsNullOrEmpty(rtnpath))
            {
                // The returned path and the ImageDomain app setting, empty when not configured,
                // are sent back side by side rather than joined here.
                var data = new
                {
                    ImgPath = rtnpath,
                    ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
                };
                return new ToResultJson() { status = 1, code = "000000", message = "上传成功", data = data };
            }
            else
            {
                return new ToResultJson() { status = 0, code = "999999", message = "上传失败" };
            }
        }

        #endregion

        #region 商品分类

        /// <summary>
        /// 获取商城商品分类列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPGoodsClassList([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string key = string.Empty;
            // A missing key leaves key null, which is passed straight to the service as the search
            // term.
            dParams.TryGetValue("key", out key);//关键字

            var data = new MPDesignService(_WorkContext).GetMPGoodsClassList(key);

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = data };

        }

        /// <summary>
        /// 获取商城商品分页
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPShelfGoodsPage([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }
            int totalSize = 0;

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string key = string.Empty;
            dParams.TryGetValue("key", out key);//关键字
            string page = string.Empty;
            string rows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // The mall page endpoints use lower-case page and rows keys and default rows to 10,
            // whereas the write-off log page uses Page, Rows and 20. Example: no page and rows
            // given means page 1 with 10 rows.
            if (!dParams.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!dParams.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            if (!int.TryParse(page, out iPage))
            {
                return new ToResultJson() { status = 0, code = "990001" };
            }
            if (!int.TryParse(rows, out iRows))
            {
                return new ToResultJson() { status = 0, code = "990002" };
            }

            // The service reports the total match count through totalSize, so it is read only
            // after this call returns.
            var data2 = new MPDesignService(_WorkContext).GetMPShelfGoodsPage(iPage, iRows, out totalSize, key);

            // Rows, total count and the configured image domain are returned together in one
            // anonymous object.
            object data = new
            {
                TotalSize = totalSize,
                Data = data2,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = data };

        }
        #endregion

        #region 优惠券

        /// <summary>
        /// 获取商城优惠券分页
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPCouponPage([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }
            int totalSize = 0;

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string key = string.Empty;
            dParams.TryGetValue("key", out key);//关键字
            string page = string.Empty;
            string rows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // Same rules as the goods page: lower-case keys, page defaults to 1, rows to 10, and
            // non-numeric values return 990001 or 990002.
            if (!dParams.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!dParams.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            if (!int.TryParse(page, out iPage))
            {
                return new ToResultJson() { status = 0, code = "990001" };
            }
            if (!int.TryParse(rows, out iRows))
            {
                return new ToResultJson() { status = 0, code = "990002" };
            }

            // The coupon page is fetched with the parsed page, row count and optional keyword;
            // totalSize comes back through the out parameter.
            var data2 = new MPDesignService(_WorkContext).GetMPCouponPage(iPage, iRows, out totalSize, key);

            object data = new
            {
                TotalSize = totalSize,
                Data = data2,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = data };

        }
        #endregion

        #region 文章公告

        /// <summary>
        /// 获取商城文章分页
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPNoticePage([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }
            int totalSize = 0;

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string key = string.Empty;
            dParams.TryGetValue("key", out key);//关键字
            string page = string.Empty;
            string rows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // Same paging defaults and validation as the other mall page endpoints.
            if (!dParams.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!dParams.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            if (!int.TryParse(page, out iPage))
            {
                return new ToResultJson() { status = 0, code = "990001" };
            }
            if (!int.TryParse(rows, out iRows))
            {
                return new ToResultJson() { status = 0, code = "990002" };
            }

            // The article page is fetched with the same paging and keyword arguments; totalSize is
            // set by the service.
            var data2 = new MPDesignService(_WorkContext).GetMPNoticePage(iPage, iRows, out totalSize, key);

            object data = new
            {
                TotalSize = totalSize,
                Data = data2,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = data };

        }
        #endregion

        #region 拼团

        /// <summary>
        /// 获取商城拼团分页
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMPGroupbuyingPage([FromBody] string param_style)
        {
            _WorkContext = (Luck.Server.Application.ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson() { status = 0, code = "009901" };
            }
            int totalSize = 0;

            Dictionary<string, string> dParams = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string key = string.Empty;
            dParams.TryGetValue("key", out key);//关键字
            string page = string.Empty;
            string rows = string.Empty;
            int iPage = 0;
            int iRows = 0;
            // Same paging defaults and validation as the other mall page endpoints.
            if (!dParams.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!dParams.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "10";
            }
            if (!int.TryParse(page, out iPage))
            {
                return new ToResultJson() { status = 0, code = "990001" };
            }
            if (!int.TryParse(rows, out iRows))
            {
                return new ToResultJson() { status = 0, code = "990002" };
            }

            // The group-buying page is fetched with the same paging and keyword arguments;
            // totalSize is set by the service.
            var data2 = new MPDesignService(_WorkContext).GetMPGroupbuyingPage(iPage, iRows, out totalSize, key);

            // Wrapped in the same TotalSize, Data and ImageDomain shape as the goods, coupon and
            // article pages.
            object data = new
            {
                TotalSize = totalSize,
                Data = data2,
                ImageDomain = Configs.AppSettingsValue("ImageDomain", "")
            };

            return new ToResultJson() { status = 1, code = "000000", message = "操作成功", data = data };

        }
        #endregion


        #endregion
    }
}
