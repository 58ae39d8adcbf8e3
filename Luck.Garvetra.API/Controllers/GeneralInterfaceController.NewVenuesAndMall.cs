/*
 * Exposes actions, mostly marked HttpPost, for venue consumption, opening, union bills, table
 * goods, coupon calculation and venue queries, plus mall adverts, goods shelving and freight
 * templates. Every action first casts the ApiWorkContext request property into the _WorkContext
 * field and returns status 0 with code 009901 when it is null, before any service is built from
 * that context. Input is not taken from the bound body: each action deserializes the ToString()
 * text of the ApiActionParameters property with Json.NET into a DTO or a string dictionary, checks
 * it, and hands it to one application service. That service's ToResultJson is either returned
 * directly or wrapped with status 1. The five actions that post venue orders also stop early while
 * DoTaskLogService reports an unfinished task.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using Luck.Garvetra.DTO.Venue;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;


namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        #region  GeneralInterfaceController
        #region   场地--重构优化版本

        /// <summary>
        /// 场地消费--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [OrderCheck]
        public ToResultJson NewVenueConsume([FromBody] string param_style)
        {
            // The context comes from the request property bag. The dictionary indexer throws when
            // the key is absent, so the null check below covers only a stored null value.
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Any exception in this block, including a null dto or a null dto.Order, is rethrown
            // as CustomValidException with code 009901. Only the caught exception's InnerException
            // is carried, and it may be null.
            try
            {
                //检查是否有会员-赠送任务并且没有处理完
                var doTaskService = new DoTaskLogService(_WorkContext);
                // This gate runs before the payload is parsed, so an unfinished task blocks the
                // request whatever its content.
                if (doTaskService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                // A JSON literal null yields a null dto; the MainID read below then throws and
                // lands in the catch.
                var dto = JsonConvert.DeserializeObject<VenueConsumeBillDto>(Request.Properties["ApiActionParameters"].ToString());
                // A null or empty MainID is rejected with 300408 before any member lookup is made.
                if (string.IsNullOrEmpty(dto.MainID))
                {
                    return new ToResultJson(0, "300408");
                }

                //校验会员卡是否已激活
                if (!string.IsNullOrWhiteSpace(dto.Order.MemID))
                {
                    //检验会员卡
                    var memCardService = new MemCardService(_WorkContext);
                    // GetByID may return null. An unknown card passes through, and only a found
                    // card whose State is 9 is stopped with the not-activated message.
                    var memCardInfo = memCardService.GetByID(dto.Order.MemID);
                    if (memCardInfo != null && memCardInfo.State == 9)
                    {
                        return new ToResultJson(0, "009001", "会员未激活");
                    }
                }

                //检查充值金额是否可以消费(是否注销)
                var service = new MemberConsumeLimitService(_WorkContext);
                // The limit service receives the member ID from dto.Order, the whole dto and the
                // operation name NewVenueConsume. Its data field carries the ToResultJson that is
                // both handed to RefundOrder and returned.
                var checkRet = service.MemberConsumeLimit(dto.Order.MemID, dto, "NewVenueConsume");

                // RefundOrder runs after every outcome of the limit check, success or failure, and
                // before the result is returned. If data is not a ToResultJson, the cast throws
                // into the catch.
                new BusinessService(_WorkContext)
                    .RefundOrder((ToResultJson)checkRet.data, dto.Payments);

                return (ToResultJson) checkRet.data;
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region   场地--开台重构优化版本

        /// <summary>
        /// 场地开台--重构优化版本
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewOpenVenue([FromBody] string param_style)
        {
            // This action follows the same context and pending-task gates as NewVenueConsume. It
            // has no MainID, member-card or consume-limit check here; OpenVenue produces the whole
            // response.
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //检查是否有会员-赠送任务并且没有处理完
                var doTaskService = new DoTaskLogService(_WorkContext);
                if (doTaskService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                var dto = JsonConvert.DeserializeObject<VenueOpenDto>(Request.Properties["ApiActionParameters"].ToString());

                return new OrderLogService(_WorkContext).OpenVenue(dto);
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region   场地-查询场地时间

        /// <summary>
        /// 场地-查询场地时间
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson VenueTimeLog([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // Keys are matched case-sensitively by the default dictionary, so only "id" is
                // found. When it is missing, TryGetValue leaves ID null and GetAllByID is called
                // with null. This read-only query has no pending-task gate.
                var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                var ID = string.Empty;
                dic.TryGetValue("id", out ID);

                return new OrderVenueTimeService(_WorkContext).GetAllByID(ID);
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
        #endregion

        #region   场地开台逆向订单--开台重构优化版本

        /// <summary>
        /// 场地开台逆向订单--开台重构优化版本
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson OpenInverseVenueConsumeOrder([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //检查是否有会员-赠送任务并且没有处理完
                var doTaskService = new DoTaskLogService(_WorkContext);
                if (doTaskService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                var dto = JsonConvert.DeserializeObject<InverseVenueConsumeDto>(Request.Properties["ApiActionParameters"].ToString());

                var service = new MemberConsumeLimitService(_WorkContext);
                // MemID is read from the top level of InverseVenueConsumeDto, not from an Order
                // object, and OpenInverseVenueConsume is passed as the operation name. Unlike
                // NewVenueConsume, no RefundOrder call follows, and the data field is cast and
                // returned as is.
                var checkRet = service.MemberConsumeLimit(dto.MemID, dto, "OpenInverseVenueConsume");
                return (ToResultJson) checkRet.data;
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region   场地--联台重构优化版本

        /// <summary>
        /// 场地联台--重构优化版本
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewVenueUnionBill([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //检查是否有会员-赠送任务并且没有处理完
                var doTaskService = new DoTaskLogService(_WorkContext);
                if (doTaskService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                var dto = JsonConvert.DeserializeObject<VenueUnionBillDto>(Request.Properties["ApiActionParameters"].ToString());

                // This action only gates on the pending task and parses the dto. VenueUnionBill
                // builds the returned ToResultJson itself.
                return new OrderLogService(_WorkContext).VenueUnionBill(dto);
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion
        #region   场地--餐台商品消费重构优化版本

        /// <summary>
        /// 场地餐台商品消费--重构优化版本
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewSaveVenueRestingGoods([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //检查是否有会员-赠送任务并且没有处理完
                var doTaskService = new DoTaskLogService(_WorkContext);
                if (doTaskService.HasTask())
                {
                    return new ToResultJson(0, "009901", "正在进行数据处理，暂停消费");
                }

                var dto = JsonConvert.DeserializeObject<VenueRestingGoodsDto>(Request.Properties["ApiActionParameters"].ToString());

                // Table goods are posted with the same pending-task gate. The dto reaches
                // SaveVenueRestingGoods without a null check, so any null handling happens inside
                // that call.
                return new OrderLogService(_WorkContext).SaveVenueRestingGoods(dto);
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion

        #region   计算場地优惠券折扣金额--重构优化版本

        /// <summary>
        /// 计算場地优惠券折扣金额--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewCalculateVenueConponAmount([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                //计算消费金额
                var dto = JsonConvert.DeserializeObject<CalculateConsumeBillDto>(Request.Properties["ApiActionParameters"].ToString());

                // Unlike the posting actions above, there is no pending-task gate, so the coupon
                // discount calculation runs even while a task is unfinished.
                return new OrderLogService(_WorkContext).CalculateConponAmountV2(dto);
            }
            catch (System.Exception ex)
            {
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }

        #endregion


        #region   获取场地区域列表--重构优化版本

        /// <summary>
        /// 获取场地区域列表--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewGetVenueRegionList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // There is no try block, so an exception from the service escapes unwrapped. On
            // success the list is returned in data with status 1 and code 000000.
            var retObj = new VenueRegionService(_WorkContext)
                .GetVenueRegionList();

            return new ToResultJson(1, "000000", "操作成功", retObj);
        }

        #endregion

        #region   分页获取场地列表--重构优化版本

        /// <summary>
        /// 分页获取场地列表--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewGetVenueInfoPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // This call sits outside any try, so malformed JSON or a missing ApiActionParameters
            // throws straight out of the action.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var regionID = string.Empty;
            // A missing RegionID leaves the filter's RegionID null, and the query then runs with
            // that null filter value.
            dic.TryGetValue("RegionID", out regionID);

            var filter = new VenueInfoFilterDto
                {
                    RegionID = regionID
                };

            var pageStr = string.Empty;
            var rowsStr = string.Empty;
            int page = 0;
            int rows = 0;
            // A missing or empty Page defaults to 1 and Rows to 20. For example, {"Rows":"50"}
            // gives page 1 and rows 50. Values are only parsed, so 0 or negative numbers reach the
            // service unchanged.
            if (!dic.TryGetValue("Page", out pageStr) || string.IsNullOrEmpty(pageStr))
            {

                pageStr = "1";
            }

            if (!dic.TryGetValue("Rows", out rowsStr) || string.IsNullOrEmpty(rowsStr))
            {
                rowsStr = "20";
            }

            // Page is checked before Rows. When both are non-numeric, only 990001 is reported; a
            // bad Rows alone gives 990002.
            if (!int.TryParse(pageStr, out page))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(rowsStr, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            int totalCount = 0;

            // totalCount is filled through the out parameter. It is returned next to the page of
            // venues and the single entity from VenueSettingService.GetOne.
            var retObj = new VenueInfoService(_WorkContext)
                .POSGetVenueInfoList(page, rows, filter, out totalCount);

            var venueSettingEnt = new VenueSettingService(_WorkContext).GetOne();

            return new ToResultJson(1, "000000", "操作成功",
            new
            {
                totalCount = totalCount,
                venueInfo = retObj,
                venueSetting = venueSettingEnt
            });
        }

        #endregion

        #region   修改场地状态--重构优化版本

        /// <summary>
        /// 修改场地状态--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewModifyVenueState([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Unlike the other venue actions, this catch turns every exception into a plain 009901
            // result, including ones raised inside ModifyVenueState, rather than throwing
            // CustomValidException.
            try
            {
                var dto = JsonConvert.DeserializeObject<ModifyVenueStateDto>(Request.Properties["ApiActionParameters"].ToString());

                // A JSON null payload deserializes to null and is rejected before the service is
                // called.
                if (dto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                return new VenueInfoService(_WorkContext)
                    .ModifyVenueState(dto);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region   场景--筛选场地--重构优化版本

        /// <summary>
        /// 场景--筛选场地--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewGetVenueInfoSelList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {

                var dto = JsonConvert.DeserializeObject<VenueInfoSelFilterDto>(Request.Properties["ApiActionParameters"].ToString());
                // The same null rejection and catch-all 009901 handling as NewModifyVenueState
                // apply here. The selected items are wrapped with status 1 and code 000000.
                if (dto == null)
                {
                    return new ToResultJson(0, "009901");
                }

                var items = new VenueInfoService(_WorkContext)
                                .GetVenueInfoSelList(dto);

                return new ToResultJson(1, "000000", "操作成功", items);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        #region 获取场地会员及商品信息--重构优化版本
        /// <summary>
        /// 获取场地会员及商品信息--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewGetVenueMemberAndGoodsInfoByVenueID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // There is no try block, so bad JSON throws out of the action. A missing, empty or
            // whitespace VenueID returns 009901 without calling the service.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var venueID = string.Empty;
            dic.TryGetValue("VenueID", out venueID);

            if (string.IsNullOrWhiteSpace(venueID))
            {
                return new ToResultJson(0, "009901");
            }

            // OrderVenueDetailService builds the whole ToResultJson, and it is returned as is.
            return new OrderVenueDetailService(_WorkContext)
                         .GetVenueMemberAndGoodsInfo(venueID);
        }
        #endregion

        #region 根据会员卡号-获取场地会员及商品信息--重构优化版本
        /// <summary>
        /// 根据会员卡号-获取场地会员及商品信息--重构优化版本
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson NewGetVenueMemberAndGoodsInfoByMemID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var memID = string.Empty;
            // This is the member-keyed counterpart of the VenueID lookup above. A blank MemID is
            // rejected the same way, and the lookup goes through OrderLogService instead of
            // OrderVenueDetailService.
            dic.TryGetValue("MemID", out memID);

            if (string.IsNullOrWhiteSpace(memID))
            {
                return new ToResultJson(0, "009901");
            }

            return new OrderLogService(_WorkContext)
                         .GetVenueMemberAndGoodsInfoByMemID(memID);
        }
        #endregion
        #region 新的小票打印排台
        [HttpPost]
        public ToResultJson NewGetVenueCreateTicketMsg([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // There is no try block, so deserialization errors propagate. An EndTime of 0 is
            // rejected with a message asking the user to select the venue again before printing.
            var TicketVenue = JsonConvert.DeserializeObject<TicketVenueDto>(Request.Properties["ApiActionParameters"].ToString());

            if (TicketVenue.EndTime == 0)
            {
                return new ToResultJson(0, "009901", "请重新点击场地再打印清单");
            }
            var BillID = new OrderLogService(_WorkContext).NewGetVenueCreateTicketMsg(TicketVenue);

            // Only status and data are set, and the code and message fields keep their defaults.
            // data holds whatever NewGetVenueCreateTicketMsg returned.
            return new ToResultJson() { status = 1, data = BillID };
        }
        #endregion
        #region 获取场地的规则选项

        /// <summary>
        /// This action requires a non-blank VenueID, rejecting it otherwise with 009901. It returns
        /// the value of VenueInfoService.GetRuleAndComboByVenueID as data with status 1.
        /// </summary>
        [HttpPost]
        public ToResultJson GetRuleAndComboByVenueID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var venueID = string.Empty;
            dic.TryGetValue("VenueID", out venueID);

            if (string.IsNullOrWhiteSpace(venueID))
            {
                return new ToResultJson(0, "009901");
            }

            return new ToResultJson() { status = 1, data = new VenueInfoService(_WorkContext).GetRuleAndComboByVenueID(venueID) };
        }
        #endregion

        #region 收银-打小票桌台任务
        /// <summary>
        /// 收银-打小票桌台任务
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson VenueVoice([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext) Request.Properties["ApiWorkContext"];

            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Access needs the exact string h5.cashier.venueconsume in RolePermissions. Without
            // it, the action returns status 0 with 009901 and the no-permission message, before
            // any task list is read.
            if (!_WorkContext.RolePermissions.Contains("h5.cashier.venueconsume"))
            {
                return new ToResultJson(0, "009901", "暂无权限");
            }
            // The GetVenueTaskList result is wrapped with status 1 only; no code or message is
            // set.
            return new ToResultJson() { status = 1, data = new DoTaskLogService(_WorkContext).GetVenueTaskList() };
        }
        #endregion

        #region 获取商城广告列表
        /// <summary>
        /// 获取商城广告列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetWxMallAdvertPage()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Paging follows the venue list: Page and Rows default to 1 and 20 when missing or
            // empty, and a non-numeric value returns 990001 or 990002.
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            var pageStr = string.Empty;
            var rowsStr = string.Empty;
            int page = 0;
            int rows = 0;
            if (!dic.TryGetValue("Page", out pageStr) || string.IsNullOrEmpty(pageStr))
            {

                pageStr = "1";
            }

            if (!dic.TryGetValue("Rows", out rowsStr) || string.IsNullOrEmpty(rowsStr))
            {
                rowsStr = "20";
            }

            if (!int.TryParse(pageStr, out page))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(rowsStr, out rows))
            {
                return new ToResultJson(0, "990002");
            }

            int totalCount = 0;

            // totalCount comes back through the out parameter and is returned beside the list
            // under retList.
            var resultIOutputDto = new WxMallAdvertService(_WorkContext).GetWxMallAdvertPage(page, rows,out totalCount);
            return new ToResultJson(1, "000000", "操作成功",
            new
            {
                totalCount = totalCount,
                retList = resultIOutputDto
            });
        }
        #endregion

        #region 删除商家广告
        /// <summary>
        /// 删除商家广告
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelWxMallAdvertInfo()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var Id = string.Empty;
            // A missing or empty Id returns 990003, and no delete is attempted.
            if (!dic.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            } 

            return new WxMallAdvertService(_WorkContext).DelWxMallAdvertInfo(Id);
        }
        #endregion

        #region 保存商城广告
        /// <summary>
        /// 保存商城广告
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveWxMallAdvertInfo()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // There is no null check or try block here. A JSON null dto is passed on to
            // SaveWxMallAdvertInfo, and parse errors throw out of the action.
            var dto = JsonConvert.DeserializeObject<WxMallAdvertDto>(Request.Properties["ApiActionParameters"].ToString());
             
            return new WxMallAdvertService(_WorkContext).SaveWxMallAdvertInfo(dto);
        }
        #endregion

        #region 获取商品列表
        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetMallGoodList()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            var pageStr = string.Empty;
            var rowsStr = string.Empty;
            int page = 0;
            int rows = 0;
            // This action reads lowercase page and rows. Because keys are compared
            // case-sensitively, a request sending Page or Rows silently gets the defaults 1 and
            // 20.
            if (!dic.TryGetValue("page", out pageStr) || string.IsNullOrEmpty(pageStr))
            {

                pageStr = "1";
            }

            if (!dic.TryGetValue("rows", out rowsStr) || string.IsNullOrEmpty(rowsStr))
            {
                rowsStr = "20";
            }

            if (!int.TryParse(pageStr, out page))
            {
                return new ToResultJson(0, "990001");
            }

            if (!int.TryParse(rowsStr, out rows))
            {
                return new ToResultJson(0, "990002");
            }
            var GoodsName = string.Empty;
            // A missing GoodsName stays null in the filter. The final argument of
            // GetMallGoodsByPage is passed as null.
            dic.TryGetValue("GoodsName", out GoodsName);
            int totalCount = 0;

            var filter = new WxMallShelvesGoodsFilterDto();
            filter.GoodsName = GoodsName;
            var goodList = new WxMallShelvesGoodsService(_WorkContext).GetMallGoodsByPage(page, rows, out totalCount, filter, null);

            return new ToResultJson() { status = 1, data = new { totalCount, retList = goodList } };
        }
        #endregion

        #region 商城商品上下架
        /// <summary>
        /// 商城商品上下架
        /// </summary>
        /// <returns></returns>
        public ToResultJson MallGoodShelf()
        {
            // This action carries no HTTP attribute. Under Web API's naming convention, an action
            // name without a verb prefix accepts POST.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var ids = string.Empty;
            // ids, type and an integer-parseable type are all required. Each failure returns
            // 990003 before any service call.
            if (!dic.TryGetValue("ids", out ids) || string.IsNullOrEmpty(ids))
            {
                return new ToResultJson(0, "990003");
            }
            var type = string.Empty;
            if (!dic.TryGetValue("type", out type) || string.IsNullOrEmpty(type))
            {
                return new ToResultJson(0, "990003");
            }
            int typeInt = 0;
            if (!int.TryParse(type, out typeInt))
            {
                return new ToResultJson(0, "990003");
            }
            var SettingMallInputDto = new WxMallShelvesGoodsInputDto();
            // Split keeps empty segments and Distinct drops repeats. For example, "a,b,a," becomes
            // a, b and one empty id.
            SettingMallInputDto.GoodsIDs = ids.Split(',').Distinct().ToList();
            SettingMallInputDto.ShopID = _WorkContext.ShopID;
            // The parsed type is stored as ShelvesStatus without a range check. ShopID comes from
            // the work context, not the request.
            SettingMallInputDto.ShelvesStatus = typeInt;
            return new WxMallShelvesGoodsService(_WorkContext).SaveWxMallShelvesGoods(SettingMallInputDto);
        
        }
        #endregion

        #region 批量设置商品运费模板
        /// <summary>
        /// 批量设置商品运费模板
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGoodsFreightTemp()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            var goodIds = string.Empty;
            // goodIds and a parseable price are required, and every failure here returns 009901.
            // tempId is optional and stays null when absent.
            if (!dic.TryGetValue("goodIds", out goodIds) || string.IsNullOrEmpty(goodIds))
            {
                return new ToResultJson(0, "009901");
            }
            var goodsPrice = string.Empty;
            if (!dic.TryGetValue("price", out goodsPrice) || string.IsNullOrEmpty(goodsPrice))
            {
                return new ToResultJson(0, "009901");
            }
            decimal price = 0;
            // decimal.TryParse uses the current culture. For example, "12.5" parses as 12.5 only
            // where the period is the decimal separator.
            if (!decimal.TryParse(goodsPrice, out price))
            {
                return new ToResultJson(0, "009901");
            }
            var tempId = string.Empty;
            dic.TryGetValue("tempId", out tempId);
            var input = new WxMallShelvesGoodsFreightTemplateDto();
            // Ids are split and de-duplicated as in MallGoodShelf. One FreightTemplateID and one
            // Price are applied to all of them, under the context's ShopID.
            input.GoodsIDs = goodIds.Split(',').Distinct().ToList();
            input.FreightTemplateID = tempId;
            input.Price = price;
            input.ShopID = _WorkContext.ShopID;
            return new WxMallShelvesGoodsService(_WorkContext).SettingFreightTemplate(input);
        }
        #endregion


        #endregion     GeneralInterfaceController
    }
}
