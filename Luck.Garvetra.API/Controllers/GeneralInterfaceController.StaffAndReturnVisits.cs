/*
 * Web API actions for expense categories and expense logs, staff-to-master links, return visits,
 * enterprise WeChat external contacts, a shop lookup and staff profiles. No action reads its
 * param_style body. Each one takes the work context and a JSON parameter string from the request
 * properties, and returns 009901 when the context is missing. It then deserializes the parameters
 * into a dictionary or DTO and hands them to a service built around that context. Several paged
 * searches cap rows at 40 and pin callers outside the main shop to their own shop. Successful
 * results are wrapped in ToResultJson with code 000000.
 */
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using Luck.Common.Extensions;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 删除支出类型-APP
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson DeleteOutLayCate([FromBody] string param_style)
        {
            // The context must already be stored in the request properties before the action runs.
            // It is kept in _WorkContext so the services created below share the caller's shop and
            // user identity.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            // The parameters arrive as a JSON object string, and only its string-valued entries
            // are read here. For example, {"Id":"abc"} gives a dictionary with the single key Id.
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            // The key lookup is case-sensitive, so only "Id" matches and "id" does not. A missing
            // key and an empty value both return 990003 without calling the service.
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            // The service's own ToResultJson is returned unchanged, so success and failure codes
            // for the delete come from OutlayCateService.
            return new OutlayCateService(_WorkContext).Delete(id);
        }

        /// <summary>
        /// 获取支出日志详情
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetOutLayLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            // Starts empty, and TryGetValue overwrites it with the value found or with null.
            string id = string.Empty;
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            // The whole list of outlay logs is loaded and searched in memory by Id. The lookup
            // cost grows with the total number of logs rather than going through a keyed query.
            OutlayLog infos = new OutlayLogService(_WorkContext).GetAllList(false).Find(it => it.Id == id);
            // Starts as an empty DTO, so an unknown Id still returns Success with a blank item
            // rather than a failure code.
            OutlayLogPageItemDto result = new OutlayLogPageItemDto();

            if (infos != null)
            {
                // One category list serves both lookups. The parent category resolves ParentCateId
                // and the child category resolves CateId, so a log whose ids are not found still
                // maps, with null names and icon.
                var category = new OutlayCateService(_WorkContext).GetAllList(true);
                var category1 = category.Find(it => it.Id == infos.ParentCateId);
                var category2 = category.Find(it => it.Id == infos.CateId);
                // The null-conditional reads mean a missing parent leaves ParentCateName null, and
                // a missing child leaves CateName and Icon null. The copied log fields are not
                // affected either way.
                result = new OutlayLogPageItemDto
                {
                    CateId = infos.CateId,
                    CompID = infos.CompID,
                    Date = infos.Date,
                    Id = infos.Id,
                    MasterAccount = infos.MasterAccount,
                    Money = infos.Money,
                    ParentCateId = infos.ParentCateId,
                    Remark = infos.Remark,
                    ShopID = infos.ShopID,
                    CateName = category2?.Name,
                    ParentCateName = category1?.Name,
                    Icon = category2?.Icon
                };
            }

            return new ToResultJson(ResultCode.Success, "000000", "操作成功", result);
        }

        /// <summary>
        /// 支出登记
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson AddOutLaLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // The whole parameter string binds to OutlayLogDto. Newtonsoft returns null only for a
            // JSON null or empty input, which is rejected below with 009901.
            var dict = JsonConvert.DeserializeObject<OutlayLogDto>(Request.Properties["ApiActionParameters"].ToString());

            if (dict == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Validation of the DTO fields is left to OutlayLogService.Add, whose result is
            // returned as is.
            return new OutlayLogService(_WorkContext).Add(dict);
        }

        /// <summary>
        /// 支出修改
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson UpdateOutLayLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Same binding as the add action. The record to change is identified by whatever the
            // DTO carries, not by a separate Id key.
            var dict = JsonConvert.DeserializeObject<OutlayLogDto>(Request.Properties["ApiActionParameters"].ToString());

            if (dict == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            return new OutlayLogService(_WorkContext).Update(dict);
        }

        /// <summary>
        /// 支出删除
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson DeleteOutLayLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            // Follows the same Id-key contract as the other delete actions in this controller.
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            return new OutlayLogService(_WorkContext).Delete(id);
        }

        /// <summary>
        /// 店员列表
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetStaffMasterList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Any exception from binding or paging is caught below and rethrown as a validation
            // error.
            try
            {
                //获取参数
                var dict = JsonConvert.DeserializeObject<SearchStaffInfoDto>(Request.Properties["ApiActionParameters"].ToString());
                // Page size is clamped from above only, so a request for 100 rows gets 40, while
                // 20 stays 20. Zero or negative values pass through unchanged to the service.
                dict.rows = dict.rows > 40 ? 40 : dict.rows;

                // If the caller's shop differs from the main shop, the search is always
                // limited to the caller's own shop. A caller at the main shop who sends
                // no shopId is left unscoped.
                if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    dict.shopId = _WorkContext.ShopID;
                }

                int count = 0;
                // The total match count comes back through the out parameter and is returned next
                // to the page so the client can page.
                var result = new StaffInfoService(_WorkContext).PageLists(dict, out count);

                return new ToResultJson(ResultCode.Success, "000000", "操作成功", new { count, result });
            }
            catch (Exception e)
            {
                // The caught exception's InnerException, not the exception itself, is attached. A
                // direct failure with no inner exception therefore carries a null cause under code
                // 009901.
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 未关联的店员列表
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetMasterNoUseList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            // Bound to OptionUserMasterDto because both ShopID and MasterId are read from it
            // below.
            var param = Request.Properties["ApiActionParameters"].ToString();
            var inputDto = JsonConvert.DeserializeObject<OptionUserMasterDto>(param);
            // The initial empty list is replaced on every branch that follows.
            List<MasterBaseDto> infos = new List<MasterBaseDto>();
            // Shop scope for the candidate masters: a branch caller always gets its own shop. A
            // main-shop caller gets the ShopID it sends, or the empty string when none is sent.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                infos = new MasterService(_WorkContext).BaseList(_WorkContext.ShopID);
            }
            else if (!string.IsNullOrEmpty(inputDto.ShopID))
            {
                infos = new MasterService(_WorkContext).BaseList(inputDto.ShopID);
            }
            else
            {
                infos = new MasterService(_WorkContext).BaseList("");
            }


            // Every existing staff-to-master link is loaded to find the masters that are already
            // taken.
            var list = new StaffMasterService(_WorkContext).GetAllList(false);
            if (list != null && list.Any())
            {
                // Masters linked to some staff are excluded, except inputDto.MasterId, so the
                // master being edited stays selectable. Example: links to A and B with MasterId B
                // leave A excluded and B listed.
                var infosId = list.Where(it => it.MasterId != inputDto.MasterId).Select(it => it.MasterId);
                // infosId is a deferred query, so it is re-evaluated for each candidate; the cost
                // grows with candidates times links.
                infos = infos.Where(it => !infosId.Contains(it.Id)).ToList();
            }

            return new ToResultJson(ResultCode.Success, "000000", "操作成功", infos);
        }

        /// <summary>
        /// 关联对象的店员
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson AddStaffMaster([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Link creation takes the whole OptionUserMasterDto. Its fields are checked inside
            // StaffMasterService.Add.
            var dict = JsonConvert.DeserializeObject<OptionUserMasterDto>(Request.Properties["ApiActionParameters"].ToString());

            if (dict == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            return new StaffMasterService(_WorkContext).Add(dict);
        }

        /// <summary>
        /// 编辑关联对象的店员
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson UpdateStaffMaster([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Update uses the same DTO shape as add, and StaffMasterService.Update decides which
            // link is changed.
            var dict = JsonConvert.DeserializeObject<OptionUserMasterDto>(Request.Properties["ApiActionParameters"].ToString());

            if (dict == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            return new StaffMasterService(_WorkContext).Update(dict);
        }

        /// <summary>
        /// 获取单个店员关联信息
        /// </summary>
        /// <param name="param_style">用户ID</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetStaffMaster([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");


            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            // The Id passed in is a master id, because it goes to GetByMaster.
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            // The lookup result is returned as Success even when it is null, so the client must
            // handle an empty payload.
            var result = new StaffMasterService(_WorkContext).GetByMaster(id);

            return new ToResultJson(ResultCode.Success, "000000", "操作成功", result);
        }

        /// <summary>
        /// 回访列表
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetReturnVisitList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            try
            {
                //获取参数
                var dict = JsonConvert.DeserializeObject<SearchReturnVisitDto>(Request.Properties["ApiActionParameters"].ToString());
                // Uses the same 40-row ceiling as the staff list.
                dict.rows = dict.rows > 40 ? 40 : dict.rows;

                // Same shop pinning as the staff list: a branch caller cannot read another shop's
                // return visits by sending a different shopId.
                if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    dict.shopId = _WorkContext.ShopID;
                }

                int count = 0;
                // The service fills count with the total number of matches and returns only the
                // current page.
                var result = new ReturnVisitService(_WorkContext).GetReturnVisitList(dict, out count);

                return new ToResultJson(ResultCode.Success, "000000", "操作成功", new { count, result });
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 新增回访
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson AddReturnVisit([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Both the add action and the append action bind the same ReturnVisitDto and apply the
            // same date rules before calling the service.
            var dict = JsonConvert.DeserializeObject<ReturnVisitDto>(Request.Properties["ApiActionParameters"].ToString());

            if (dict == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // The date is compared with today's midnight, built by formatting now as a date and
            // parsing it back. At 15:30 today, a visit at 09:00 today passes, while one at 23:00
            // yesterday returns 990120.
            if (dict.TimeDate < DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")))
                return new ToResultJson(ResultCode.Fail, "990120");

            // The next visit must be strictly later, so equal times are rejected with 990121.
            if (dict.NextTimeDate <= dict.TimeDate)
                return new ToResultJson(ResultCode.Fail, "990121");


            // The long fields are derived from the DateTime fields here, after validation. Any
            // Time or NextTime values sent by the client are overwritten.
            dict.Time = dict.TimeDate.ToLongValue();
            dict.NextTime = dict.NextTimeDate.ToLongValue();

            return new ReturnVisitService(_WorkContext).Add(dict);
        }

        /// <summary>
        /// 补充图文
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson AppendInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            var dict = JsonConvert.DeserializeObject<ReturnVisitDto>(Request.Properties["ApiActionParameters"].ToString());

            if (dict == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // Appending applies the add rules again, so a visit dated before today cannot be
            // appended to and returns 990120.
            if (dict.TimeDate < DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")))
                return new ToResultJson(ResultCode.Fail, "990120");

            if (dict.NextTimeDate <= dict.TimeDate)
                return new ToResultJson(ResultCode.Fail, "990121");


            // As in the add action, the long values are rebuilt from the validated DateTime fields
            // before the service is called.
            dict.Time = dict.TimeDate.ToLongValue();
            dict.NextTime = dict.NextTimeDate.ToLongValue();

            return new ReturnVisitService(_WorkContext).AppendInfo(dict);
        }

        /// <summary>
        /// 删除回访-APP
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson DeleteReturnVisit([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            // The service's result for the delete is passed straight back to the client.
            return new ReturnVisitService(_WorkContext).Delete(id);
        }

        /// <summary>
        /// 获取单个回访详情
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetReturnVisit([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            // Unlike the staff link lookup, this returns the service's own ToResultJson rather
            // than wrapping it.
            return new ReturnVisitService(_WorkContext).GetReturnVisit(id);
        }

        /// <summary>
        /// 按ID获取记录列表
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetReturnVisitListById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            try
            {
                //获取参数
                var dict = JsonConvert.DeserializeObject<SearchReturnVisitDetailDto>(Request.Properties["ApiActionParameters"].ToString());
                // The rows cap applies here, but shop scope is not overridden, so filtering
                // depends only on the DTO and the service.
                dict.rows = dict.rows > 40 ? 40 : dict.rows;

                int count = 0;
                var result = new ReturnVisitService(_WorkContext).GetReturnVisitListById(dict, out count);

                return new ToResultJson(ResultCode.Success, "000000", "操作成功", new { count, result });
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 企业微信 外部联系人列表
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetEnterpriseExternalList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            try
            {
                //获取参数
                var dict = JsonConvert.DeserializeObject<EnterpriseExternalSearchDto>(Request.Properties["ApiActionParameters"].ToString());
                // This DTO names its shop filter shopid in lower case, unlike shopId on the other
                // search DTOs.
                dict.rows = dict.rows > 40 ? 40 : dict.rows;

                if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    // Branch callers are pinned to their own shop, in the same way as the staff
                    // and return visit lists.
                    dict.shopid = _WorkContext.ShopID;
                }

                int count = 0;
                var result = new EnterpriseExternalService(_WorkContext).GetEnterpriseExternalList(dict, out count);

                return new ToResultJson(ResultCode.Success, "000000", "操作成功", new { count, result });
            }
            catch (Exception e)
            {
                throw new CustomValidException("提交的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 按微信ID获取会员基础信息
        /// </summary>
        /// <param name="param_style">加密参数{Id:''}</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetMemModelAllById([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // The Id here is documented as a WeChat id and is passed to the member card lookup.
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string id = string.Empty;
            if (!dict.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            // A null result means no member card information was found for this id.
            var result = new MemCardService(_WorkContext).FindMemCardInfo(id);

            if (result != null)
            {
                return new ToResultJson(ResultCode.Success, "000000", "操作成功", result);
            }

            // A missing member returns Fail, still carrying code 000000.
            return new ToResultJson(ResultCode.Fail, "000000");
        }

        /// <summary>
        /// 自动获取店员的客户列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public async Task<ToResultJson> GetExternalContact([FromBody] string param_style)
        {
            // The synchronous work runs on a thread-pool thread, and the request properties are
            // read from inside that delegate.
            return await Task.Run(() =>
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                    return new ToResultJson(ResultCode.Fail, "009901");

                // Every staff-to-master link is scanned, with no filter by the caller's shop.
                var result = new StaffMasterService(_WorkContext).GetAllList(false);

                if (result != null && result.Any())
                {
                    var enterpriseExternalService = new EnterpriseExternalService(_WorkContext);

                    foreach (var h in result)
                    {
                        // Only links that carry an enterprise WeChat user id can be queried. Links
                        // with a blank or whitespace id are skipped.
                        if (!string.IsNullOrWhiteSpace(h.qy_userid))
                        {
                            // The shared QyApiService instance fetches the user's external
                            // contacts using the link's corp id and user id. A null or empty
                            // result adds nothing for that user.
                            var externalContact = QyApiService.Instance().GetExternalContact(h.qy_corpid, h.qy_userid);

                            if (externalContact != null && externalContact.Any())
                            {
                                foreach (var d in externalContact)
                                {
                                    // One EnterpriseExternal row is added per contact, tagged with
                                    // the staff's user id and master id. Whether repeated runs
                                    // create duplicates depends on EnterpriseExternalService.Add.
                                    enterpriseExternalService.Add(
                                     new EnterpriseExternal()
                                     {
                                         qy_userid = h.qy_userid,
                                         MasterId = h.MasterId,
                                         external_userid = d.external_contact.external_userid,
                                         type = d.external_contact.type,
                                         name = d.external_contact.name,
                                         gender = d.external_contact.gender,
                                         unionid = d.external_contact.unionid,
                                         avatar = d.external_contact.avatar
                                     }
                                   );
                                }
                            }
                        }
                    }
                }

                // Success is returned whatever the individual Add calls returned and whether or
                // not any contacts were found.
                return new ToResultJson(ResultCode.Success, "000000", "操作成功");
            });
        }

        /// <summary>
        /// 根据店铺名称返回店铺信息
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson ShopListForQy([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");
            // The search DTO goes to ShopListForQy without a null check.
            var dict = JsonConvert.DeserializeObject<QyWechatSearchDto>(Request.Properties["ApiActionParameters"].ToString());

            var result = new ShopInfoService(_WorkContext).ShopListForQy(dict);

            return new ToResultJson(ResultCode.Success, "000000", "操作成功", result);
        }

        /// <summary>
        /// 获取员工资料列表
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetQyStaffInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            string id = string.Empty;
            var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // This action needs the key "ShopId" rather than "Id", and it returns 990003 when that
            // key is missing or empty.
            if (!dict.TryGetValue("ShopId", out id) || string.IsNullOrEmpty(id))
                return new ToResultJson(ResultCode.Fail, "990003");

            int count = 0;
            // The count is filled by the service through out and returned next to the rows.
            var result = new StaffInfoService(_WorkContext).PageList(id, out count);

            return new ToResultJson(ResultCode.Success, "000000", "操作成功", new { result, count });
        }

        /// <summary>
        /// 获取员工信息资料
        /// </summary>
        /// <param name="param_style">加密参数</param>
        /// <returns>0-成功，1-失败</returns>
        [HttpPost]
        public ToResultJson GetQyStaffInfoDetail([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(ResultCode.Fail, "009901");

            // The caller's own UID is treated as a master id, so no request parameters are read at
            // all.
            var master = new StaffMasterService(_WorkContext).GetByMaster(_WorkContext.UID);
            if (master != null)
            {
                // The link supplies StaffId, which is then used to load the staff profile.
                var result = new StaffInfoService(_WorkContext).GetByID(master.StaffId);

                return new ToResultJson(ResultCode.Success, "000000", "操作成功", result);
            }

            // A caller with no staff link gets 009901, the same code used for a missing context.
            return new ToResultJson(ResultCode.Fail, "009901");
        }
    }
}
