/*
 * Serves HTTP POST actions for cargo flow records, giveaway goods, goods flavor templates and
 * several background exports. Each action reads a ChainWorkContext and a JSON parameter string
 * from Request.Properties under "ApiWorkContext" and "ApiActionParameters"; the [FromBody]
 * param_style argument is never read. The context is stored in the shared _WorkContext field and
 * passed to a service object built fresh for each call, which does the real work. Results are
 * wrapped in ToResultJson with status 1 and code "000000" on success, or status 0 and a code
 * string on failure. The export actions first ask DoTaskLogService whether a task of the same
 * export type already exists and refuse to start another.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Application;
using Luck.Garvetra.API. Filters;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Http;


namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        #region 行情10

        #region 查询
        /// <summary>
        /// 获取表格行情
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCargoFlow([FromBody] string param_style)
        {
            // Overwrites the partial class's shared _WorkContext, which every service below
            // receives. A null context stops the call with code 009901 before any parameter is
            // touched.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The parameters arrive as a flat JSON object and become a string-to-string
            // dictionary, so key lookups are case sensitive: "Id" is found, "id" is not.
            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string Id = string.Empty;
            // A missing key and an empty value are both treated as no Id and return 990003.
            if (!PostData.TryGetValue("Id", out Id) || string.IsNullOrEmpty(Id))
            {
                return new ToResultJson(0, "990003");
            }
            string type = string.Empty;
            // "type" is optional; when the key is absent TryGetValue sets type to null, and that
            // null is passed on to GetModel.
            PostData.TryGetValue("type", out type);
            //返回数据
            return new CargoFlowService(_WorkContext).GetModel(Id, type);
        }
        #endregion

        #region 保存
        [HttpPost]
        public ToResultJson SaveCargoFlow([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The whole parameter JSON binds to CargoFlowInputDto, so a malformed body throws
                // here and is turned into 009901 by the catch below.
                CargoFlowInputDto searchDto = JsonConvert.DeserializeObject<CargoFlowInputDto>(Request.Properties["ApiActionParameters"].ToString());
                if (searchDto == null)
                {
                    return new ToResultJson(0, "009901", "缺少参数");
                }
                // An Id of "0", null or empty means a new record and goes to Create; any other
                // value, such as "125", goes to Update.
                if (searchDto.Id == "0" || string.IsNullOrEmpty(searchDto.Id))
                {
                    return new CargoFlowService(_WorkContext).Create(searchDto);
                }
                else
                {
                    return new CargoFlowService(_WorkContext).Update(searchDto);
                }
            }
            catch (Exception ex)
            {
                // Any exception, from parsing or from the service, becomes status 0 with code
                // 009901 and carries the message and the exception object in the result.
                return new ToResultJson(0, "009901", ex.Message, ex);
            }
        }
        #endregion

        #region 申请
        [HttpPost]
        public ToResultJson ApplyCargoFlow([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The same parse-and-catch pattern as SaveCargoFlow, but the body binds to
                // ApplyCargo and always goes to Apply, with no create/update split.
                ApplyCargo searchDto = JsonConvert.DeserializeObject<ApplyCargo>(Request.Properties["ApiActionParameters"].ToString());
                if (searchDto == null)
                {
                    return new ToResultJson(0, "009901", "缺少参数");
                }
                return new CargoFlowService(_WorkContext).Apply(searchDto);
            }
            catch (Exception ex)
            {
                return new ToResultJson(0, "009901", ex.Message, ex);
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// 分页获取
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetFormCargoPageList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // One dictionary feeds both the search form and the paging keys read below.
            CargoSearchForm searchDto = PostData.ConvertToEntity<CargoSearchForm>();

            string page = string.Empty;
            string rows = string.Empty;

            int pnum = 0;
            int prow = 0;

            //判断传入参数
            if (!PostData.TryGetValue("page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!PostData.TryGetValue("rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }

            // A non-numeric page such as "abc" returns 990001, and a bad rows value returns
            // 990002. Zero or negative numbers parse and are passed on unchanged.
            if (!int.TryParse(page, out pnum))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out prow))
            {
                return new ToResultJson(0, "990002");
            }

            int totalCount = 0;
            // The service reports the unpaged match count through the out parameter; it is
            // returned next to the page of rows so the caller can compute the page count.
            var list = new CargoFlowService(_WorkContext).GetFormListByPaged(pnum, prow, searchDto, out totalCount);

            ToResultJson result = new ToResultJson(1, "000000", "操作成功",
                new
                {
                    totalCount = totalCount,
                    list = list
                });
            return result;
        }


        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ExportCargo([FromBody] string param_style)
        {

            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            //解析参数
            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            // The dictionary is mapped onto CargoFlowSearchDto and the export result from the
            // service is returned as is, with no paging.
            CargoFlowSearchDto searchDto = PostData.ConvertToEntity<CargoFlowSearchDto>();
            //返回数据
            return new CargoFlowService(_WorkContext).Export(searchDto);

        }
        #endregion
        #endregion

        #region 赠品相关


        #region [库存管理、进销存管理 ]

        #region 赠品管理

        #region 查询



        /// <summary>
        /// 赠品分页列表  获取
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGiveawayListPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            string postJson = Request.Properties["ApiActionParameters"].ToString();
            GoodsGiveawaySearchDto searchDto = null;
            try
            {
                // Binding to the typed DTO fails with 009901 when the JSON does not fit
                // GoodsGiveawaySearchDto.
                searchDto = JsonConvert.DeserializeObject<GoodsGiveawaySearchDto>(postJson);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            // Paging values are read from the dictionary form of the DTO rather than from the raw
            // JSON, under the keys "Page" and "Rows".
            var param = searchDto.ConvertToDic();

            if (searchDto == null)
            {
                return new ToResultJson(0, "009901");
            }

            string page = string.Empty;
            string rows = string.Empty;

            int pnum = 0;
            int prow = 0;

            //判断传入参数
            if (!param.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!param.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }

            if (!int.TryParse(page, out pnum))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out prow))
            {
                return new ToResultJson(0, "990002");
            }

            int totalCount = 0;
            // In this service signature totalCount comes before the search DTO, unlike the cargo
            // list call.
            var list = new GoodsInfoService(_WorkContext).GetGiveawayListPage(pnum,prow, out totalCount, searchDto);

            ToResultJson result = new ToResultJson(1, "000000", "操作成功",
                new
                {
                    totalCount = totalCount,
                    list = list
                });

            return result;
        }



        /// <summary>
        /// 获取赠品信息列表  -查看详情使用
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        public ToResultJson FindGiveawayInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            // This action has no explicit verb attribute; the lookup needs only "GoodsID" and
            // returns the single giveaway record for that id.
            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string GoodsID = string.Empty;
            if (!PostData.TryGetValue("GoodsID", out GoodsID) || string.IsNullOrEmpty(GoodsID))
            {
                return new ToResultJson(0, "990003");
            }

            var model = new GoodsInfoService(_WorkContext).FindGiveawayInfo( GoodsID);
            // A null model from the service becomes 009905 with a not-found message instead of a
            // success carrying null.
            if (model == null)
            {
                return new ToResultJson(0, "009905", "赠品信息不存在");
            }
            else
            {
                return new ToResultJson(1, "000000", "操作成功", model);
            }
        }
        #endregion

        #region 保存
        [HttpPost]
        public ToResultJson SaveGiveawayInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }


            //解析数据
            string postJson = Request.Properties["ApiActionParameters"].ToString();

            GoodsGiveawayInfoDto model = null;
            try
            {
                // The body must bind to GoodsGiveawayInfoDto; a parse error returns 009901 without
                // detail.
                model = JsonConvert.DeserializeObject<GoodsGiveawayInfoDto>(postJson);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            model.ConvertToDic();
            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }

            // The pattern accepts only ASCII letters and digits up to 20 characters: "AB12"
            // passes, while "AB-12" or a 21-character code is rejected with 009904.
            Regex regex = new Regex("^[a-zA-Z0-9]{0,20}$");
            if (!regex.IsMatch(model.GoodsCode))
            {
                return new ToResultJson(0, "009904", "商品编码必须是字母,数字组成，输入长度1-20位字符");

            }
            Regex regexNameCode = new Regex("^[a-zA-Z0-9]{0,50}$");
            // NameCode is optional; it is checked only when non-empty, against the same character
            // rule with a 50-character limit.
            if (!string.IsNullOrEmpty(model.NameCode) && !regexNameCode.IsMatch(model.NameCode))
            {
                return new ToResultJson(0, "009904", "商品简码必须是字母,数字组成，输入长度1-50位字符");

            }

            // Zero is allowed as a reference purchase price; only negative values are rejected.
            if (model.XPrice < 0)
            {
                return new ToResultJson(0, "009904", "参考进价不能小于0");

            }

            // A blank or whitespace-only category counts as missing.
            if (string.IsNullOrWhiteSpace(model.GoodsClass))
            {
                return new ToResultJson(0, "009904", "赠品分类必须填写");
            }
            //新建操作
            if (string.IsNullOrEmpty(model.Id))
            {
                // Here only a null or empty Id creates; unlike the cargo save, an Id of "0" goes
                // to UpdateGiveawayInfo.
                return new GoodsInfoService(_WorkContext).CreateGiveawayInfo(model);
            }
            else //修改操作
            {
                return new GoodsInfoService(_WorkContext).UpdateGiveawayInfo(model);
            }

        }
        #endregion

        #region 上架下架
        /// <summary>
        /// 上架下架商品信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson ShelfGiveawayInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string GoodsID = string.Empty;
            string IsShelf = string.Empty;//是否上架
            // Both GoodsID and IsShelf are required; either missing or empty returns the same code
            // 990003.
            if (!PostData.TryGetValue("GoodsID", out GoodsID) || string.IsNullOrEmpty(GoodsID))
            {
                return new ToResultJson(0, "990003");
            }
            if (!PostData.TryGetValue("IsShelf", out IsShelf) || string.IsNullOrEmpty(IsShelf))
            {
                return new ToResultJson(0, "990003");
            }

            // IsShelf must be an integer string; Convert.ToInt32 throws FormatException for
            // anything else, and this action has no catch around it.
            return new GoodsInfoService(_WorkContext).ShelfGiveawayInfo(GoodsID, Convert.ToInt32(IsShelf));
        }
        #endregion


        #region 点击删除商品信息
        /// <summary>
        /// 根据ID  删除赠品信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteGiveawayInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string GoodsID = string.Empty;
            if (!PostData.TryGetValue("GoodsID", out GoodsID) || string.IsNullOrEmpty(GoodsID))
            {
                return new ToResultJson(0, "990003");
            }
            // Deletion is by GoodsID alone, and the service's result is returned unchanged.
            return new GoodsInfoService(_WorkContext).DeleteGiveawayInfo( GoodsID);
        }
        #endregion

        #endregion

        #region 赠品庫存报表

        #region 导出
        [HttpPost]
        public ToResultJson ExportGiveawayInfoReport_Plan()
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The running-task check happens before the parameters are parsed, so a second
                // request of the GiveawayInfoReport export type is refused while one exists.
                if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogType.Export, (int)DoTaskLog_ExportType.GiveawayInfoReport))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                GoodsGiveawaySearchDto searchDto = JsonConvert.DeserializeObject<GoodsGiveawaySearchDto>(Request.Properties["ApiActionParameters"].ToString());

                // Builds the report caption from the optional dates, each formatted as
                // yyyy年MM月dd日. Both dates give a "start - end" range, a single date is shown alone
                // whether it is the start or the end, and no dates give an export-time caption
                // with today's date.
                string timeRange = "";
                if (!string.IsNullOrWhiteSpace(searchDto.StartTime) && !string.IsNullOrWhiteSpace(searchDto.EndTime))
                {
                    timeRange = "时间范围：" + Convert.ToDateTime(searchDto.StartTime).ToString("yyyy年MM月dd日") + " - " + Convert.ToDateTime(searchDto.EndTime).ToString("yyyy年MM月dd日");
                }
                else if (!string.IsNullOrWhiteSpace(searchDto.StartTime))
                {
                    timeRange = "时间范围：" + Convert.ToDateTime(searchDto.StartTime).ToString("yyyy年MM月dd日");
                }
                else if (!string.IsNullOrWhiteSpace(searchDto.EndTime))
                {
                    timeRange = "时间范围：" + Convert.ToDateTime(searchDto.EndTime).ToString("yyyy年MM月dd日");
                }
                else
                {
                    timeRange = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
                }
                return new GoodsInfoService(_WorkContext).ExportGiveawayInfoReport_Plan(searchDto, timeRange);
            }
            catch (Exception e)
            {
                // Unlike most actions here, failures are thrown rather than returned; the new
                // exception carries the caught exception's InnerException, not the caught
                // exception itself, with code 009901.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }

        #endregion

        #endregion



        #endregion

        #endregion



        #region 药品规格管理相关

        #region 商品多规格
        /// <summary>
        /// 获取商品规格列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsFlavorListByGoodsID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The parameters only need "GoodsID"; the goods record is loaded first so its price
            // can be returned along with the flavor list.
            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            string GoodsID = string.Empty;
            if (!PostData.TryGetValue("GoodsID", out GoodsID) || string.IsNullOrEmpty(GoodsID))
            {
                return new ToResultJson(0, "990003", "商品ID不能为空");
            }
            try
            {
                GoodsInfo goodsInfo = new GoodsInfoService(_WorkContext).GetByID(GoodsID, false);
                // A null record or one whose Id is blank is treated as not found and returns
                // 009905.
                if (goodsInfo == null || string.IsNullOrWhiteSpace(goodsInfo.Id))
                {
                    return new ToResultJson(0, "009905", "商品信息不存在");
                }

                var list = new GoodsFlavorService(_WorkContext).GetGoodsFlavorListByGoodsID(goodsInfo.Id);
                // Price, special price and the special flag start from the goods record and are
                // passed by ref, so the shop-setting service can replace them. Only price and
                // specialPrice are read back; isSpecial is not used after the call.
                decimal price = goodsInfo.Price;
                int isSpecial = 1;
                decimal specialPrice = goodsInfo.Specials;

                new GoodsShopSettingService(_WorkContext).GetGoodsShopSettingInfoByShopID(goodsInfo.Id, null, goodsInfo.SellingPriceType, ref price, ref specialPrice, ref isSpecial, 1);

                // The adjusted values are written onto goodsInfo so the response shows the prices
                // after shop settings, not the stored base prices.
                goodsInfo.Price = price;
                goodsInfo.Specials = specialPrice;

                return new ToResultJson(1, "000000", "操作成功", new
                {
                    list = list,
                    goodsPrice = goodsInfo.Price,
                    specials = goodsInfo.Specials
                });
            }
            catch {
                // Any failure in lookup, listing or price adjustment returns 009901 with no
                // message.
                return new ToResultJson(0, "009901");
            }
        }
        #endregion


        #region 规格模板

        #region 查询

        /// <summary>
        /// 获取规格模板分页列表
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsFlavorTemplatePage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string SearchKey = string.Empty; //查询条件
            // SearchKey is optional and passed as null when absent.
            PostData.TryGetValue("SearchKey", out SearchKey);

            string page = string.Empty;
            string rows = string.Empty; ;
            // Template paging uses capitalised "Page" and "Rows", with the same defaults of 1 and
            // 20 as the other lists.
            if (!PostData.TryGetValue("Page", out page) || string.IsNullOrEmpty(page))
            {
                page = "1";
            }
            if (!PostData.TryGetValue("Rows", out rows) || string.IsNullOrEmpty(rows))
            {
                rows = "20";
            }
            int pnum = 0;
            int prow = 0;
            if (!int.TryParse(page, out pnum))
            {
                return new ToResultJson(0, "990001");
            }
            if (!int.TryParse(rows, out prow))
            {
                return new ToResultJson(0, "990002");
            }

            // Only the service call is guarded; paging errors have already returned their own
            // codes.
            try
            {
                int totalCount = 0;
                var list = new GoodsFlavorService(_WorkContext).GetGoodsFlavorTemplatePage(pnum, prow, SearchKey, out totalCount);

                ToResultJson result = new ToResultJson(1, "000000", "操作成功",
                    new
                    {
                        totalCount = totalCount,
                        list = list
                    });
                return result;
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }



        /// <summary>
        /// 获取规格模板详细模型
        /// </summary>
        [HttpPost]
        public ToResultJson FindGoodsFlavorTemplateInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string FlavorID = string.Empty;
            // FlavorID travels as a string but must hold an integer, because it is parsed to long
            // below.
            if (!PostData.TryGetValue("FlavorID", out FlavorID) || string.IsNullOrEmpty(FlavorID))
            {
                return new ToResultJson(0, "990003", "规格ID不能为空");
            }

            try
            {
                // long.Parse runs inside the try, so a non-numeric id such as "x1" returns 009901
                // instead of throwing out of the action.
                var model = new GoodsFlavorService(_WorkContext).FindGoodsFlavorTemplateInfo(long.Parse(FlavorID));
                return new ToResultJson(1, "000000", "操作成功", model);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }

        #endregion

        #region 保存


        /// <summary>
        /// 保存规格模板详细模型
        /// </summary>
        [HttpPost]
        public ToResultJson SaveGoodsFlavorTemplate([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            //解析数据
            string postJson = Request.Properties["ApiActionParameters"].ToString();
            GoodsFlavorDto model = null;
            try
            {
                // The body binds to GoodsFlavorDto; unlike the dictionary-based actions, nested
                // data such as ItemList comes through here.
                model = JsonConvert.DeserializeObject<GoodsFlavorDto>(postJson);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }

            if (model == null)
            {
                return new ToResultJson(0, "009901");
            }
            // A template needs a non-blank name and at least one value item; a null list and an
            // empty list are both rejected with 009904.
            if (string.IsNullOrWhiteSpace(model.FlavorName))
            {
                return new ToResultJson(0, "009904", "规格名称不能为空");

            }
            if (model.ItemList == null || !model.ItemList.Any())
            {
                return new ToResultJson(0, "009904", "规格值数据不能为空");

            }
            //新建操作
            if (string.IsNullOrWhiteSpace(model.FlavorID))
            {
                return new GoodsFlavorService(_WorkContext).AddGoodsFlavorTemplate(model);
            }
            else //修改操作
            {                
                return new GoodsFlavorService(_WorkContext).UpdateGoodsFlavorTemplate(model);
            }
        }

        #endregion
        #region 删除
        /// <summary>
        /// 删除规格
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeleteGoodsFlavorTemplate([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string FlavorID = string.Empty;
            // Same id rule as the lookup: required, non-empty, and numeric for long.Parse, whose
            // failure is caught and returned as 009901.
            if (!PostData.TryGetValue("FlavorID", out FlavorID) || string.IsNullOrEmpty(FlavorID))
            {
                return new ToResultJson(0, "990003", "规格ID不能为空");
            }

            try
            {
                return new GoodsFlavorService(_WorkContext).DeleteGoodsFlavorTemplate(long.Parse(FlavorID));
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }
        #endregion
        #endregion


        #endregion

        #region 药品管理
        [HttpPost]
        public ToResultJson ExportGoodsList_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                string postDataJson = Request.Properties["ApiActionParameters"].ToString();
                // Null JSON values are to be ignored while building the dictionary.
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.NullValueHandling = NullValueHandling.Ignore;
                Dictionary<string, string> PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(postDataJson, settings);
                /***
                 * 防止传入空格查询
                 */
                PostData = PostData.Where(p => !string.IsNullOrEmpty(p.Value.Replace(" ", ""))).ToDictionary(p => p.Key, p => p.Value);
                // By this point entries whose value is empty or only spaces have been dropped, so
                // {"key":"  "} leaves no "key" entry and the lookups below yield null.
                string key = string.Empty;
                string IsGift = string.Empty;
                string IsAdvancedFilter = string.Empty;
                PostData.TryGetValue("key", out key);
                PostData.TryGetValue("IsGift", out IsGift);
                PostData.TryGetValue("IsAdvancedFilter", out IsAdvancedFilter);
                // The filter object is built from the already-filtered dictionary, so blank fields
                // never reach it.
                GoodsAdvancedFilterDto searchDto = PostData.ConvertToEntity<GoodsAdvancedFilterDto>();
                if (searchDto == null)
                {
                    return new ToResultJson(0, "009901");
                }
                else
                {
                    // IsGift "1" checks for a running GiveawayInfo export; any other value checks
                    // for a GoodsManageList export.
                    if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogType.Export, IsGift == "1" ? (int)DoTaskLog_ExportType.GiveawayInfo : (int)DoTaskLog_ExportType.GoodsManageList))
                    {
                        return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                    }
                    // IsGift and IsAdvancedFilter must both be present and numeric for int.Parse;
                    // a missing or blank value throws and becomes the CustomValidException below.
                    // The filtered dictionary and key are passed along with the typed filter.
                    return new GoodsInfoService(_WorkContext).GetGoodsListByExport_Plan(searchDto, int.Parse(IsGift), PostData, key, int.Parse(IsAdvancedFilter));
                }

            }
            catch (Exception e)
            {
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
        #endregion


        #region 批次导出
        /// <summary>
        /// 快速导出
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CspRapidExport_Plan([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The duplicate-task check for the CspRapidExport type runs before any parsing.
                if (new DoTaskLogService(_WorkContext).HasTask((int)DoTaskLogType.Export, (int)DoTaskLog_ExportType.CspRapidExport))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }
                string postDataJson = Request.Properties["ApiActionParameters"].ToString();
                JsonSerializerSettings settings = new JsonSerializerSettings();
                settings.NullValueHandling = NullValueHandling.Ignore;
                // The same filtering as the goods export, applied in one chain: entries with empty
                // or space-only values are removed before the keys are read.
                var PostData = JsonConvert.DeserializeObject<Dictionary<string, string>>(postDataJson, settings).Where(p => !string.IsNullOrEmpty(p.Value.Replace(" ", ""))).ToDictionary(p => p.Key, p => p.Value);
                string key = string.Empty;
                string shopID = string.Empty;
                PostData.TryGetValue("key", out key);
                // The shop id is read from the key "shopId" in lowercase-first form and may be
                // null when absent or blank.
                PostData.TryGetValue("shopId", out shopID);
                // The DTO binds from the raw JSON rather than the filtered dictionary, so blank
                // values still reach SearchStockDto.
                SearchStockDto searchDto = JsonConvert.DeserializeObject<SearchStockDto>(postDataJson);
                if (searchDto == null)
                {
                    return new ToResultJson(0, "009901");
                }
                else
                {
                    // A GoodsClass of "0" is cleared to an empty string before the export; every
                    // other value is left unchanged.
                    searchDto.GoodsClass = searchDto.GoodsClass == "0" ? "" : searchDto.GoodsClass;   
                    //返回数据
                    return new GoodsStockService(_WorkContext).StockExport_Plan(searchDto, shopID, key);
                }

            }
            catch (Exception e)
            {
                // Same rethrow as the other exports: code 009901 with the caught exception's
                // InnerException attached.
                throw new CustomValidException("参数的数据格式不正确", e.InnerException, "009901");
            }
        }
        #endregion
    }
}
