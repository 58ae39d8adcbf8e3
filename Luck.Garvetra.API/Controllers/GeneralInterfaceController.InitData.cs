/*
 * Serves three POST actions that each hand a client its start-up data in one response, reading a
 * per-request ChainWorkContext and a JSON argument dictionary from Request.Properties. Each action
 * first stores the context in the shared _WorkContext field, and every service below is built from
 * that field, so it must be set before any load. InitDataBase assembles company, settings,
 * payment, shop, staff, goods and reservation lists, InitDataGoods pages the full goods list, and
 * PosInitData gathers goods, combos and specs with remarks cleared. All three return status 1 with
 * code 000000 on success, and status 0 with code 009901 when the context is null or anything
 * inside the try throws.
 */
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.Goods;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Luck.Common.Utility;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson InitDataBase([FromBody] string param_style)
        {
            // Status is raised to 1 only after every list below has loaded.
            ToResultJson o = new ToResultJson()
            {
                status = 0
            };
            // A null context ends the call with code 009901 before any argument is read.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            // Arguments arrive as a flat JSON object of string keys and values kept in the request
            // properties.
            Dictionary<string, string> args = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string APIVersionNumber = string.Empty;
            args.TryGetValue("APIVersionNumber", out APIVersionNumber);
            // A missing or empty APIVersionNumber falls back to "0", which puts the client on the
            // below-100 branch further down.
            if (string.IsNullOrEmpty(APIVersionNumber))
            {
                APIVersionNumber = "0";
            }
            try
            {
                InitBaseOutputDto out1 = new InitBaseOutputDto();
                //基础数据
                out1.CompList = new CompService().GetCompInfoDtoByCode(_WorkContext.JwtToken.CompCode);
                // The settings object has its payment entries with codes 200 and 300 removed; the
                // same two codes are removed again from the separate JSON payment list below.
                SysArgumentsDto SysArgument = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                if (SysArgument.PaymentConfig.Any(p => p.code == "200"))
                {
                    SysArgument.PaymentConfig.RemoveAll(p => p.code == "200");
                }
                if (SysArgument.PaymentConfig.Any(p => p.code == "300"))
                {
                    SysArgument.PaymentConfig.RemoveAll(p => p.code == "300");
                }
                
                out1.SysArguments = SysArgument;
                // GetPayConfig yields JSON text, not a list. It is parsed, filtered and written
                // back only when it is not blank; otherwise it passes through unchanged and
                // OilPaymentConfig stays empty.
                out1.PaymentConfig = new Luck.Garvetra.Application.SysArgumentService(_WorkContext).GetPayConfig();
                out1.OilPaymentConfig = new List<PaymentConfigDto>();
                if (!string.IsNullOrWhiteSpace(out1.PaymentConfig))
                {
                    var payConfig = JsonConvert.DeserializeObject<List<PaymentConfigDto>>(out1.PaymentConfig);
                    // Entries with code 006, 007 or 008 are moved out of the general list into
                    // OilPaymentConfig.
                    if (payConfig.Any(p => p.code == "006" || p.code == "007" || p.code == "008"))
                    {
                        out1.OilPaymentConfig.AddRange(payConfig.Where(p => p.code == "006" || p.code == "007" || p.code == "008"));
                        payConfig.RemoveAll(p => p.code == "006" || p.code == "007" || p.code == "008");
                    }

                    // Clients below version 100 also lose code 021 and get an empty
                    // OilPaymentConfig, while the 006 to 008 entries stay removed from the general
                    // list. For example, version 95 drops 006, 007, 008 and 021 entirely, while
                    // 120 keeps 021 and receives the 006 to 008 list. A non-numeric version makes
                    // Convert.ToInt32 throw, and the catch turns that into code 009901.
                    if (Convert.ToInt32(APIVersionNumber) < 100)
                    {
                        if (payConfig.Any(p => p.code == "021"))
                        {
                            payConfig.RemoveAll(p => p.code == "021");
                        }

                        out1.OilPaymentConfig = new List<PaymentConfigDto>();
                    }

                    if (payConfig.Any(p => p.code == "200"))
                    {
                        payConfig.RemoveAll(p => p.code == "200");
                    }
                    if (payConfig.Any(p => p.code == "300"))
                    {
                        payConfig.RemoveAll(p => p.code == "300");
                    }

                    // Re-serialises the filtered list so PaymentConfig keeps its JSON string form.
                    out1.PaymentConfig = JsonConvert.SerializeObject(payConfig);
                }

                // Lists filtered on IsDelete keep only rows where it is 0, and goods classes must
                // also have IsShelf equal to 1. The other lists are returned as their services
                // give them.
                out1.ShopList = new ShopInfoService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
                
                out1.MemLevelList = new MemberLevelService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
                out1.GoodsClassList = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0 && p.IsShelf == 1).ToList();
                out1.GiftList = new GoodsInfoService(_WorkContext).GetAllGift();
                out1.GoodsTimeRuleList = new GoodsInfoService(_WorkContext).GetAllGoodsTimeRule().ToList();
                out1.GoodsStockList = new GoodsStockService(_WorkContext).GetAll().ToList();
                out1.MasterList = new MasterService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
                out1.StaffClassList = new StaffClassService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                out1.StaffList = new StaffInfoService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                out1.ActivityList = new ActivityService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
                out1.MemCardInfo = new MemCardService(_WorkContext).GetGuest();
                out1.CommissionPlanList = new StaffCommissionPlanService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                out1.CustomFieldList = new CustomFieldsService(_WorkContext).GetAllList(false).Where(p => p.IsDelete == 0).ToList();
                // The image domain comes from application settings rather than from the company
                // context.
                out1.ImageServerPath = ConfigHelper.AppSettingsValue("ImageDomain");
                out1.GoodsComboList = new ComboGoodsService(_WorkContext).GetInitList().Where(p => p.IsDelete == 0).ToList();
                out1.SpecsList = new GoodsSpecsService(_WorkContext).GetAllGoodsSpecs().Where(p => p.IsDelete == 0).ToList();
                out1.SpecsDetailList = new GoodsSpecsDetailService(_WorkContext).GetAll();
                out1.SpecsListList = new GoodsSpecsListService(_WorkContext).GetAll();
                out1.SpecsKeyList = new GoodsSpecsKeyService(_WorkContext).GetAll(false);
                out1.SpecsValueList = new GoodsSpecsValueService(_WorkContext).GetAll(false);
                out1.ResItemList = new ReservationItemService(_WorkContext).GetAll(false);
                out1.ResSchedulingShiftList = new ReservationSchedulingShiftService(_WorkContext).GetAll(false);
                out1.ResSetting = new ReservationSettingsService(_WorkContext).GetReservationSettings();
                out1.ResTechnicianList = new ReservationTechnicianService(_WorkContext).GetAll(false);
                out1.GoodsSecondaryCodeList = new GoodsSecondaryCodeService(_WorkContext).GetAll();

                // These success fields are reached only if no service above throws.
                o.status = 1;
                o.data = out1;
                o.code = "000000";
                o.msg = "获取初始化数据成功";
            }
            catch (Exception ex)
            {
                // Any exception inside the try yields a fresh failure with code 009901, and the
                // data already gathered is dropped.
                return new ToResultJson(0, "009901");
            }
            return o;
        }

        /// <summary>
        /// 初始化服务商品数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson InitDataGoods([FromBody] string param_style)
        {
            ToResultJson o = new ToResultJson()
            {
                status = 0
            };
            // Uses the same context check and argument parsing as InitDataBase.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");


            Dictionary<string, string> args = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string APIVersionNumber = string.Empty;
            args.TryGetValue("APIVersionNumber", out APIVersionNumber);
            if (string.IsNullOrEmpty(APIVersionNumber))
            {
                APIVersionNumber = "0";
            }
            string param_in_page = string.Empty;   //定位到那一页
            string param_in_rows = string.Empty; //每页记录数

            int intPage = 0;
            int intRows = 0;

            // A missing or empty page defaults to 1, and a missing or empty rows value defaults to
            // 20. A value that is present but not an integer returns code 990001 for page or
            // 990002 for rows.
            if (!args.TryGetValue("page", out param_in_page) || string.IsNullOrEmpty(param_in_page))
            {
                param_in_page = "1";
            }
            if (!args.TryGetValue("rows", out param_in_rows) || string.IsNullOrEmpty(param_in_rows))
            {
                param_in_rows = "20";
            }
            if (!int.TryParse(param_in_page, out intPage))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(param_in_rows, out intRows))
            {
                return new ToResultJson(0, "990002");
            }

            try
            {
                InitGoodsOutputDto out1 = new InitGoodsOutputDto();

                var goodsList = new GoodsInfoService(_WorkContext).GetAllGoods(true);
                int total = goodsList.Count;
                // Paging happens in memory after the full list is loaded: page 3 with 20 rows
                // skips 40 and takes the next 20. TotalNum holds the count before paging, so the
                // client can work out the page count. A page of 0 or less gives a negative skip,
                // which LINQ treats as 0, so the first rows come back.
                out1.GoodsList = goodsList.Skip(intRows * (intPage - 1)).Take(intRows).ToList();
                out1.TotalNum = total;
                o.status = 1;
                o.data = out1;
                o.code = "000000";
                o.msg = "获取数据成功";
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901");
            }
            return o;
        }
        
        /// <summary>
        /// 初始化服务商品数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson PosInitData([FromBody] string param_style)
        {
            ToResultJson o = new ToResultJson()
            {
                status = 0
            };
            // This action needs only the context and reads no arguments.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
                return new ToResultJson(0, "009901");

            try
            {
                PosInitOutputDto out1 = new PosInitOutputDto();
                out1.GoodsClassList = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0 && p.IsShelf == 1).ToList();
                // Goods come from GetAllGoods(false) here, whereas the paged action calls
                // GetAllGoods(true).
                out1.GoodsList = new GoodsInfoService(_WorkContext).GetAllGoods(false).ToList();
                out1.GiftList = new GoodsInfoService(_WorkContext).GetAllGift();

                // Remark is blanked on goods, gifts, combos and count combos, so no remark text
                // reaches the response.
                out1.GoodsList.ForEach(p => p.Remark = string.Empty);
                out1.GiftList.ForEach(p => p.Remark = string.Empty);

                out1.GoodsStockList = new GoodsStockService(_WorkContext).GetAll().ToList();

                //套餐商品
                out1.GoodsComboList = new ComboGoodsService(_WorkContext).GetPosInitList();
                out1.GoodsComboList.ForEach(p => p.Remark = string.Empty);
                // Each detail list is built from the combo list loaded just before it, so it must
                // follow its GetPosInitList call.
                out1.ComboGoodsDetailList = new ComboGoodsService(_WorkContext).GetPosInitDetailList(out1.GoodsComboList);

                //次卡商品
                out1.CountComboList = new CountComboGoodsService(_WorkContext).GetPosInitList();
                out1.CountComboList.ForEach(p => p.Remark = string.Empty);
                out1.CountComboDetailList = new CountComboGoodsService(_WorkContext).GetPosInitDetailList(out1.CountComboList);

                //规格数据
                out1.SpecsList = new GoodsSpecsService(_WorkContext).GetAllGoodsSpecs().Where(p => p.IsDelete == 0).ToList();
                out1.SpecsDetailList = new GoodsSpecsDetailService(_WorkContext).GetAll();
                out1.SpecsListList = new GoodsSpecsListService(_WorkContext).GetAll();
                out1.SpecsKeyList = new GoodsSpecsKeyService(_WorkContext).GetAll(false);
                out1.SpecsValueList = new GoodsSpecsValueService(_WorkContext).GetAll(false);


                out1.GoodsSecondaryCodeList = new GoodsSecondaryCodeService(_WorkContext).GetAll();

                o.status = 1;
                o.data = out1;
                o.code = "000000";
                o.msg = "获取初始化数据成功";
            }
            catch (Exception ex)
            {
                // As in the other actions, any exception returns code 009901 without the partial
                // result.
                return new ToResultJson(0, "009901");
            }
            return o;
        }
    }
}
