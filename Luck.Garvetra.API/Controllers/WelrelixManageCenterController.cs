/*
 * Exposes POST endpoints for a management center that read, create, update and delete a tenant
 * company's shops, page through its goods, clear some caches and move a login QR code through its
 * states. Each action reads its inputs from the string dictionary stored under the
 * ApiActionParameters request property, not from the param_style body argument. Most actions
 * validate a company code or ID, load the company record, run the same ordered status checks and
 * then call BuildWorkContext, which fills the shared _WorkContext field with tenant data,
 * decrypted connection strings and the master shop's super master user. Service objects are then
 * built from that context, and their ToResultJson, or a DTO list mapped from their entities, is
 * returned. Every action catches any exception, logs it and returns code 009901.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Luck.Weixin.Application;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using Luck.Common.Core;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 应用于管理中心API
    /// </summary>
    public class WelrelixManageCenterController : ApiController
    {
        #region API相关

        /// <summary>
        /// Tenant context that every service call in this controller is given, filled only by
        /// BuildWorkContext. Each action builds it only when it is still null. Once it is set on
        /// this instance, later null checks skip the company lookup and the status checks, and the
        /// context stays bound to the company it was first built for, whatever CompCode a later
        /// call on the same instance passes. EditLoginQrCodeState is the one action that rebuilds
        /// it without that check.
        /// </summary>
        private ChainWorkContext _WorkContext;


        /// <summary>
        /// API获取门店列表（带名称筛选）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetShopInfoList([FromBody] string param_style)
        {
            try
            {
                // The inputs come from the request property dictionary, not from param_style. The
                // cast assumes a string-to-string dictionary. A missing property entry or a value
                // of another type throws, which lands in the catch below and returns 009901.
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                // ShopName is optional. When the key is absent, shopName stays null and is passed
                // to the paging service unchanged as the name filter.
                paramList.TryGetValue("ShopName", out string shopName);

                string compCode = string.Empty;
                // An absent CompCode key and a present but empty value both return 100013. A
                // whitespace-only code passes both checks and reaches the company lookup as an
                // empty string after Trim.
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                //门店分页
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                // Missing or empty paging values fall back to the text defaults "1" and "20"
                // before parsing, so only text that is present and not a number is rejected.
                if (!paramList.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }

                if (!paramList.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                int page = 0;
                int rows = 20;
                // Non-numeric text is rejected with its own code: Page "abc" returns 990001 and
                // Rows "x" returns 990002, with Page checked first.
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, "990002");
                }
                // Numbers that parse but are not positive are clamped rather than rejected. For
                // example, Page "-3" becomes 1 and Rows "0" becomes 20, while Rows "500" is kept
                // as given.
                if (page <= 0)
                {
                    page = 1;
                }
                if (rows <= 0)
                {
                    rows = 20;
                }

                // The company checks run in a fixed order and the first failure decides the code.
                // A missing record, a SystemType other than 3, or CompStatus 0 gives 100001. A
                // non-zero DbState then gives 000004. Any CompStatus other than 1 then gives
                // 100002. For example, CompStatus 0 with DbState 1 returns 100001, and CompStatus
                // 2 with DbState 0 returns 100002.
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    // The context has to be built before any service is constructed below, because
                    // each service receives _WorkContext as it stands at that moment.
                    BuildWorkContext(compInfo);
                }

                int totalRecords = 0;
                // The service returns one page of entities and sets totalRecords to the count
                // across all pages, so the client can work out the page count from it.
                var list = new ShopInfoService(_WorkContext)
                    .GetByPagedAll(page, rows, shopName, out totalRecords);

                // The mapping copies a fixed set of shop fields into ShopManagerDto, including
                // IsDelete and SmsSign. GetShopList maps DoorPhoto instead of these two.
                var shopDtoList = new List<ShopManagerDto>();
                foreach (var shopInfo in list)
                {
                    shopDtoList.Add(new ShopManagerDto()
                    {
                        Id = shopInfo.Id,
                        ShopName = shopInfo.ShopName,
                        ExpirationTime = shopInfo.ExpirationTime,
                        OperatorNum = shopInfo.OperatorNum,
                        State = shopInfo.State,
                        CompID = shopInfo.CompID,
                        PayTerminalID = shopInfo.PayTerminalID,
                        PaySignKey = shopInfo.PaySignKey,
                        PayMerchantCode = shopInfo.PayMerchantCode,
                        CreateTime = shopInfo.CreateTime,
                        IsMasterShop = shopInfo.IsMasterShop,
                        IsDelete = shopInfo.IsDelete,
                        SmsSign = shopInfo.SmsSign
                    });
                }

                // Code 1 with 000000 marks success. The data object carries the total under the
                // key TotallRecord exactly as spelled, which clients read, together with the
                // page's DTO list.
                return new ToResultJson(1, "000000")
                {
                    data = new
                    {
                        TotallRecord = totalRecords, //查询数据总条数
                        List = shopDtoList
                    }
                };
            }
            catch (Exception ex)
            {
                // The message and the exception are both written to the log. The caller only ever
                // sees the generic 009901.
                LoggerHelper.Error(string.Format("门店列表接口（GetShopAllList）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 修改店铺短信签名
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson EditShopSmsSign([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                // SmsSignTxt is optional. An absent key leaves it null, and that null is handed to
                // the service as the new signature.
                paramList.TryGetValue("SmsSignTxt", out string smsSignTxt);

                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                string shopId = string.Empty;
                // The shop Id is required in the same two ways as CompCode: an absent key or an
                // empty value returns 100013 with the shop ID message.
                if (!paramList.TryGetValue("Id", out shopId))
                {
                    return new ToResultJson(0, "100013", "缺少参数：店铺ID");
                }
                if (string.IsNullOrEmpty(shopId))
                {
                    return new ToResultJson(0, "100013", "缺少参数：店铺ID");
                }
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }
                    BuildWorkContext(compInfo);
                }
                
                // The service builds the whole response for the edit itself, and it is returned
                // without change.
                return  new ShopInfoService(_WorkContext).EditShopSmsSign(shopId, smsSignTxt);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("修改店铺短信签名接口（EditShopSmsSign）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// API获取全量门店列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetAllShopList([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];



                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }


                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }

                // The branch is chosen by an exact, case-sensitive match on the tenant's agent
                // tag. Tenants tagged "luck" get every shop from GetShopList with no filter. Any
                // other tag, or a null tag, takes the filtered branch.
                if (_WorkContext.AgentTag == "luck")
                {
                    var list = new ShopInfoService(_WorkContext)
                        .GetShopList().ToList();
                    return new ToResultJson(1, "000000")
                    {
                        data = list
                    };
                }
                else
                {
                    // curDate is the start of tomorrow, converted by the ToLongValue extension so
                    // that it can be compared with the stored ExpirationTime values.
                    var curDate = DateTime.Now.AddDays(1).Date.ToLongValue();
                    // Only shops in the Using state are kept. A shop with ExpirationTime 0 is kept
                    // whatever the date. Any other shop must expire later than the start of
                    // tomorrow, so a shop expiring at or before that moment is dropped.
                    var list = new ShopInfoService(_WorkContext)
                        .GetShopList().Where(x =>
                                x.State == (int)ShopStateEnum.Using &&
                                (x.ExpirationTime == 0 || x.ExpirationTime > curDate))
                        .ToList();
                    return new ToResultJson(1, "000000")
                    {
                        data = list
                    };
                }

            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("WelrelixManageCenter/GetAllShopList错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// API获取后台可用门店列表（按名称筛选+分页显示）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetShopList([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                paramList.TryGetValue("ShopName", out string shopName);

                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                //门店分页
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramList.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }

                if (!paramList.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }
                int page = 0;
                int rows = 20;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, "990002");
                }
                if (page <= 0)
                {
                    page = 1;
                }
                if (rows <= 0)
                {
                    rows = 20;
                }

                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }

                int totalRecords = 0;
                // This list uses GetByPaged, while the other two paged shop actions call
                // GetByPagedAll and GetAllByPaged. The input checks and the response shape are the
                // same in all three.
                var list = new ShopInfoService(_WorkContext)
                    .GetByPaged(page, rows, shopName, out totalRecords);

                var shopDtoList = new List<ShopManagerDto>();
                foreach (var shopInfo in list)
                {
                    // This DTO carries DoorPhoto and leaves IsDelete and SmsSign unset, unlike the
                    // two other paged shop lists.
                    shopDtoList.Add(new ShopManagerDto()
                    {
                        Id = shopInfo.Id,
                        ShopName = shopInfo.ShopName,
                        ExpirationTime = shopInfo.ExpirationTime,
                        OperatorNum = shopInfo.OperatorNum,
                        State = shopInfo.State,
                        CompID = shopInfo.CompID,
                        PayTerminalID = shopInfo.PayTerminalID,
                        PaySignKey = shopInfo.PaySignKey,
                        PayMerchantCode = shopInfo.PayMerchantCode,
                        CreateTime = shopInfo.CreateTime,
                        IsMasterShop = shopInfo.IsMasterShop,
                        DoorPhoto = shopInfo.DoorPhoto
                    });
                }

                return new ToResultJson(1, "000000")
                {
                    data = new
                    {
                        TotallRecord = totalRecords,//查询数据总条数
                        List = shopDtoList
                    }
                };
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("门店列表接口（GetShopList）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 门店API获取门店列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetShopAllList([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                paramList.TryGetValue("ShopName", out string shopName);

                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                //门店分页
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramList.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }

                if (!paramList.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0;
                int rows = 20;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, "990002");
                }

                if (page <= 0)
                {
                    page = 1;
                }

                if (rows <= 0)
                {
                    rows = 20;
                }

                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }

                int totalRecords = 0;
                // GetAllByPaged fills totalRecords with the count across all pages and returns
                // only the requested page.
                var list = new ShopInfoService(_WorkContext)
                    .GetAllByPaged(page, rows, shopName, out totalRecords);

                var shopDtoList = new List<ShopManagerDto>();
                foreach (var shopInfo in list)
                {
                    // The field mapping here is identical to GetShopInfoList's, including IsDelete
                    // and SmsSign.
                    shopDtoList.Add(new ShopManagerDto()
                    {
                        Id = shopInfo.Id,
                        ShopName = shopInfo.ShopName,
                        ExpirationTime = shopInfo.ExpirationTime,
                        OperatorNum = shopInfo.OperatorNum,
                        State = shopInfo.State,
                        CompID = shopInfo.CompID,
                        PayTerminalID = shopInfo.PayTerminalID,
                        PaySignKey = shopInfo.PaySignKey,
                        PayMerchantCode = shopInfo.PayMerchantCode,
                        CreateTime = shopInfo.CreateTime,
                        IsMasterShop = shopInfo.IsMasterShop,
                        IsDelete = shopInfo.IsDelete,
                        SmsSign = shopInfo.SmsSign
                    });
                }

                return new ToResultJson(1, "000000")
                {
                    data = new
                    {
                        TotallRecord = totalRecords, //查询数据总条数
                        List = shopDtoList // 每页的数据集合
                    }
                };
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("门店列表接口（GetShopAllList）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取店铺信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetShopInfo([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                // ShopID is not validated. An absent key passes null straight to GetByID.
                paramList.TryGetValue("ShopID", out string shopId);

                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }


                // The success envelope wraps whatever GetByID returns as its data, with the
                // message text given here.
                return new ToResultJson(1, "000000", "操作成功", new ShopInfoService(_WorkContext).GetByID(shopId));
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("门店列表接口（GetShopInfo）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 创建门店
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns>ToResultJson</returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson CreateShop([FromBody] string param_style)
        {
            try
            {
                // ConvertToEntity builds the input DTO from the parameter dictionary. Fields that
                // are absent keep the DTO's default values.
                var shopInputDto = ((IDictionary<string, string>)Request.Properties["ApiActionParameters"])
                    .ConvertToEntity<ShopManagerInputDto>();

                // Only the company code is checked here. Any other field of the new shop is left
                // for APICreate to check, and its ToResultJson is returned as it stands.
                if (string.IsNullOrEmpty(shopInputDto.CompCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");;
                }

                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(shopInputDto.CompCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }
                
                return  new ShopInfoService(_WorkContext).APICreate(shopInputDto);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("创建门店（示例软件）CreateShop接口错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 批量创建门店
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
         [HttpPost]
        [Anonymous]
        public ToResultJson BatchCreateShop([FromBody] string param_style)
        {
            try
            {
                // The batch DTO is built from the same flat parameter dictionary as a single
                // create. Only its CompCode is checked before the service takes over.
                var shopManagerDto = ((IDictionary<string, string>)Request.Properties["ApiActionParameters"])
                    .ConvertToEntity<BatchShopManagerInputDto>();
                if (string.IsNullOrEmpty(shopManagerDto.CompCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(shopManagerDto.CompCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }
                
                // APIBatchCreate produces the complete response, including any per-shop failures
                // it reports.
                return  new ShopInfoService(_WorkContext).APIBatchCreate(shopManagerDto);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("创建门店（示例软件）BatchCreateShop接口错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 更新门店信息（开启停用延期）
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson UpdateShop([FromBody] string param_style)
        {
            try
            {
                // The update DTO carries an operation type plus optional fields. Which of those
                // fields are required depends on the type, and this is checked in the switch
                // below.
                var shopManagerUpdateDto= ((IDictionary<string, string>)Request.Properties["ApiActionParameters"])
                    .ConvertToEntity<ShopManagerUpdateDto>();

                if (string.IsNullOrEmpty(shopManagerUpdateDto.CompCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                // OptType is checked first. Without it, the later checks and the switch would have
                // nothing to branch on, so the request returns 130107.
                if (!shopManagerUpdateDto.OptType.HasValue)
                {
                    return new ToResultJson(0, "130107", "缺少参数：操作类型");
                }

                // A shop Id is needed for every operation except the all-shop expiry delay.
                // InitShopOil still needs a non-blank Id here, even though it is later excused
                // from the shop lookup.
                if (string.IsNullOrWhiteSpace(shopManagerUpdateDto.Id)
                    && shopManagerUpdateDto.OptType != (int) OptTypeEnum.UpdateShopDalayTime)
                {
                    return new ToResultJson(0, "130102", "缺少参数：门店编号");
                }
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(shopManagerUpdateDto.CompCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }

                var shopInfoService = new ShopInfoService(_WorkContext);
                // The shop is read past the cache so that the copy made below reflects stored
                // data. For the delay operation the Id may be blank or null here.
                var shopInfo = shopInfoService.GetByIDNoCache(shopManagerUpdateDto.Id);
                // These two operation types act on the company's shops as a whole, so they neither
                // need an existing shop nor copy one.
                List<int> skipOptTypes = new List<int>()
                {
                    (int) OptTypeEnum.UpdateShopDalayTime,
                    (int) OptTypeEnum.InitShopOil
                };
                // For every other operation a missing shop stops the request with 130103. This
                // also guarantees that shopInfo is not null when the OperatorNum case reads it.
                if (shopInfo == null && !skipOptTypes.Contains(shopManagerUpdateDto.OptType.Value))
                {
                    return new ToResultJson(0, "130103", "门店信息不存在");
                }

                ShopUpdateDto shopUpdate = new ShopUpdateDto();
                if (!skipOptTypes.Contains(shopManagerUpdateDto.OptType.Value))
                {
                    // ValueInjecter copies the shop's same-named properties into the update DTO.
                    // The switch then overwrites only the fields that belong to the chosen
                    // operation, and Update receives the rest unchanged.
                    StaticValueInjecter.InjectFrom(shopUpdate, shopInfo);
                }


                // The ExpTime, OperatorNum, KDPaySign and State cases fall through to the single
                // Update call at the end. The delay and InitShopOil cases return their own service
                // results. An OptType that matches no case also reaches Update, with only the
                // copied shop values.
                switch (shopManagerUpdateDto.OptType)
                {
                    //续费
                    case (int)OptTypeEnum.ExpTime:
                        // Renewal replaces the expiry outright with the value sent. A missing
                        // value returns 130104.
                        if (shopManagerUpdateDto.ExpirationTime.HasValue)
                        {
                            shopUpdate.ExpirationTime = shopManagerUpdateDto.ExpirationTime.Value;
                        }
                        else
                        {
                            return new ToResultJson(0, "130104");
                        }
                        break;
                    //开户
                    case (int)OptTypeEnum.OperatorNum:
                        if (shopManagerUpdateDto.OperatorNum.HasValue)
                        {
                            // The request value is added to the stored count rather than replacing
                            // it. For example, a shop with 3 operators and a request of 2 is saved
                            // with 5. A negative request value lowers the count.
                            shopUpdate.OperatorNum = shopInfo.OperatorNum + shopManagerUpdateDto.OperatorNum.Value;
                        }
                        else
                        {
                            return new ToResultJson(0, "130105");
                        }
                        break;
                    // The three payment fields are overwritten with the request values, even when
                    // the request leaves them absent.
                    case (int)OptTypeEnum.KDPaySign:
                        shopUpdate.PayTerminalID = shopManagerUpdateDto.PayTerminalID;
                        shopUpdate.PaySignKey = shopManagerUpdateDto.PaySignKey;
                        shopUpdate.PayMerchantCode = shopManagerUpdateDto.PayMerchantCode;
                        break;
                    //停用开启
                    case (int)OptTypeEnum.State:
                        if (shopManagerUpdateDto.State.HasValue)
                        {
                            shopUpdate.State = shopManagerUpdateDto.State.Value;
                            // IsDelete follows the state: it is 0 when the new state is Using and
                            // 1 for any other state. For example, a request that sets a shop to a
                            // non-Using state also marks it deleted.
                            shopUpdate.IsDelete = shopUpdate.State == (int) ShopStateEnum.Using ? 0 : 1;
                        }
                        else
                        {
                            return new ToResultJson(0, "130106");
                        }
                        break;
                    //统一延迟时间
                    case (int)OptTypeEnum.UpdateShopDalayTime:
                        if (shopManagerUpdateDto.ExpirationTime.HasValue)
                        {
                            // For this operation ExpirationTime carries a day count rather than a
                            // date. It is turned into an int through its text, so a value outside
                            // the int range makes Parse throw and ends in the catch with 009901.
                            var dayCountTime = int.Parse(shopManagerUpdateDto.ExpirationTime.Value.ToString());
                            return new ShopInfoService(_WorkContext).UpdateAllExpTime(dayCountTime);
                        }
                        else
                        {
                            return new ToResultJson(0, "130104");
                        }
                    case (int)OptTypeEnum.InitShopOil:
                        // The service's own result is returned, and the shop Update below is
                        // skipped.
                        return new ShopInfoService(_WorkContext).InitShopOli();
                }
                   
                // Only the operations that broke out of the switch reach this point. Update
                // receives the copied shop with the one changed group of fields.
                return new ShopInfoService(_WorkContext).Update(shopUpdate);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("更新门店信息UpdateShop接口错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 更新门店信息 批量开关店
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson UpdateShopList([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];
                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                string shopStr = string.Empty;
                // ShopList must be present, but an empty value is not rejected here. It goes on to
                // deserialization.
                if (!paramList.TryGetValue("ShopList", out shopStr))
                {
                    return new ToResultJson(0, "130102", "缺少参数：门店编号");
                }

                // The JSON list is parsed before the company is checked. Malformed JSON therefore
                // throws and returns 009901, even for an unknown company.
                var shopUpdate = JsonConvert.DeserializeObject<List<ShopDelayTime>>(shopStr);
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }
                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }
                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }
                    BuildWorkContext(compInfo);
                }

                // The service applies the whole list and builds the response.
                return new ShopInfoService(_WorkContext).UpdateShopList(shopUpdate);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("更新门店信息UpdateShop接口错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 删除门店
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson DeleteShop([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];
                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                string shopList = string.Empty;
                if (!paramList.TryGetValue("ShopList", out shopList))
                {
                    return new ToResultJson(0, "130102", "缺少参数：门店编号");
                }
                List<ShopDelayTime> vipCardList = new List<ShopDelayTime>();
                // The list is parsed from the ShopList JSON into ShopDelayTime items, which
                // DeleteShop takes as the shops to remove. Malformed JSON ends in the catch.
                vipCardList = JsonConvert.DeserializeObject<List<ShopDelayTime>>(shopList);
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }


                // The service receives the parsed list as it stands and decides the per-shop
                // outcome.
                return new ShopInfoService(_WorkContext).DeleteShop(vipCardList);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("批量删除门店DeleteShop接口错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }



        /// <summary>
        /// 批量关闭/开启门店
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson BatchUpdateCompShop([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>) Request.Properties["ApiActionParameters"];
                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }

                string shopList = string.Empty;
                if (!paramList.TryGetValue("ShopList", out shopList))
                {
                    return new ToResultJson(0, "130102", "缺少参数：门店编号");
                }

                // Each entry of the ShopList JSON becomes a BatchOpenStorShopInfoDto. Parsing
                // happens before the company checks, so bad JSON returns 009901 first.
                var batchOpenStorShopInfoLists = JsonConvert.DeserializeObject<List<BatchOpenStorShopInfoDto>>(shopList);
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }


                // The open or close of each listed shop is left to the service, whose response is
                // returned directly.
                return new ShopInfoService(_WorkContext).BatchUpdateCompShop(batchOpenStorShopInfoLists);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("批量关闭开启门店BatcUpdateCompShop接口错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 客服列表缓存刷新
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson ClearCustomerCache([FromBody] string param_style)
        {
            try
            {
                // This action runs no company check and builds no context.
                IDictionary<string, string> paramList = (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

              

                // 清除缓存
                new CompService().RemoveCustomerCacheList();

                // A fixed success is returned once the cache call completes without throwing.
                return new ToResultJson(1, "000000", "操作成功");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("客服缓存刷新（ClearCustomerCache）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        /// <summary>
        /// 构建上下文
        /// </summary>
        /// <returns></returns>
        private void BuildWorkContext(CompInfo compInfo)
        {
            // A fresh context replaces any earlier one, so no field of a previous tenant survives.
            // The first four values describe the current HTTP request and are read through
            // WebHelper.
            _WorkContext = new ChainWorkContext();
            _WorkContext.IsHttpAjax = WebHelper.IsAjax();
            _WorkContext.IP = WebHelper.GetIP();
            _WorkContext.Url = WebHelper.GetUrl();
            _WorkContext.UrlReferrer = WebHelper.GetUrlReferrer();

            /* 租户信息 */
            _WorkContext.CompID = compInfo.ID;
            _WorkContext.CompCode = compInfo.CompCode;
            _WorkContext.CompName = compInfo.CompName;
            _WorkContext.State = compInfo.State;
            _WorkContext.SystemType = compInfo.SystemType;
            _WorkContext.ExpiryAt = compInfo.ExpiryAt;
            _WorkContext.CustomSkin = compInfo.CustomSkin;
            _WorkContext.VersionType = compInfo.VersionType;
            _WorkContext.CompUserNum = compInfo.UserNum; // 允许用户数量
            _WorkContext.DBServerID = compInfo.DBServerID; // 数据库服务器ID
            // The agent tag copied here is what GetAllShopList compares with "luck" to choose
            // between the full and the filtered shop list.
            _WorkContext.AgentTag = compInfo.AgentTag; // 当前租户的代理商标识
            // 主数据库链接字符串
            _WorkContext.ConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID,
                SecureHelper.DecryptConnectionString(compInfo.DbInfo));
            // Each of the four stored database settings is decrypted and combined with the
            // company's DBServerID into a MySQL connection string. This covers the main and log
            // databases, each with a write and a read variant. They must all be set before the
            // shop lookup below, which runs through this same context.
            _WorkContext.ReadConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.ReadDbInfo));
            // 日志数据库链接字符串
            _WorkContext.LogConnectString =
                DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID,
                    SecureHelper.DecryptConnectionString(compInfo.LogDbInfo));
            _WorkContext.ReadLogConnectString = DBConnectionStrings.GetConnectionStringByMySQL(compInfo.DBServerID, SecureHelper.DecryptConnectionString(compInfo.ReadLogDbInfo));
            /* 租户信息 */

            if (_WorkContext.CompID > 0)
            {
                // For a company ID above zero, the shop list is taken including closed shops, and
                // the first shop flagged IsMasterShop == 1 is used. If there is none, the shop and
                // user fields stay unset.
                var shopInfo = new ShopInfoService(_WorkContext).GetAllIncludeClose(true).FirstOrDefault(p => p.IsMasterShop == 1);
                if (shopInfo != null)
                {
                    // The master shop serves both as the master shop ID and as the current shop
                    // for every service call made with this context.
                    _WorkContext.MShopID = shopInfo.Id;
                    _WorkContext.ShopID = shopInfo.Id;
                    _WorkContext.ShopName = shopInfo.ShopName;

                    var masterService = new MasterService(_WorkContext);
                    // The super master's role, ID, account and name make up the acting user. The
                    // OnlineUser receives a new random GuidSession each time the context is built.
                    var masterInfo = masterService.GetSupperMaster();
                    _WorkContext.RoleID = masterInfo.RoleId;
                    _WorkContext.UID = masterInfo.Id;
                    _WorkContext.UserCode = masterInfo.UserAccount;
                    _WorkContext.UserName = masterInfo.UserName;
                    _WorkContext.User = new OnlineUser()
                    {
                        CompID = _WorkContext.CompID,
                        CreateTime = DateTime.Now,
                        GuidSession = Guid.NewGuid().ToString(),
                        UID = _WorkContext.UID
                    };
                }
            }
        }

        /// <summary>
        /// 企业-关闭分期付款
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson CompCloseFenQiPayMent([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                string compCode = string.Empty;
                if (!paramList.TryGetValue("CompCode", out compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                if (string.IsNullOrEmpty(compCode))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业号");
                }
                // Apart from the company checks, this action needs only CompCode, which is
                // validated the same way as in the shop actions.
                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    var compInfo = compService.RefreshCompInfoByCode(compCode.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }

                var sysArgumentService = new SysArgumentService(_WorkContext);

                // Turning off the installment payment option is left to the argument service, and
                // its response is returned directly.
                return  sysArgumentService.CompCloseFenQiPayMent();
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("企业关闭花呗分期支付方式接口（CompCloseFenQiPayMent）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 获取商品列表带分页
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        [HttpPost]
        [Anonymous]
        public ToResultJson GetComGoodsListPage([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                // This action identifies the company by a numeric CompID rather than by a company
                // code, and an absent or empty value returns 100013.
                string compId = string.Empty;
                if (!paramList.TryGetValue("CompID", out compId))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业Id");
                }

                if (string.IsNullOrEmpty(compId))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业Id");
                }

                //门店分页
                string pageIndex = string.Empty;
                string pageSize = string.Empty;
                if (!paramList.TryGetValue("Page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = "1";
                }

                if (!paramList.TryGetValue("Rows", out pageSize) || string.IsNullOrEmpty(pageSize))
                {
                    pageSize = "20";
                }

                int page = 0;
                int rows = 20;
                if (!int.TryParse(pageIndex, out page))
                {
                    return new ToResultJson(0, "990001");
                }

                if (!int.TryParse(pageSize, out rows))
                {
                    return new ToResultJson(0, "990002");
                }

                if (page <= 0)
                {
                    page = 1;
                }

                if (rows <= 0)
                {
                    rows = 20;
                }

                if (_WorkContext == null)
                {
                    var compService = new CompService();
                    // The company is looked up by ID. A CompID that is not a number makes
                    // Convert.ToInt32 throw and returns 009901, unlike the paging values, which
                    // have their own codes. The status checks after the lookup match the
                    // code-based actions.
                    var compInfo = compService.GetCompInfoByID(Convert.ToInt32(compId));
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    BuildWorkContext(compInfo);
                }

                int totalRecords = 0;
                // The company ID is passed to the goods service as the original string, together
                // with the clamped page and row values, and totalRecords receives the count across
                // all pages.
                var list = new GoodsInfoService(_WorkContext)
                    .GetComGoodsListPage(page, rows, compId, out totalRecords);

                var goodsInfoDtoList = new List<CompGoodsInfoDto>();
                foreach (var goodsInfo in list)
                {
                    // Only the listed goods fields, including the type and class names, are copied
                    // into the returned DTO.
                    goodsInfoDtoList.Add(new CompGoodsInfoDto()
                    {
                        Id = goodsInfo.Id,
                        GoodsName = goodsInfo.GoodsName,
                        GoodsType = goodsInfo.GoodsType,
                        SpecsType = goodsInfo.SpecsType,
                        IsWeighable = goodsInfo.IsWeighable,
                        GoodsTypeName = goodsInfo.GoodsTypeName,
                        ClassName = goodsInfo.ClassName
                    });
                }

                return new ToResultJson(1, "000000")
                {
                    data = new
                    {
                        TotallRecord = totalRecords, //查询数据总条数
                        List = goodsInfoDtoList // 每页的数据集合
                    }
                };
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("门店列表接口（GetComGoodsListPage）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 清除企业增值服务缓存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson RemoveCompAddValuesCache([FromBody] string param_style)
        {
            try
            {
                IDictionary<string, string> paramList =
                    (IDictionary<string, string>)Request.Properties["ApiActionParameters"];

                // The company ID is read as text and handed to the cache removal without a company
                // lookup or status check.
                paramList.TryGetValue("CompID", out string compID);
                if (string.IsNullOrEmpty(compID))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业ID");
                }

                if (string.IsNullOrEmpty(compID))
                {
                    return new ToResultJson(0, "100013", "缺少参数：企业ID");
                }

                // The company's value-added service cache entry is removed through CompService,
                // and success is returned once the call completes.
                new CompService().RemoveGetCompValueServiceCacheList(compID);

                return new ToResultJson(1, "000000");
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("清除企业增值服务缓存（RemoveCompAddValuesCache）错误：{0}", ex.Message), ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 修改登录二维码扫码状态
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        [Anonymous]
        public ToResultJson EditLoginQrCodeState([FromBody] string param_style)
        {
            // The DTO is declared outside the try so that the catch can log it. If the conversion
            // itself threw, it is logged as null.
            EditLoginQrCodeStateDto editLoginQrCodeStateDto = null;
            try
            {
                editLoginQrCodeStateDto = ((IDictionary<string, string>)Request.Properties["ApiActionParameters"])
                    .ConvertToEntity<EditLoginQrCodeStateDto>();

                // The token names the cache entry that holds the QR code's login state, so a
                // request without it is rejected at once.
                if (string.IsNullOrEmpty(editLoginQrCodeStateDto.Token))
                {
                    return new ToResultJson(0, "009901", "二维码唯一标识不能为空");
                }

                LoginQrCodeDto loginQrCodeDto = null;
                // The state lives in the shared cache under this global key per token. Every state
                // change on a token reads and rewrites the same entry.
                string key = $"global:LoginQrCodeToken:{editLoginQrCodeStateDto.Token}";

                if (LuckCache.CacheInstance.StringExist(key))
                {
                    var cacheValue = LuckCache.CacheInstance.StringGet(key);
                    if (!string.IsNullOrWhiteSpace(cacheValue))
                    {
                        loginQrCodeDto = JsonConvert.DeserializeObject<LoginQrCodeDto>(cacheValue);
                    }
                }

                // A missing entry, a blank value, or one that has already expired from the cache
                // all count as an expired code and return 009904.
                if (loginQrCodeDto == null)
                {
                    return new ToResultJson(0, "009904", "二维码已失效,请重新扫码");
                }

                // Confirm and Cancel are final states. Once either is stored, any further request
                // on the token returns 009904.
                if (loginQrCodeDto.State == (int)LoginQrCodeState.Confirm || loginQrCodeDto.State == (int)LoginQrCodeState.Cancel)
                {
                    return new ToResultJson(0, "009904", "二维码已失效,请重新扫码");
                }

                // Requesting None is accepted only while the stored state is not above 0, so a
                // code cannot be reset once it has moved on.
                if (editLoginQrCodeStateDto.State == (int)LoginQrCodeState.None && loginQrCodeDto.State > 0)
                {
                    return new ToResultJson(0, "009904", "二维码已失效,请重新扫码");
                }

                // A second Scan on a code already in the Scan state is refused. For example, the
                // first Scan stores Scan, and a repeat Scan returns 009904, while a later Confirm
                // passes these checks.
                if (editLoginQrCodeStateDto.State == (int)LoginQrCodeState.Scan && loginQrCodeDto.State == (int)LoginQrCodeState.Scan)
                {
                    return new ToResultJson(0, "009904", "二维码已失效,请重新扫码");
                }

                // The stored record is replaced, not merged. For any requested state other than
                // Scan, it keeps only the new state, with an empty company code and master
                // account.
                loginQrCodeDto = new LoginQrCodeDto() { State = editLoginQrCodeStateDto.State , CompCode = string.Empty , MasterAccount = string.Empty};
                //扫码成功
                if (editLoginQrCodeStateDto.State == (int)LoginQrCodeState.Scan)
                {
                    //检验商户编号
                    if (string.IsNullOrWhiteSpace(editLoginQrCodeStateDto.CustomerNum))
                    {
                        return new ToResultJson(0, "009901", "商户编号不能为空");
                    }
                    //获取操作员信息
          

                    var compService = new CompService();
                    // For a scan, the customer number is treated as the company code and goes
                    // through the same ordered status checks as the other actions.
                    var compInfo = compService.RefreshCompInfoByCode(editLoginQrCodeStateDto.CustomerNum.Trim());
                    if (compInfo == null || compInfo.SystemType != 3 || compInfo.CompStatus == 0)
                    {
                        return new ToResultJson(0, "100001");
                    }

                    if (compInfo.DbState != 0)
                    {
                        return new ToResultJson(0, "000004");
                    }

                    if (compInfo.CompStatus != 1)
                    {
                        return new ToResultJson(0, "100002");
                    }

                    // Here the context is always rebuilt for the scanned company, whether or not
                    // _WorkContext was already set, and the company code stored with the QR code
                    // is read from it.
                    BuildWorkContext(compInfo);
                    loginQrCodeDto.CompCode = _WorkContext.CompCode;
                    //检验商户操作员
                    if (string.IsNullOrWhiteSpace(editLoginQrCodeStateDto.ShopNum))
                    {
                        // Without a shop number, the company's super master account is used. With
                        // one, the operator bound to that shop number is required, and a missing
                        // operator returns 009901 with its own message.
                        var masterInfo = new MasterService(_WorkContext).GetSupperMaster();
                        if (masterInfo == null)
                        {
                            return new ToResultJson(0, "009901", "未查询到对应的操作员信息");
                        }
                        loginQrCodeDto.MasterAccount = masterInfo.UserAccount;
                    }
                    else
                    {
                        var masterInfo = new MasterService(_WorkContext).GetByShopNum(editLoginQrCodeStateDto.ShopNum);
                        if (masterInfo == null)
                        {
                            return new ToResultJson(0, "009901", "当前门店编号未查询到有绑定对应的操作员信息");
                        }
                        loginQrCodeDto.MasterAccount = masterInfo.UserAccount;
                    }
                }

                // The updated record is written back with an absolute expiry ten minutes from now.
                // Each accepted state change therefore renews the code's lifetime.
                LuckCache.CacheInstance.StringSet(key, JsonConvert.SerializeObject(loginQrCodeDto), DateTime.Now.AddMinutes(10));

                return new ToResultJson(1, "000000", "操作成功");
            }
            catch (Exception ex)
            {
                // The log records the serialized input DTO together with the exception, which
                // helps trace which token and state failed.
                LoggerHelper.Error($"修改登录二维码扫码状态异常：\n{JsonConvert.SerializeObject(editLoginQrCodeStateDto)}", ex);
                return new ToResultJson(0, "009901");
            }
        }
    }
}
