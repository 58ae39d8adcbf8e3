/*
 * Serves HTTP POST actions for reservation items, reservation settings, bookable technician and
 * time-slot data, and reservation orders. Each action reads a ChainWorkContext from the
 * ApiWorkContext request property and stores it in the shared _WorkContext field. It returns
 * 009901 when that context is null, and only then builds ReservationItemService,
 * ReservationSettingsService, ReservationOrderService or MemCardService from it. Input is parsed
 * from the JSON string in the ApiActionParameters request property, then checked or given defaults
 * before the service call; the outcome is wrapped in a ToResultJson status and code. The item and
 * settings actions turn any exception into a 009901 result, while the order actions rethrow it as
 * CustomValidException.
 */
using System.Web.Http;
using System.Linq;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using Luck.Server.Application;
using System.Web;
using Newtonsoft.Json;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using System.Drawing.Imaging;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO.Reservation;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 设置预约项目

        /// <summary>
        /// 1.	保存预约项目
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ReservationItemSave([FromBody]string param_style)
        {
            // Every step sits inside this try, so any exception ends in the catch and becomes a
            // plain 009901 result instead of propagating. That includes a missing request property
            // key, a cast to the wrong context type, malformed JSON or a service failure.
            try
            {
                // The context comes from the request's property bag and is kept in the class field
                // the service below is built from; a null property value passes the cast and is
                // caught by the null check that follows.
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // The item fields are parsed from the JSON string stored in ApiActionParameters;
                // JSON text of null yields a null DTO, which the next check answers with 009901
                // and a translated message.
                ReservationItemDto dtoInput = JsonConvert.DeserializeObject<ReservationItemDto>(Request.Properties["ApiActionParameters"].ToString());
               
                if (dtoInput == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                // 受理门店
                dtoInput.UsedShopID = "";
                // ShopID always comes from the work context and overwrites any value in the body,
                // and UsedShopID is blanked just before it, so a saved item belongs to the
                // caller's shop.
                dtoInput.ShopID = _WorkContext.ShopID;
                ReservationItemService reservationItemService = new ReservationItemService(_WorkContext);
                // An empty or null Id selects Create for a new item; any other Id goes to Update,
                // and the service's ToResultJson is returned unchanged in both cases.
                if (string.IsNullOrEmpty(dtoInput.Id))
                {
                    return reservationItemService.Create(dtoInput);
                }
                return reservationItemService.Update(dtoInput);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 2获取预约项目分页信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReservationItemPage([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // Filled through the out parameter of the paging call and returned next to the
                // list.
                int total = 0;

                ReservationItemService reservationItemService = new ReservationItemService(_WorkContext);
                Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                string billMode=string.Empty;
                // Here Page and Rows are required rather than defaulted: a missing or empty Page
                // returns 990001 and a missing or empty Rows returns 990002.
                if (!data.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!data.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    return new ToResultJson(0, "990002");
                }
                // BillMode is optional; when it is absent, TryGetValue leaves it null, and the
                // whitespace check below then sets the default.
                data.TryGetValue("BillMode", out billMode);
                if (string.IsNullOrWhiteSpace(billMode))
                {
                    billMode = "0"; //不传默认预约项目
                }

              

                string msg = string.Empty;
                // int.Parse throws on a non-numeric Page or Rows such as "a", which lands in the
                // catch and returns 009901 rather than 990001 or 990002.
                var list = reservationItemService.GetReservationItemPage(int.Parse(pageIndex), int.Parse(pageSize), billMode, out total,out msg);
                // Any non-blank message from the service counts as failure and returns 152109
                // without the list, even if rows were found.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ToResultJson(0, "152109");
                }
                // IsEdit is set per row: when the context's ShopID equals its MShopID, every row
                // gets "1"; otherwise only rows whose ShopID matches the caller's get "1".
                // Example: ShopID "S2", MShopID "S1" gives "1" for a row owned by S2 and "0" for a
                // row owned by S1.
                foreach (var item in list)
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        item.IsEdit = "1";
                    }
                    else
                    {
                        if (item.ShopID == _WorkContext.ShopID)
                        {
                            item.IsEdit = "1";
                        }
                        else
                        {
                            item.IsEdit = "0";
                        }
                    }                    
                }
                // The data object carries the total count from the service and the current page's
                // rows with their IsEdit flags.
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    total = total,
                    list = list
                });
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 2.2	保存预约设置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveReservationItemSetting([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // Unlike SaveReservationItemMessageNotice, which parses the same DTO, this action
                // range-checks four fields before saving.
                ReservationSettingsDto dtoInput = JsonConvert.DeserializeObject<ReservationSettingsDto>(Request.Properties["ApiActionParameters"].ToString());
                //预约设置有值提前数
                if (dtoInput == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                // The checks run in order and the first failure returns, so WithMostAdvanceDays of
                // 400 yields 250301 without the other fields being examined; this field is checked
                // only against its upper bound.
                if (dtoInput.WithMostAdvanceDays > 365)
                {
                    //最多提前预约天数不能大于365天
                    return new ToResultJson(0, "250301");
                }
                // The accepted range is 0 to 999 inclusive: 999 passes and 1000 returns 250302.
                if (dtoInput.WithLeastAdvanceHour < 0 || dtoInput.WithLeastAdvanceHour > 999)
                {
                    //最少提前预约时间不能小于0或大于999小时
                    return new ToResultJson(0, "250302");
                }
                // The accepted range is 0 to 99 inclusive; for example, 100 returns 250303.
                if (dtoInput.WithMostTimes < 0 || dtoInput.WithMostTimes > 99)
                {
                    // 取消预约次数不能小于0或大于99次
                    return new ToResultJson(0, "250303");
                }
                // The accepted range is 0 to 999 inclusive; outside it the code is 250304.
                if (dtoInput.WithAdvanceMinuteToRemind < 0 || dtoInput.WithAdvanceMinuteToRemind > 999)
                {
                    //记录距离预约到店时间时提醒
                    return new ToResultJson(0, "250304");
                }
                // The settings are always stored against the caller's shop from the context, not a
                // shop named in the body.
                dtoInput.ShopID = _WorkContext.ShopID;
                ReservationSettingsService reservationSettingsService = new ReservationSettingsService(_WorkContext);

                // An empty Id creates a settings record; otherwise Update is called with false,
                // which is the one difference from SaveReservationItemMessageNotice, which passes
                // true.
                if (string.IsNullOrEmpty(dtoInput.Id))
                {
                    return reservationSettingsService.Create(dtoInput);
                }
                return reservationSettingsService.Update(dtoInput, false);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        
        /// <summary>
        /// 2.2	保存预约消息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveReservationItemMessageNotice([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // Same DTO and the same create-or-update flow as SaveReservationItemSetting, but
                // no range checks are applied before saving.
                ReservationSettingsDto dtoInput = JsonConvert.DeserializeObject<ReservationSettingsDto>(Request.Properties["ApiActionParameters"].ToString());
                if (dtoInput == null)
                {
                    return new ToResultJson(0, "009901", I18n.T("服务异常，请刷新后重试！"));
                }
                dtoInput.ShopID = _WorkContext.ShopID;
                ReservationSettingsService reservationSettingsService = new ReservationSettingsService(_WorkContext);

                // An empty Id creates the record; an existing Id is updated with the flag set to
                // true.
                if (string.IsNullOrEmpty(dtoInput.Id))
                {
                    return reservationSettingsService.Create(dtoInput);
                }
                return reservationSettingsService.Update(dtoInput, true);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }   


        /// <summary>
        ///  获取预约项目设置可编辑模型
        /// </summary> 
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetItemSettingModel()
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                // The service is built from the context read just above, so it must come after the
                // null check.
                ReservationSettingsService service = new ReservationSettingsService(_WorkContext);

                // Whatever the lookup returns is sent back as data with status 1, including null,
                // since no check is made on the model.
                ReservationSettings model = service.FindInfoByShopID("");
                return new ToResultJson(1, "000000", "操作成功", model);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        #region 普通客户预约项目、预约时间

        /// <summary>
        /// 获取预约技师
        /// 客户端 1.8 查询指定预约项目的有效预约时间点
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReservationTechnicianTime([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // Everything in this action sits in one try block, so an exception from parsing or
                // from the service becomes 009901.
                ReservationItemService reservationItemService = new ReservationItemService(_WorkContext);

                Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                string weekday = string.Empty;
                string starTime = string.Empty;
                string endTime = string.Empty;
                string itemId = string.Empty;

                string strRecDate = string.Empty;
                long recdate = 0;
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                int reqPi = 0;
                int reqPs = 0;
                int total = 0;
                string key = string.Empty;

                // Page and Rows fall back to "1" and "20" when missing or empty; a value that is
                // present but not an integer, such as "x", is rejected with 990001 or 990002.
                if (!data.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }

                if (!data.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                if (!int.TryParse(pageIndex, out reqPi))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out reqPs))
                {
                    return new ToResultJson(0, "990002");
                }
                // itemId, starTime, endTime, weekday and Key are optional; when absent,
                // TryGetValue leaves them null, and they are forwarded to the service as they are.
                data.TryGetValue("itemId", out itemId);
                // recdate defaults to "0", which parses to 0; a non-numeric value such as "abc"
                // fails the long parse and returns 152107.
                if (!data.TryGetValue("recdate", out strRecDate) || string.IsNullOrEmpty(strRecDate))
                {
                    strRecDate = "0";
                }
                if (!long.TryParse(strRecDate, out recdate))
                {
                    //日期格式不正确        
                    return new ToResultJson(0, "152107");
                }
                data.TryGetValue("starTime", out starTime);
                data.TryGetValue("endTime", out endTime);
                data.TryGetValue("weekday", out weekday);
                data.TryGetValue("Key", out key);

                // The service also fills total through an out parameter, but only dtoOut is sent
                // back as the response data.
                var dtoOut = reservationItemService.GetReservationTechnicianTime(weekday, itemId, starTime, endTime, recdate, reqPi, reqPs, key, out total);

                return new ToResultJson(1, "000000", "操作成功", dtoOut);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取时间片
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReservationItemIntervalTime([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                ReservationItemService reservationItemService = new ReservationItemService(_WorkContext);

                Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

                // The shop comes from the context, not from the request body.
                string shopID = _WorkContext.ShopID;

                string weekday = string.Empty;
                string itemId = string.Empty;
                string resDate = string.Empty;
                long strResDate = 0;
                string tecId = string.Empty;

                // weekday is the one required field here; a missing or empty value returns 152106
                // before anything else is parsed.
                if (!data.TryGetValue("weekday", out weekday) || string.IsNullOrEmpty(weekday))
                {
                    //星期为空
                    return new ToResultJson(0, "152106");
                }

                data.TryGetValue("itemId", out itemId);
                if (!data.TryGetValue("recdate", out resDate) || string.IsNullOrEmpty(resDate))
                {
                    // The default date is today as a yyyyMMdd value.
                    resDate = DateTime.Now.ToString("yyyyMMdd");
                }
                // A supplied recdate must parse as a long, so a value such as "2024-01-01" with
                // dashes is rejected with 152107; the default yyyyMMdd string always parses.
                if (!long.TryParse(resDate, out strResDate))
                {
                    //日期格式不正确        
                    return new ToResultJson(0, "152107");
                }

                // tecId is optional and stays null when absent; the service receives it together
                // with weekday, itemId, the numeric date and the shop.
                data.TryGetValue("tecId", out tecId);

                var dtoOut = reservationItemService.GetReservationItemIntervalTime(weekday, tecId, itemId, strResDate, shopID);
                return new ToResultJson(1, "000000", "操作成功", dtoOut);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion


        #region 收银员代客下单查询
        /// <summary>
        /// 6.	收银员查询预约项目
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCashierReservationItemPage([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                ReservationItemService reservationItemService = new ReservationItemService(_WorkContext);
                WxMemberService wxMemberService = new WxMemberService(_WorkContext);
                Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                int total = 0;
                string shopID = _WorkContext.ShopID;
                string ClassId=string.Empty;
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                string billMode = string.Empty;
                string key = string.Empty;
                int pi = 0;
                int ps = 0;
                // BillMode is required here and checked first, returning 152108 when missing or
                // empty. It is later converted with int.Parse, so a non-numeric value passes this
                // check but throws and ends as 009901.
                if (!data.TryGetValue("BillMode", out billMode) || string.IsNullOrEmpty(billMode))
                {
                    return new ToResultJson(0, "152108");
                }
               
                // Page and Rows default to "1" and "20" when missing or empty; a value that is
                // present but not an integer returns 990001 or 990002.
                if (!data.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }

                if (!data.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                if (!int.TryParse(pageIndex, out pi))
                {
                    return new ToResultJson(0, "990001");
                }
                if (!int.TryParse(pageSize, out ps))
                {
                    return new ToResultJson(0, "990002");
                }
                // ClassId and Key are optional filters that stay null when absent.
                data.TryGetValue("ClassId", out ClassId);
                data.TryGetValue("Key", out key);
                ReservationItemService service = new ReservationItemService(_WorkContext);
                // Paging, the caller's shop, the class filter, the numeric bill mode and the key
                // all go to the service, which fills total through its out parameter.
                var list = service.GetReservatiomItemByPagedByClassId(pi,ps,out total,shopID,ClassId,int.Parse(billMode),key);
                // The same IsEdit rule as in GetReservationItemPage applies: the MShopID context
                // may edit every row, and any other shop may edit only its own rows.
                foreach (var item in list)
                {
                    if (_WorkContext.ShopID == _WorkContext.MShopID)
                    {
                        item.IsEdit = "1";
                    }
                    else
                    {
                        if (item.ShopID == _WorkContext.ShopID)
                        {
                            item.IsEdit = "1";
                        }
                        else
                        {
                            item.IsEdit = "0";
                        }
                    }
                }
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    total = total,
                    list = list
                });
              
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        ///获取预约项目列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetItemList([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }
                Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
               
                string shopID = _WorkContext.ShopID;
                string billMode = string.Empty;
                // BillMode is optional here, unlike the cashier page, and falls back to "0" below.
                data.TryGetValue("BillMode", out billMode);
                if (string.IsNullOrWhiteSpace(billMode))
                {
                    billMode = "0"; //不传默认预约项目
                }               
                
                ReservationItemService service = new ReservationItemService(_WorkContext);
                string msg = string.Empty;
                // The base list is requested for the caller's shop; the service reports problems
                // through msg, not by throwing.
                var list = service.ChooseBaseList(shopID, billMode, out msg);           
                // A non-blank msg returns 152109 and drops the list.
                if (!string.IsNullOrWhiteSpace(msg))
                {
                    return new ToResultJson(0, "152109");
                }
                // Only the list is returned, with no total, because this call has no paging.
                return new ToResultJson(1, "000000", "操作成功", new
                {
                    list = list
                });

            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion

        #region  预约订单管理

        /// <summary>
        /// 查询门店是否开启可选技师
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindReservationIsStaffAppointment([FromBody]string param_style)
        {
            // In the order actions the context is read before the try, so a missing property key
            // or a bad cast propagates as it is instead of becoming a 009901 result.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                //查询门店是否开启可选技师设置                
                var model = new ReservationSettingsService(_WorkContext).FindInfoByShopID("");
                // A null settings record, or one with a blank Id, is treated as missing settings
                // and returns 250502.
                if (model == null || string.IsNullOrWhiteSpace(model.Id))
                {
                    return new ToResultJson(0, "250502");
                }
                // Only the IsStaffAppointment value is exposed, under the name status.
                var data = new
                {
                    status = model.IsStaffAppointment
                };
                return new ToResultJson(1, "000000", "", data);
            }
            catch (Exception e)
            {
                // Any failure is rethrown as CustomValidException with code 009901, carrying the
                // caught exception's InnerException rather than the exception itself.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
        /// <summary>
        /// 8.3.2.	客户端预约订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetReservationOrderPage([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            //1.StartTime:开始时间，2EndTime:结束时间，3Mobile：包含手机号，4Status：预约状态（-1预约失败，0预约中，1未开始,2已开始,3已完成,10已取消）,空全部 5:页：开始从1开始
            string actionParam = Request.Properties["ApiActionParameters"].ToString();
            // The same parameter string is parsed twice: into the typed search DTO handed to the
            // service, and into a string dictionary used only to read Page and Rows.
            ReservationOrderSearchDto searchParams = JsonConvert.DeserializeObject<ReservationOrderSearchDto>(actionParam);
            if (searchParams == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> parameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(actionParam);
            string reqPiS = string.Empty;
            string reqPsS = string.Empty;
            int reqPi = 0;
            int reqPs = 0;
           
            

            // Page and Rows default to "1" and "20" when missing or empty; for example, a missing
            // Page with Rows "abc" gives 990002.
            if (!parameters.TryGetValue("Page", out reqPiS) || string.IsNullOrEmpty(reqPiS))
            {
                reqPiS = "1";
            }

            if (!parameters.TryGetValue("Rows", out reqPsS) || string.IsNullOrEmpty(reqPsS))
            {
                reqPsS = "20";
            }
            if (!int.TryParse(reqPiS, out reqPi))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(reqPsS, out reqPs))
            {
                return new ToResultJson(0, "990002");
            }
            try
            {
                int total = 0;
                // The service applies the typed search fields and the paging, and fills total
                // through its out parameter.
                var data = new ReservationOrderService(_WorkContext).GetReservationOrderPage(reqPi, reqPs, searchParams, out total);
                // The result is built with an object initializer, so msg keeps its default; data
                // holds the total and the page of orders.
                return new ToResultJson() { status = 1, code = "000000", data = new { total = total, list = data } };
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
        /// <summary>
        /// 8.3.3.	客户端查看预约订单信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindReservationOrderInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // A missing or empty Id returns 009904 with a fixed message before the service is
            // built.
            if (!data.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "009904", "预约订单ID不能为空");
            }
            try
            {
                var dto = new ReservationOrderService(_WorkContext).FindReservationOrderInfo(id);
                // A null result, or one with a blank Id, is reported as a missing order with
                // 009905.
                if (dto == null || string.IsNullOrWhiteSpace(dto.Id))
                {
                    return new ToResultJson(0, "009905", "订单信息不存在");
                }
                return new ToResultJson(1, "000000", "", dto);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }

        /// <summary>
        /// 8.3.7.	取消预约订单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CancelReservationOrder([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
          
            // The body is parsed into CancelReservationOrderCs, and only its Id and Data are used.
            CancelReservationOrderCs dtoInput = JsonConvert.DeserializeObject<CancelReservationOrderCs>(Request.Properties["ApiActionParameters"].ToString());
              string id=dtoInput.Id;
            if (string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "009904", "预约订单ID不能为空");
            }
            try
            {
                // The service receives the Id, a fixed 0 and the body's Data, and its ToResultJson
                // is returned unchanged.
                return new ReservationOrderService(_WorkContext).CancelReservationOrder(id, 0, dtoInput.Data);
            }
            catch (Exception exp)
            {
                throw new CustomValidException("参数的数据格式不正确", exp.InnerException, "009901");
            }
        }
        /// <summary>
        /// 8.3.5.	客户端保存预约订单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveReservationOrderInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The client's order fields arrive in NewReservationOrderInfoInputDto and are copied
            // into the pay DTO shape the service expects.
            NewReservationOrderInfoInputDto dtoInput = JsonConvert.DeserializeObject<NewReservationOrderInfoInputDto>(Request.Properties["ApiActionParameters"].ToString());
            if (dtoInput == null)
            {
                return new ToResultJson(0, "009901");
            }

            // Fields are copied one by one into a fresh Order object, so a field of the input that
            // is not listed here never reaches the service; Status is set to 0 here.
            PayReservationOrderInputDto dtoPayReservationOrder = new PayReservationOrderInputDto();

            dtoPayReservationOrder.Order = new ReservationOrderInfoInputDto();
            dtoPayReservationOrder.Order.Id = dtoInput.Id;
            dtoPayReservationOrder.Order.MemID = dtoInput.MemID;
            dtoPayReservationOrder.Order.Mobile = dtoInput.Mobile;
            dtoPayReservationOrder.Order.CustomerName = dtoInput.CustomerName;
            dtoPayReservationOrder.Order.CustomerAddress = dtoInput.CustomerAddress;
            dtoPayReservationOrder.Order.ProjectID = dtoInput.ProjectID;
            dtoPayReservationOrder.Order.GoodsName = dtoInput.GoodsName;
            dtoPayReservationOrder.Order.TecID = dtoInput.TecID;
            dtoPayReservationOrder.Order.Remark = dtoInput.Remark;
            dtoPayReservationOrder.Order.TimeSlot = dtoInput.TimeSlot;
            dtoPayReservationOrder.Order.ResDate = dtoInput.ResDate;
            dtoPayReservationOrder.Order.BillMode = dtoInput.BillMode;
            dtoPayReservationOrder.Order.ServiceMode = dtoInput.ServiceMode;
            dtoPayReservationOrder.Order.OpenID = dtoInput.OpenID;
            dtoPayReservationOrder.Order.CustomerNum = dtoInput.CustomerNum;
            dtoPayReservationOrder.Order.Source = dtoInput.Source;
            dtoPayReservationOrder.Order.MemberPwd = dtoInput.MemberPwd;
            dtoPayReservationOrder.Order.PaymentCreateTime = dtoInput.PaymentCreateTime;
            dtoPayReservationOrder.Order.OldMoney = dtoInput.OldMoney;
            dtoPayReservationOrder.Order.TotalMoney = dtoInput.TotalMoney;
            dtoPayReservationOrder.Order.Status = 0;

            // When the input has no payments, the pay DTO's Payments is left unset; otherwise it
            // ends up referring to the input's own payment list.
            if (dtoInput.Payments != null)
            {
                dtoPayReservationOrder.Payments = new List<DepositPaymentDto>();
                dtoPayReservationOrder.Payments = dtoInput.Payments;
            }
           
            try
            {
                // result keeps this empty ToResultJson only until a pass through the loop obtains
                // the key and stores the service's answer.
                ToResultJson result = new ToResultJson();
                DateTime startTime = DateTime.Now;
                bool isRun = true;
                // The loop repeats until StringSetNE returns true for the slot key. Each pass that
                // fails checks the elapsed time, and from 10 seconds after startTime onward it
                // deletes the key so that a following pass can set it.
                while (isRun)
                {
                    // The key is ReservationOrder:{CompCode}:{ProjectID}_{TecID}_{ResDate}, and
                    // the stored value is TimeSlot. For example, company C1, project P9,
                    // technician T3 and date R give ReservationOrder:C1:P9_T3_R, so different time
                    // slots on that date share the same key.
                    var fl = LuckCache.CacheInstance.StringSetNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, dtoPayReservationOrder.Order.ProjectID, dtoPayReservationOrder.Order.TecID, dtoPayReservationOrder.Order.ResDate), dtoPayReservationOrder.Order.TimeSlot);
                    if (fl)
                    {
                        ReservationOrderService service = new ReservationOrderService(_WorkContext);
                        // A blank Order.Id creates an order from the full pay DTO, payments
                        // included; otherwise only the Order part is passed to the edit.
                        if (string.IsNullOrWhiteSpace(dtoPayReservationOrder.Order.Id))
                        {
                          

                            // A new order with no member is assigned the Id of the MemCard
                            // returned by GetGuest before it is added.
                            if (string.IsNullOrWhiteSpace(dtoPayReservationOrder.Order.MemID))
                            {
                                MemCard dto = new MemCardService(_WorkContext).GetGuest();
                                dtoPayReservationOrder.Order.MemID = dto.Id;
                            }
                            result = service.AddReservationOrderInfo(dtoPayReservationOrder);
                        }
                        else
                        {
                            result = service.EditReservationOrderInfo(dtoPayReservationOrder.Order);
                        }
                        // The key is deleted once the add or edit returns, so the next save for
                        // the same company, project, technician and date can set it.
                        LuckCache.CacheInstance.StringDeleteNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, dtoPayReservationOrder.Order.ProjectID, dtoPayReservationOrder.Order.TecID, dtoPayReservationOrder.Order.ResDate));
                    }
                    else
                    {                        
                        TimeSpan time = DateTime.Now - startTime;
                        // The cast truncates, so 9.9 elapsed seconds counts as 9; deletion starts
                        // only after a full 10 seconds and is repeated on every failing pass after
                        // that.
                        if ((int)time.TotalSeconds >= 10)
                        {
                            LuckCache.CacheInstance.StringDeleteNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, dtoPayReservationOrder.Order.ProjectID, dtoPayReservationOrder.Order.TecID, dtoPayReservationOrder.Order.ResDate));
                        }
                    }
                    // The loop ends on the first pass that set the key, and result then holds that
                    // pass's service answer.
                    isRun = (!fl);
                }
                return result;
            }
            catch (Exception e)
            {
                // The key is removed before the rethrow so that a failed save does not leave later
                // saves for the same slot waiting on it; the thrown exception carries the
                // original's InnerException.
                LuckCache.CacheInstance.StringDeleteNE(string.Format("ReservationOrder:{0}:{1}_{2}_{3}", _WorkContext.CompCode, dtoPayReservationOrder.Order.ProjectID, dtoPayReservationOrder.Order.TecID, dtoPayReservationOrder.Order.ResDate));
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
       /// <summary>
        /// 8.3.6.	客户端查看预约订单信息
       /// </summary>
       /// <param name="param_style"></param>
       /// <returns></returns>
        [HttpPost]
        public ToResultJson FindReservationOpenOrderInfo([FromBody]string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> data = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // A missing or empty Id returns 009904 before any lookup.
            if (!data.TryGetValue("Id", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "009904", "预约订单ID不能为空");
            }
            // The service builds the whole ToResultJson here, so no null or blank-Id check is made
            // in this action, unlike FindReservationOrderInfo.
            try
            {
                //查询订单信息
                return new ReservationOrderService(_WorkContext).FindReservationOpenOrderInfo(id);
            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
        #endregion
    }
}
