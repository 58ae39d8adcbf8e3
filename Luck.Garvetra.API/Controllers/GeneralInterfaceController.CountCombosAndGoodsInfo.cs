/*
 * Web API actions for count-combo packages, goods, goods classes, stock checks, barcodes and
 * stock-flow records. Each action reads its caller context and arguments from request properties,
 * not from the posted param_style body. Every action first casts
 * Request.Properties["ApiWorkContext"] to ChainWorkContext and stores it in the shared
 * _WorkContext field, returning a failure result if it is null. It then parses the JSON string in
 * Request.Properties["ApiActionParameters"] into a string dictionary or a DTO, validates it, and
 * passes it to a service built with that context. Results built here use 1 and "000000" on success
 * and 0 plus a code on failure.
 */
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.Goods;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Goods;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Luck.Server.Application;

namespace Luck.Garvetra.API.Controllers
{
    /// <summary>
    /// 通用接口
    /// </summary>
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// 根据ID查次卡包信息信息
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson FindCountComboGoodsInfo([FromBody] string param_style)
        {
            // The cast is direct: a context object of another type throws InvalidCastException.
            // The property indexer throws KeyNotFoundException when the key is absent, so the null
            // check below only catches a stored null.
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Arguments arrive as a JSON object of string values. The resulting dictionary matches
            // keys case-sensitively, so an "id" key does not satisfy the Id lookup below.
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // Only the presence of the key is checked; an empty Id value still reaches the
            // service.
            if (!actionParameters.TryGetValue("Id", out id))
            {
                return new ToResultJson(0, "009901", "缺少参数：套餐ID");
            }

            // The service's DTO is wrapped as the data of a success result, with no further checks
            // here.
            CountComboGoodsOutDto result = new CountComboGoodsService(_WorkContext).FindCountComboGoodsInfo(id);
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 创建套餐
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SaveGoodsCountCombo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The whole argument string is the combo DTO itself, not a dictionary of fields.
            string actionParam = Request.Properties["ApiActionParameters"].ToString();
            CountComboGoodsInputDto countComboGoodsInputDto = null;
            try
            {
                // Malformed JSON throws here; the catch turns it into the generic failure code
                // instead of an unhandled error.
                countComboGoodsInputDto = JsonConvert.DeserializeObject<CountComboGoodsInputDto>(actionParam);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            // The JSON literal null deserializes without error to a null DTO, so it needs this
            // separate check.
            if (countComboGoodsInputDto == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Placeholder only; both branches below replace it with the service's own result.
            ToResultJson result = new ToResultJson();
            // A null, empty or whitespace Id means a new combo and goes to CreateGoodsCountCombo.
            // Any other Id is treated as an existing record and goes to UpdateGoodsCountCombo.
            if (string.IsNullOrWhiteSpace(countComboGoodsInputDto.Id))
            {
                result = new CountComboGoodsService(_WorkContext).CreateGoodsCountCombo(countComboGoodsInputDto);
            }
            else
            {
                result = new CountComboGoodsService(_WorkContext).UpdateGoodsCountCombo(countComboGoodsInputDto);
            }
            return result;
        }

        /// <summary>
        /// 删除次卡包
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson DeteleCountCombo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            // As in the lookup action, only the presence of Id is required. The service's
            // ToResultJson is returned unchanged, so success and failure codes come from the
            // service.
            if (!actionParameters.TryGetValue("Id", out id))
            {
                return new ToResultJson(0, "009901", "缺少参数：套餐ID");
            }
            return new CountComboGoodsService(_WorkContext).DeteleCountCombo(id);
        }

        /// <summary>
        /// 查询开单商品
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SelectBaseServiceGoodsPage([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string key = string.Empty;
            string classid = string.Empty;
            // key and classid are optional. When a key is absent, TryGetValue sets the out
            // variable to null, overwriting the empty string above, so the service receives null.
            actionParameters.TryGetValue("key", out key);
            actionParameters.TryGetValue("classid", out classid);
            string pageIndex = string.Empty;
            string pageSize = string.Empty;
            int _pageIndex = 0;
            int _pageSize = 0;
            // Missing or empty paging values fall back to page 1 and 20 rows. For example,
            // {"page":"","rows":"50"} gives page 1 with 50 rows.
            if (!actionParameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!actionParameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
            {
                pageSize = "20";
            }
            // Only non-numeric text is rejected: "abc" gives 990001 and a bad rows value gives
            // 990002. Values such as "0" or "-5" parse and are passed on as they are.
            if (!Int32.TryParse(pageIndex, out _pageIndex))
            {
                return new ToResultJson(0, "990001");
            }
            if (!Int32.TryParse(pageSize, out _pageSize))
            {
                return new ToResultJson(0, "990002");
            }
            int records = 0;
            // The service fills records with the total match count through the out parameter. The
            // response pairs it with the current page as { total, rows }.
            List<BaseGoodsTableDto> list = new GoodsInfoService(_WorkContext).SelectBaseServiceGoodsPage(_pageIndex, _pageSize, out records, key, classid);
            return new ToResultJson(1, "000000", "操作成功", new { total = records, rows = list });


        }

        /// <summary>
        /// 查询服务商品
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SelectBaseServiceGoodsPageForActivity([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string key = string.Empty;
            // Only key filters this listing; there is no class filter, unlike the order-goods
            // query above.
            actionParameters.TryGetValue("key", out key);
            string pageIndex = string.Empty;
            string pageSize = string.Empty;
            int _pageIndex = 0;
            int _pageSize = 0;
            if (!actionParameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!actionParameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
            {
                pageSize = "20";
            }
            if (!Int32.TryParse(pageIndex, out _pageIndex))
            {
                return new ToResultJson(0, "990001");
            }
            if (!Int32.TryParse(pageSize, out _pageSize))
            {
                return new ToResultJson(0, "990002");
            }
            int records = 0;
            // Paging is parsed and defaulted exactly as in SelectBaseServiceGoodsPage, but the
            // call goes to GetServiceGoodsPage and returns ServiceGoodsBaseInfoDto rows.
            List<ServiceGoodsBaseInfoDto> list = new GoodsInfoService(_WorkContext).GetServiceGoodsPage(_pageIndex, _pageSize, out records, key);
            return new ToResultJson(1, "000000", "操作成功", new { total = records, rows = list });
        }

        /// <summary>
        /// 获取商品分类树
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsClassTree([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            // The tree is built entirely by GoodsClassService; no arguments are read for it.
            var result = new GoodsClassService(_WorkContext).Tree();
            return new ToResultJson(1, "000000", "操作成功", result);
        }

        /// <summary>
        /// 批量下发商品
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson BatchSyncCountCombo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }

            try
            {
                // The running-task check comes before any argument parsing. While a
                // BatchSyncCountCombo task is recorded as in progress, a new request is refused,
                // whatever it contains.
                if (new Luck.Garvetra.Application.DoTaskLogService(_WorkContext).HasTask((int)SysTaskTypeEnum.BatchSyncCountCombo, 0))
                {
                    return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
                }

                Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string countComboIds = string.Empty;
                // All four arguments are required and non-empty. Each missing one returns 990003
                // with its own message, checked in the order CountComboIds, ShopIds, SyncType,
                // Priority.
                if (!actionParameters.TryGetValue("CountComboIds", out countComboIds) || string.IsNullOrEmpty(countComboIds))
                {
                    return new ToResultJson(0, "990003", "请选择下发的套餐！");
                }
                string shopIds = string.Empty;
                if (!actionParameters.TryGetValue("ShopIds", out shopIds) || string.IsNullOrEmpty(shopIds))
                {
                    return new ToResultJson(0, "990003", "请选择下发的门店！");
                }
                string syncType = string.Empty;
                if (!actionParameters.TryGetValue("SyncType", out syncType) || string.IsNullOrEmpty(syncType))
                {
                    return new ToResultJson(0, "990003", "请选择发布规则！");
                }
                string priority = string.Empty;
                if (!actionParameters.TryGetValue("Priority", out priority) || string.IsNullOrEmpty(priority))
                {
                    return new ToResultJson(0, "990003", "请选择套餐重复时的优先级！");
                }
                // When SyncType is "1", the supplied priority is replaced with "0". It must still
                // be supplied to pass the check above. For example, SyncType "1" with Priority "2"
                // sends "0" to the service, while SyncType "2" keeps "2".
                if (syncType == "1")
                {
                    priority = "0";
                }
                // The id lists and options are passed as raw strings; any splitting or parsing
                // happens in the service.
                return new CountComboGoodsService(_WorkContext).BatchSyncCountCombo(countComboIds, shopIds, syncType, priority);
            }
            catch (Exception e)
            {
                // The catch covers the task check, deserialization and the service call. The
                // result carries the exception message and the exception object as data.
                return new ToResultJson(0, "009901", e.Message, e);
            }
        }

        /// <summary>
        /// 查询批量下发记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson SelectBatchSyncCountCombo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());

            // All base count-combo rows are fetched, then filtered in memory to those whose ShopId
            // equals the caller's ShopID. The response has rows only, with no total.
            var list = new CountComboGoodsService(_WorkContext).GetBaseCountComboGoods().Where(p => p.ShopId == _WorkContext.ShopID).ToList();
            return new ToResultJson(1, "000000", "操作成功", new { rows = list });
        }

        /// <summary>
        /// 查询正在启用的选择分类获取选择层级
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetSelGoodsClassData([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // Success here carries an empty message. Any exception from the service gives the
                // generic failure code and is not logged.
                return new ToResultJson(1, "000000", "", new GoodsClassService(_WorkContext).GetSelClsData());
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取商品自定义属性
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsCusFiled([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                // The fields are fetched for the GoodsInfo custom type; filtering happens in
                // memory afterwards.
                var list = new CustomFieldsService(_WorkContext).GetCustomFields(CustomTypeEnum.GoodsInfo);

                // Only fields with both IsCustom == 1 and IsUsed == 1 are passed to
                // FieldHelper.BuildCustomFields. A field with IsCustom 1 and IsUsed 0 is dropped.
                return  new ToResultJson(1, "000000", "", FieldHelper.BuildCustomFields(list.Where(x => x.IsCustom == 1 && x.IsUsed == 1).ToList()));
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 获取商品详细详细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsInfoByID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty;
            string version = string.Empty;
            // GoodsID must be present and non-empty. A missing or empty value returns 990003
            // before any service call.
            if (!actionParameters.TryGetValue("GoodsID", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003", "商品ID不能为空");
            }
            // EditionType is optional and defaults to "0" when it is missing or empty.
            if (!actionParameters.TryGetValue("EditionType", out version) || string.IsNullOrEmpty(version))
            {
                version = "0";
            }
            try
            {
                // The lookup is inside the try block, so any service exception becomes the generic
                // failure code.
                return new ToResultJson(1, "000000", "", new GoodsInfoService(_WorkContext).GetGoodsID(id, true, version));
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 创建编码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CreateCode([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string sum = string.Empty;
            // sum must be present and non-empty; it is converted to a number only inside the try
            // block below.
            if (!actionParameters.TryGetValue("sum", out sum) || string.IsNullOrEmpty(sum))
            {
                return new ToResultJson(0, "990003", "缺少参数");
            }
            try
            {
                var goodcodeTable = new List<string>();
                // The loop counts down from sum to 1, producing sum codes. For example, "3" yields
                // three ids, while "0" or a negative value yields an empty list. Non-numeric or
                // out-of-range text makes Convert.ToInt32 throw, which is logged and answered with
                // 009901.
                for (int i = Convert.ToInt32(sum); i > 0; i--)
                {
                    // Each code comes from the shared SpecsNoWorker.Current generator, one
                    // nextId() call per iteration.
                    goodcodeTable.Add(SpecsNoWorker.Current.nextId());
                }
                return new ToResultJson(1, "000000", "", goodcodeTable);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(ex.Message, ex);
                return new ToResultJson(0, "009901");
            }
        }

        /// <summary>
        /// 检查库存
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson CheckStock([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string id = string.Empty; string key = string.Empty; string value = string.Empty;
            // GoodsID, Key and Value are each required and non-empty. They are checked in that
            // order, so the first missing one decides the message.
            if (!actionParameters.TryGetValue("GoodsID", out id) || string.IsNullOrEmpty(id))
            {
                return new ToResultJson(0, "990003", "商品ID不能为空");
            }
            if (!actionParameters.TryGetValue("Key", out key) || string.IsNullOrEmpty(key))
            {
                return new ToResultJson(0, "990003", "商品规格键不能为空");
            }
            if (!actionParameters.TryGetValue("Value", out value) || string.IsNullOrEmpty(value))
            {
                return new ToResultJson(0, "990003", "商品规格值不能为空");
            }
            // The stock service builds the whole response, including whether the stock check
            // passed.
            return new GoodsStockService(_WorkContext).CheckStock(id, key, value);
        }

        /// <summary>
        /// 获取商品详细规格详细
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsSpecsInfoByID([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string actionParam = Request.Properties["ApiActionParameters"].ToString();
            GoodsSpecsInfoAPIInputNewDto input = null;
            try
            {
                // The arguments are deserialized straight into the spec query DTO.
                input = JsonConvert.DeserializeObject<GoodsSpecsInfoAPIInputNewDto>(actionParam);   
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
            if (input == null)
            {
                return new ToResultJson(0, "009901");
            }
            // Only deserialization is guarded. Exceptions from GetSpecListById propagate out of
            // the action.
            return new ToResultJson(1, "000000", "", new GoodsInfoService(_WorkContext).GetSpecListById(input));

        }


        /// <summary>
        /// 小程序上下架状态处理
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson MPSetShelvesStatus([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            string actionParam = Request.Properties["ApiActionParameters"].ToString();
            List<MpGoodsShelvesDto> dto = null;
            try
            {
                // The argument string must be a JSON array of shelf-status items.
                dto = JsonConvert.DeserializeObject<List<MpGoodsShelvesDto>>(actionParam);
                // An empty array "[]" is rejected like null, so the service always receives at
                // least one item.
                if (dto == null || !dto.Any())
                {
                    return new ToResultJson(0, "009901");
                }
                // The service's result is returned as is. The surrounding catch also turns service
                // exceptions into the generic failure code.
                return new MpShelvesGoodsService(_WorkContext).SetShelvesStatus(dto);
            }
            catch
            {
                return new ToResultJson(0, "009901");
            }
        }


        /// <summary>
        /// 通过PID查询商品分类
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetGoodsClassListByApp([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            try
            {
                #region 新增商品多级分类需求
                Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
                string parentID = string.Empty;//父级ID
                // ParentID is optional; when absent it becomes null and the default listing below
                // is used.
                actionParameters.TryGetValue("ParentID", out parentID);

                // All classes are loaded once, and both branches below filter this in-memory list.
                var listgcls = new GoodsClassService(_WorkContext).GetAll(false);

                List<Domain.Entities.GoodsClass> goodsClass = new List<Domain.Entities.GoodsClass>();
                if (!string.IsNullOrWhiteSpace(parentID)) //根据父级ID查找
                {
                    // With a ParentID, only its direct children are returned. They are sorted by
                    // Sort descending, then by newest CreateTime.
                    goodsClass = listgcls.Where(p => p.ParentID == parentID).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();

                }
                else //默认查询所有父级分类及其子分类
                {
                    // Without a ParentID, root classes are those whose ParentID is "0", and each
                    // root is followed by its own direct children. For example, roots A (Sort 2)
                    // and B (Sort 1) give A, A's children, B, B's children. Deeper levels are not
                    // included.
                    var glassSub = listgcls.Where(x => x.ParentID == "0").OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
                    if (glassSub != null && glassSub.Count > 0) //把每个父级及其子分类加入返回
                    {
                        foreach (var item in glassSub)
                        {
                            goodsClass.Add(item);//父级分类
                            goodsClass.AddRange(listgcls.Where(p => p.ParentID == item.Id).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList());
                        }
                    }
                }

                // Only id, name, parent id and ParentList are exposed to the caller.
                var data = goodsClass.Select(p => new
                {
                    ClassID = p.Id,
                    ClassName = p.ClassName,
                    ParentID = p.ParentID,
                    ParentList = p.ParentList
                });

                //优惠套餐启用判断
                var comBoExist = new ComboGoodsService(_WorkContext).isExist();

                #endregion
                // isCombo in extend is 1 when ComboGoodsService.isExist() reports an existing
                // combo, otherwise 0. The class list itself is the data.
                return new ToResultJson(1, "000000", "操作成功", data) { extend = new { isCombo = comBoExist ? 1 : 0 } };
            }
            catch (Exception)
            {
                return new ToResultJson(0, "009901");
            }
        }



        /// <summary>
        /// 商品条形码
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetBarCodeInfo([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            Dictionary<string, string> actionParameters = JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
            string goodsSpecsInfoId = string.Empty;
            // A missing BarCode key returns 220701; a present value is then checked for format.
            if (!actionParameters.TryGetValue("BarCode", out goodsSpecsInfoId))
            {
                return new ToResultJson(0, "220701");
            }
            // Only 13- or 14-character codes are accepted; any other length returns 220702.
            if (goodsSpecsInfoId.Length != 13 && goodsSpecsInfoId.Length != 14)
            {
                return new ToResultJson(0, "220702");
            }
            // The length is already 13 or 14 here, so this rejects every code not starting with
            // "69". For example, "69" followed by eleven digits passes, while a 13-character code
            // starting "49" returns 220702.
            if ((goodsSpecsInfoId.Length >= 2 && !goodsSpecsInfoId.StartsWith("69")))
            {
                return new ToResultJson(0, "220702");
            }
            // The static BarCodeService builds the whole response for a code that passed both
            // checks.
            return BarCodeService.GetBarCode(goodsSpecsInfoId);

        }

        /// <summary>
        /// 出入库流水记录
        /// </summary>
        /// <param name="param_style"></param>
        /// <returns></returns>
        [HttpPost]
        public ToResultJson GetCargoPageList([FromBody] string param_style)
        {
            _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
            if (_WorkContext == null)
            {
                return new ToResultJson(0, "009901");
            }
            var actionParameters =
                JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
                    .ToString());
            // The same argument dictionary is mapped onto CargoFlowSearchDto by the
            // ConvertToEntity extension. page and rows are then read from it separately for
            // paging.
            var searchDto = actionParameters.ConvertToEntity<CargoFlowSearchDto>();

            var pageIndex = string.Empty;
            var pageSize = string.Empty;
            int _pageIndex = 0;
            int _pageSize = 0;
            // Paging defaults and parsing follow the same rules as the goods listings: page 1 and
            // 20 rows when missing or empty, 990001 or 990002 when non-numeric.
            if (!actionParameters.TryGetValue("page", out pageIndex) || string.IsNullOrEmpty(pageIndex))
            {
                pageIndex = "1";
            }
            if (!actionParameters.TryGetValue("rows", out pageSize) || string.IsNullOrEmpty(pageSize))
            {
                pageSize = "20";
            }
            if (!Int32.TryParse(pageIndex, out _pageIndex))
            {
                return new ToResultJson(0, "990001");
            }
            if (!Int32.TryParse(pageSize, out _pageSize))
            {
                return new ToResultJson(0, "990002");
            }

            var records = 0;
            // The service applies the search filters and paging and reports the total match count
            // through records for the { total, rows } response.
            var list = new CargoFlowService(_WorkContext).GetListByPaged(_pageIndex, _pageSize, searchDto, out records);
            return new ToResultJson(1, "000000", "操作成功", new { total = records, rows = list });
        }
    }
}
