/*
 * Web API actions for a restaurant ordering applet, built the same way. Each action stores the
 * ChainWorkContext from the request properties in the shared _WorkContext field. It then
 * deserializes the JSON parameter string kept under "ApiActionParameters", ignores the param_style
 * body argument, calls a service class and returns a ToResultJson. The actions cover time slots,
 * home statistics, the two ordering configuration records (Pattern 1 and Pattern 0), printing and
 * calling equipment, table codes with generated QR images, and order listing, status changes,
 * refund, calling and printing. The private CreateaQrcode reads _WorkContext, so only an action
 * that has already set that field may call it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO.Report;
using Newtonsoft.Json;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 查询时段
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindReservationTimeLimitInfo([FromBody] String param_style)
        {
            // The context comes from the request properties, where it must already be stored. A
            // null value ends the request with status 0 and code 009901, the same code the other
            // actions use when input is missing or can't be read.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string projectID = string.Empty;
            // TryGetValue sets the out variable to null when the key is missing, so projectID can
            // reach the service as null despite its empty-string start value.
            Parameter.TryGetValue("ProjectID", out projectID);
            string techID = string.Empty;
            // The key read here is "TecID", and it fills techID.
            Parameter.TryGetValue("TecID", out techID);

            try
            {
                return new ReservationOrderService(_WorkContext).FindReservationTimeLimitInfo(projectID, techID, 0);
            }
            catch (Exception ex)
            {

                // Any failure in the service becomes a CustomValidException with code 009901. The
                // exception carries ex.InnerException, not the caught exception itself.
                throw new Filters.CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");

            }

        }

        /// <summary>
        /// 查询首页统计数据
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantAppletHomeInfo([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();
            Luck.Garvetra.DTO.DailyStatementStatisticsSearchDto param = null;
            try
            {
                // Every step from here to the service call sits inside the try. Bad JSON, an
                // unparsable date or a service error all fall to the catch and return 009901.
                param = (Luck.Garvetra.DTO.DailyStatementStatisticsSearchDto)JsonConvert.DeserializeObject(stringJson, typeof(Luck.Garvetra.DTO.DailyStatementStatisticsSearchDto));
                if (param == null)
                {
                    return new ToResultJson(0, "009901");
                }
                // Default range is the whole current day: sd is today at midnight and ed is one
                // second before the next midnight, i.e. 23:59:59.
                DateTime sd = DateTime.Now.Date;
                DateTime ed = DateTime.Now.Date.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(param._SD))
                {
                    // DateTime.Parse uses the server's current culture. A string it can't read
                    // throws, and the catch below turns that into 009901.
                    sd = DateTime.Parse(param._SD);
                }
                if (!string.IsNullOrEmpty(param._ED))
                {
                    ed = DateTime.Parse(param._ED);
                }

                //如果是总门店访问 ，以当前选定门店为查询
                if (_WorkContext.MShopID != _WorkContext.ShopID)
                {
                    param.shopId = _WorkContext.ShopID;
                }

                var dto = new DataStatisticsService(_WorkContext).GetRestaurantAppletHomeInfo(sd, ed, param.shopId, param.userId);
                return new ToResultJson(1, "000000", "操作成功", dto);
            }
            catch
            {
                // The exception is swallowed, so the caller only sees code 009901 with no detail.
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取点餐配置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantConfig([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();
            Dictionary<string, string> _param = JsonConvert.DeserializeObject<Dictionary<string, string>>(stringJson);

            var list = new RestaurantConfigService(_WorkContext).GetAllList();

            // If the service returns no records, both sections come back as empty RestaurantConfig
            // objects.
            RestaurantConfig deskConfig = new RestaurantConfig();
            RestaurantConfig callingConfig = new RestaurantConfig();

            if (list != null && list.Any())
            {
                // FirstOrDefault yields null when no record has that Pattern. So with a non-empty
                // list that lacks one pattern, the matching section is null in the response rather
                // than an empty object.
                deskConfig = list.FirstOrDefault(it => it.Pattern == 1);

                callingConfig = list.FirstOrDefault(it => it.Pattern == 0);
            }

            return new ToResultJson(1, "000000", "操作成功", new
            {
                desk = deskConfig,
                calling = callingConfig
            });
        }


        /// <summary>
        /// 保存点餐配置
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveRestaurantConfig([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();
            var param = JsonConvert.DeserializeObject<RestaurantConfigDtos>(stringJson);
            if (param == null)
            {
                return new ToResultJson(0, "009901");
            }

            // A missing section is filled with a DTO that has only Pattern set, so both Add calls
            // below always run, Pattern 1 for desk and Pattern 0 for calling.
            if (param.Desk == null)
            {
                param.Desk = new RestaurantConfigDto()
                {
                    Pattern = 1
                };
            }
            if (param.Calling == null)
            {
                param.Calling = new RestaurantConfigDto()
                {
                    Pattern = 0
                };
            }

            // Desk is saved first. Calling is saved only when the desk result has status 1, and
            // its result replaces the desk result. If calling fails, the saved desk config stays
            // and the calling failure is returned.
            var result = new RestaurantConfigService(_WorkContext).Add(param.Desk);
            if (result.status == 1)
            {
                result = new RestaurantConfigService(_WorkContext).Add(param.Calling);
            }
            return result;
        }

        /// <summary>
        /// 获取店机设备品牌列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [Anonymous]
        [HttpPost]
        public ToResultJson GetRestaurantEquipmentBrand([FromBody] String param_style)
        {
            // Marked Anonymous, so no work context is read. Each setting is a comma-separated
            // list: "a,b" gives ["a","b"], and an empty or missing setting gives an array holding
            // one empty string.
            string[] PrintEquipmentBrand = Configs.AppSettingsValue("RestaurantEquipmentBrandForPrint", "").Split(',');

            string[] CallEquipmentBrand = Configs.AppSettingsValue("RestaurantEquipmentBrandForCall", "").Split(',');
            return new ToResultJson(1, "000000", "操作成功", new
            {
                PrintEquipmentBrand = PrintEquipmentBrand,
                CallEquipmentBrand = CallEquipmentBrand
            });
        }

        /// <summary>
        /// 获取设备列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantEquipment([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();

            var _param = JsonConvert.DeserializeObject<Dictionary<string, string>>(stringJson);

            var repository = new RestaurantEquipmentService(_WorkContext);

            // Missing or empty results are replaced by a new list, so the two inserts below always
            // have a list to work on.
            var list = repository.GetAllList();
            if (list == null || !list.Any())
            {
                list = new List<RestaurantEquipment>();
            }
            // Two fixed "current device" entries are added to the returned list only and are not
            // saved. Because both inserts go to index 0, the final order is Id 100000 (Classify
            // 2), then Id 100001 (Classify 1), then the stored equipment.
            list.Insert(0, new RestaurantEquipment() { Id = "100001", Brand = "当前设备", Classify = 1, Number = "dangqianshebei1", Name = "当前设备" });
            list.Insert(0, new RestaurantEquipment() { Id = "100000", Brand = "当前设备", Classify = 2, Number = "dangqianshebei", Name = "当前设备" });

            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 保存设备
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveRestaurantEquipment([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();

            var param = JsonConvert.DeserializeObject<RestaurantEquipmentDto>(stringJson);
            if (param == null)
            {
                return new ToResultJson(0, "009901");
            }
            // For a brand whose name contains "飞鹅", Number must contain "|" and take the form
            // SN|KEY given in the error message. Other brands are not checked.
            if (param.Brand.Contains("飞鹅") && !param.Number.Contains("|"))
            {
                return new ToResultJson(0, "009901", "飞鹅设备格式为SN|KEY");
            }

            var repository = new RestaurantEquipmentService(_WorkContext);
            ToResultJson result = new ToResultJson();
            // An empty Id means a new device and goes to Add. Any other Id goes to Update.
            if (string.IsNullOrEmpty(param.Id))
            {
                result = repository.Add(param);
            }
            else
            {
                result = repository.Update(param);
            }

            return result;
        }

        /// <summary>
        /// 删除设备
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelRestaurantEquipment([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            // A missing or empty Id returns 990003 before any service is created.
            if (!Parameter.TryGetValue("Id", out Id) || String.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            }

            var repository = new RestaurantEquipmentService(_WorkContext);

            return repository.Del(Id);
        }

        /// <summary>
        /// 获取房台码详情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantCodes([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            if (!Parameter.TryGetValue("Id", out Id) || String.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            }

            var repository = new RestaurantCodesService(_WorkContext);

            // All codes are loaded and searched in memory. When no code matches Id, Find gives
            // null and the response is still status 1 with null data.
            var model = repository.GetAllList().Find(it => it.Id == Id);

            return new ToResultJson(1, "000000", "操作成功", model);
        }

        /// <summary>
        /// 获取房台列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantCodesList([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Pattern = string.Empty;
            // Pattern is required. The string is converted with ToInt and compared against each
            // code's Pattern.
            if (!Parameter.TryGetValue("Pattern", out Pattern) || String.IsNullOrEmpty(Pattern))
            {
                return new ToResultJson(0, "990003");
            }
            int PatternInt = Pattern.ToInt();

            var repository = new RestaurantCodesService(_WorkContext);

            var list = repository.GetAllList().Where(it => it.Pattern == PatternInt).ToList();

            var configService = new RestaurantConfigService(_WorkContext);
            var configList = configService.GetAllList();

            // Side effect of this read: when no ordering config exists at all, two defaults are
            // created, Pattern 0 and Pattern 1, each with AutoReceive and AutoReceivePrint set to
            // 1. The code list returned does not depend on this step.
            if (configList == null || !configList.Any())
            {
                configService.Add(new Luck.Garvetra.DTO.Restaurant.RestaurantConfigDto()
                {
                    Pattern = 0,
                    AutoReceive = 1,
                    AutoReceivePrint = 1
                });

                configService.Add(new Luck.Garvetra.DTO.Restaurant.RestaurantConfigDto()
                {
                    Pattern = 1,
                    AutoReceive = 1,
                    AutoReceivePrint = 1
                });
            }

            return new ToResultJson(1, "000000", "操作成功", list);
        }

        /// <summary>
        /// 保存房台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveRestaurantCodes([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();

            var param = JsonConvert.DeserializeObject<RestaurantCodesDto>(stringJson);
            if (param == null)
            {
                return new ToResultJson(0, "009901");
            }
            var repository = new RestaurantCodesService(_WorkContext);
            ToResultJson result = new ToResultJson();

            V8RestaurantCodesDto model = new V8RestaurantCodesDto();
            // With no name given, a name is generated from the current code count. The loop
            // increments first, so with 7 existing codes the first candidate is built from 8. It
            // keeps counting until ExistsName reports no clash for this Id.
            if (String.IsNullOrWhiteSpace(param.Name))
            {
                int count = repository.GetAllList().Count();
                param.Name = count.PushZero(3);
                do
                {
                    count++;
                    param.Name = count.PushZero(3);
                } while (repository.ExistsName(param.Name, param.Id));
            }
            // Only Pattern 1 codes must have unique names, checked while excluding the record's
            // own Id. Other patterns may repeat names.
            if (param.Pattern == 1)
            {
                if (repository.ExistsName(param.Name, param.Id))
                {
                    return new ToResultJson(0, "009901", "房台码已存在");
                }
            }
            // With no Number, a fresh GUID without dashes (32 hex characters) becomes the code,
            // and the record is marked Classify 1. A supplied Number leaves Classify at its
            // default.
            if (String.IsNullOrWhiteSpace(param.Number))
            {
                param.Number = Guid.NewGuid().ToString().Replace("-", "");
                model.Classify = 1;
            }
            // The Number becomes the Id of the record written through OptV8RestaurantCodes, and
            // the code that CreateaQrcode places in the QR link.
            model.Id = param.Number;
            model.CompCode = _WorkContext.CompCode;
            model.ShopId = _WorkContext.ShopID;
            // DeskNo is set only for Pattern 1, so it carries the unique table name checked above.
            if (param.Pattern == 1)
            {
                model.DeskNo = param.Name;
            }
            // The code must contain only ASCII letters and digits, with at least one character. A
            // generated GUID always passes. This check runs before anything is written.
            string strRegex = @"^[A-Za-z0-9]+$";
            Regex re = new Regex(strRegex);

            if (!re.IsMatch(model.Id))
            {
                return new ToResultJson(0, "009901", "二维码数据格式不正确");
            }

            // A new record (no Id) is refused when the record already stored for this Number has a
            // ShopId, meaning the code is bound to a shop. Otherwise the QR image is made, its URL
            // is stored on the DTO, the code is added, and the record is then written through
            // OptV8RestaurantCodes.
            if (string.IsNullOrEmpty(param.Id))
            {
                var v = repository.GetV8RestaurantCodes(model.Id);
                if (v != null && !string.IsNullOrWhiteSpace(v.ShopId))
                {
                    return new ToResultJson(0, "009901", "该二维码已绑定过");
                }

                param.Qrcode = CreateaQrcode(param.Name, param.Number);
                result = repository.Add(param);
                repository.OptV8RestaurantCodes(model);
            }
            else
            {
                bool isChange = false;
                // Update reports through isChange whether anything changed. Only then are the QR
                // image and the record written again.
                result = repository.Update(param, out isChange);
                if (isChange)
                {
                    // The image is generated and stored again here, but the returned URL is not
                    // assigned to param.Qrcode.
                    CreateaQrcode(param.Name, param.Number);

                    repository.OptV8RestaurantCodes(model);
                }
            }
            return result;
        }

        /// <summary>
        /// 生成房台码
        /// </summary>
        /// <param name="name"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        private string CreateaQrcode(string name, string number)
        {
            // The default target is WeChatDomain + "/mp/restaurant?code=" + number. It uses
            // _WorkContext.CompID, so an action must have set the field first.
            string execute = Configs.AppSettingsValue("WeChatDomain", "") + "/mp/restaurant?code=" + number;

            var compServce = new CompService();

            var compModel = compServce.FindCompInfoByID(_WorkContext.CompID);
            // When the company has an agent account and that agent has an SProgramURL, the link
            // becomes SProgramURL + "?code=" + number. Otherwise the default stays.
            if (compModel != null && !string.IsNullOrEmpty(compModel.AgentAccount))
            {
                var model = compServce.GetAgentAppIdAndSecret(compModel.AgentAccount);
                if (model != null && !string.IsNullOrEmpty(model.SProgramURL))
                {
                    execute = model.SProgramURL + "?code=" + number;
                }
            }
            QRCoder.QRCodeGenerator QrGenerator = new QRCoder.QRCodeGenerator();
            // ECC level Q lets the code be read with about a quarter of it damaged, which leaves
            // room for the name icon drawn over the centre.
            QRCoder.QRCodeData QrCodeInfo = QrGenerator.CreateQrCode(execute, QRCoder.QRCodeGenerator.ECCLevel.Q);

            QRCoder.QRCode Qrcode = new QRCoder.QRCode(QrCodeInfo);

            System.Drawing.Bitmap icon = null;
            if (!string.IsNullOrWhiteSpace(name))
            {
                // A blank name leaves icon null, so the QR image is drawn without a centre icon.
                icon = name.TextToBitmap();
            }
            // QRCoder arguments: 15 pixels per module, black on white, the name icon sized at 15
            // percent of the image with a 6-pixel border, and quiet zones drawn.
            System.Drawing.Bitmap qrCodeImage = Qrcode.GetGraphic(15, System.Drawing.Color.Black, System.Drawing.Color.White, icon, 15, 6, true);

            //保存成图片
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            // The bitmap is encoded as JPEG into memory. The stream is rewound to position 0 so
            // the whole encoded image can be copied into the byte array.
            qrCodeImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            byte[] bytes = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(bytes, 0, (int)ms.Length);
            ms.Close();

            // The bytes are stored under the name ShopID_number.jpg for the company. The
            // ImageDomain setting is prefixed to the returned path to form the URL.
            return Configs.AppSettingsValue("ImageDomain", "") + LuckObjectStorage.ObjectStorageInstance.GetOtherUrl(_WorkContext.CompID, _WorkContext.ShopID + "_" + number + ".jpg", bytes);
        }

        /// <summary>
        /// 删除房台
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DelRestaurantCodes([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            if (!Parameter.TryGetValue("Id", out Id) || String.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            }

            var repository = new RestaurantCodesService(_WorkContext);
            string Number = "";
            // Del returns the deleted record's Number through its out parameter. The matching
            // record is removed through DelV8RestaurantCodes only when that Number is not blank.
            var result = repository.Del(Id, out Number);
            if (!string.IsNullOrWhiteSpace(Number))
            {
                repository.DelV8RestaurantCodes(Number);
            }
            return result;
        }

        /// <summary>
        /// 获取订单列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantOrderLogPage([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();

            var param = JsonConvert.DeserializeObject<SearchRestaurantOrderLogPageDto>(stringJson);

            // The deserialized search DTO goes to the service without a null check here.
            return new RestaurantOrderDetailService(_WorkContext).GetRestaurantOrderLogPage(param);
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetRestaurantOrderDetail([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderId = string.Empty;
            if (!Parameter.TryGetValue("OrderId", out OrderId) || String.IsNullOrEmpty(OrderId))
            {
                return new ToResultJson(0, "990003");
            }

            // OrderId is required; the service's result is returned as it stands.
            var result = new OrderLogService(_WorkContext).GetRestaurantOrder(OrderId);

            return result;
        }

        /// <summary>
        /// 接单操作
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RestaurantOrderForRestaurantStatus([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderId = string.Empty;
            if (!Parameter.TryGetValue("OrderId", out OrderId) || String.IsNullOrEmpty(OrderId))
            {
                return new ToResultJson(0, "990003");
            }
            string OptType = string.Empty;
            // Both OrderId and OptType are required. A missing value returns 990003 before the
            // order is touched.
            if (!Parameter.TryGetValue("OptType", out OptType) || String.IsNullOrEmpty(OptType))
            {
                return new ToResultJson(0, "990003");
            }

            RestaurantOrderLog restaurantOrderLog = new RestaurantOrderLog();

            // The out parameter replaces the empty RestaurantOrderLog made above with the order
            // the service acted on. Its Id is used for printing and calling.
            var result = new RestaurantOrderDetailService(_WorkContext).RestaurantOrderOptStatus(OrderId, OptType, out restaurantOrderLog);

            if (result.status == 1)
            {
                //获取配置
                var config = new RestaurantConfigService(_WorkContext).FindRestaurantConfigInfo(0);
                if (config != null)
                {
                    // OptType "1" with AutoReceivePrint 1 sends a kitchen print (type "0"), and
                    // the print result does not change the response. OptType "2" with CallNo 1
                    // calls the number, and the call result replaces the response. Any other
                    // OptType only changes status.
                    if (OptType == "1" && config.AutoReceivePrint == 1)
                    {
                        new RestaurantBackKitchenPrintService(_WorkContext).RestaurantBackKitchenPrint(restaurantOrderLog.Id, "0");//打印
                    }
                    if (OptType == "2" && config.CallNo == 1)
                    {
                        result = new MPRestaurantService(_WorkContext).RestaurantCallNo(restaurantOrderLog.Id);
                    }
                }
                else
                {
                    config = new RestaurantConfigService(_WorkContext).FindRestaurantConfigInfo(1);
                    if (config != null)
                    {
                        if (OptType == "1" && config.AutoReceivePrint == 1)
                        {
                            new RestaurantBackKitchenPrintService(_WorkContext).RestaurantBackKitchenPrint(restaurantOrderLog.Id, "0");//打印
                        }
                        if (OptType == "2" && config.CallNo == 1)
                        {
                            result = new MPRestaurantService(_WorkContext).RestaurantCallNo(restaurantOrderLog.Id);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 退单
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RestaurantOrderForRefund([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string stringJson = Request.Properties["ApiActionParameters"].ToString();

            var param = JsonConvert.DeserializeObject<RestaurantOrderRefundDto>(stringJson);

            // The refund call's outcome is not checked. Once it returns without throwing, the
            // response is always status 1.
            new RestaurantOrderDetailService(_WorkContext).RestaurantOrderRefund(param);
            return new ToResultJson(1, "000000", "操作成功");
        }

        /// <summary>
        /// 叫号
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RestaurantOrderForCall([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderId = string.Empty;
            if (!Parameter.TryGetValue("OrderId", out OrderId) || String.IsNullOrEmpty(OrderId))
            {
                // Unlike the other required-key checks, this one adds a message naming the missing
                // OrderId.
                return new ToResultJson(0, "990003", "OrderId不能为空");
            }
            var result = new MPRestaurantService(_WorkContext).RestaurantCallNo(OrderId);

            return result;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson RestaurantOrderForPrint([FromBody] String param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var Parameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string OrderId = string.Empty;
            string type = string.Empty;
            if (!Parameter.TryGetValue("OrderId", out OrderId) || String.IsNullOrEmpty(OrderId))
            {
                return new ToResultJson(0, "990003");
            }
            // type is optional; when missing it reaches the print service as null. Per the note,
            // "0" is a kitchen print and "1" a cashier receipt.
            Parameter.TryGetValue("type", out type);//0 厨打 1 收银小票
            var result = new RestaurantBackKitchenPrintService(_WorkContext).RestaurantBackKitchenPrint(OrderId, type);

            return result;
        }
    }
}
