/*
 * Loads, repairs and saves each shop's print templates, with each ticket kind stored as JSON text
 * in its own column of one row per shop and company. Reads find the row with Single, deserialize
 * each column, and use the configured default when a column is blank or holds the text "null".
 * They then merge default label names into the stored labels and raise width 8 to 9. Inserted
 * labels are written back, and a shop with no row gets one built from defaults. Saves find rows in
 * a cached company-wide list, stage updates or creates, commit once, log the old and new state,
 * and clear the cache key after a successful commit.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The public methods share one unit of work, so every Commit call saves all changes staged
    /// through the repositories up to that point.
    /// </summary>
    public class ShopPrintTemplateService : ServiceBase
    {
        readonly IShopPrintTemplateRepository _ShopPrintTemplateRepository;
        readonly IShopInfoRepository _ShopRepository;


        public ShopPrintTemplateService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Both repositories are built on the unit of work's write and read contexts, which is
            // why each method stages changes through a repository and then calls
            // _UnitOfWork.Commit.
            this._ShopPrintTemplateRepository = new ShopPrintTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ShopRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        /// <summary>
        /// 根据门店id查找打印模板
        /// </summary>
        /// <returns></returns>
        public ShopPrintTemplateOutputDto GetByShopID()
        {
            // Only the shop comes from the work context here; the company filter inside the
            // overload also reads _WorkContext.CompID.
            return GetByShopID(_WorkContext.ShopID);
        }

        /// <summary>
        /// 根据门店id查找打印模板
        /// </summary>
        /// <param name="id">门店ID</param>
        /// <returns></returns>
        public ShopPrintTemplateOutputDto GetByShopID(string id)
        {
            // The cache entry is dropped before reading, so the next GetCacheList call reloads
            // from the repository, including any row this method creates or rewrites; this method
            // itself reads with Single, not from the cache.
            RemoveCacheList();
            ShopPrintTemplateOutputDto result = new ShopPrintTemplateOutputDto();
            // The lookup matches both ShopID and CompID, so a shop id that belongs to another
            // company returns null and takes the create branch below.
            ShopPrintTemplate model = _ShopPrintTemplateRepository.Single(p => p.ShopID == id && p.CompID == _WorkContext.CompID, true);
            if (model != null)
            {
                // Set only when default labels are inserted into the ticket top or bottom lists,
                // or when the Money item is added to the triplicate center; refreshing names or
                // sizes alone does not cause a write.
                bool isNeedUpdate = false;
                /*
                 * 前台打印
                 */
                #region 前台打印
                if (model.TicketTemplate == "null" || string.IsNullOrWhiteSpace(model.TicketTemplate))
                {
                    result.TicketTemplate = ConfigureManager.TicketConfig;
                }
                else
                {
                    // The stored template is kept, but its labels are reconciled with the defaults
                    // below; only centre is replaced as a whole list, and only when it is null or
                    // empty.
                    result.TicketTemplate = JsonConvert.DeserializeObject<TicketTemplateConfig>(model.TicketTemplate);
                    //判断任一区域内是否有空的打印模板
                    #region 检查替换空的数组
                    if (result.TicketTemplate.centre==null || !result.TicketTemplate.centre.Any())
                    {
                        result.TicketTemplate.centre = ConfigureManager.TicketConfig.centre;
                    }
                    //底部替换
                    foreach (TicketField item in result.TicketTemplate.bottom)
                    {
                        TicketField defaultTemplate = ConfigureManager.TicketConfig.bottom.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    //头部替换
                    foreach (TicketField item in result.TicketTemplate.header)
                    {
                        TicketField defaultTemplate = ConfigureManager.TicketConfig.header.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    //单号顶部替换
                    foreach (TicketField item in result.TicketTemplate.top)
                    {
                        TicketField defaultTemplate = ConfigureManager.TicketConfig.top.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    //新增单号区域内的标签项（预约就餐时间、外卖取餐时间）
                    foreach (TicketField item in ConfigureManager.TicketConfig.top)
                    {
                        if (!result.TicketTemplate.top.Any(p => p.key == item.key))
                        {
                            int index = result.TicketTemplate.top.IndexOf(result.TicketTemplate.top.FirstOrDefault(it => it.key == "CardID"));
                            item.size = item.size == 8 ? 9 : item.size;
                            result.TicketTemplate.top.Insert(index + 1, item);
                            isNeedUpdate = true;
                        }
                    }
                    // Missing default bottom labels go directly after "UserName", in the same way
                    // as the top insertion. Here the width is forced to 9 whatever the default
                    // holds, while the top loop only changes 8 to 9.
                    foreach (TicketField item in ConfigureManager.TicketConfig.bottom)
                    {
                        if (!result.TicketTemplate.bottom.Any(p => p.key == item.key))
                        {
                            int index = result.TicketTemplate.bottom.IndexOf(result.TicketTemplate.bottom.FirstOrDefault(it => it.key == "UserName"));
                            item.size = 9;
                            result.TicketTemplate.bottom.Insert(index + 1, item);
                            isNeedUpdate = true;
                        }
                    }
                    //底部替换
                    if (result.TicketTemplate.footer != null)
                    {
                        result.TicketTemplate.footer.size = result.TicketTemplate.footer.size == 8 ? 9 : result.TicketTemplate.footer.size;
                        result.TicketTemplate.footer.name = ConfigureManager.TicketConfig.footer.name;
                    }
                    // Only the display names of the logo and QR code come from the defaults; the
                    // stored enable flag and image value are kept.
                    result.TicketTemplate.logo.name = ConfigureManager.TicketConfig.logo.name;
                    result.TicketTemplate.qrcode.name = ConfigureManager.TicketConfig.qrcode.name;
                    #endregion
                }
                #endregion

                /*
                 * 云后厨打印
                 */
                #region 云后厨打印
                if (model.TicketCloudTemplate == "null" || string.IsNullOrWhiteSpace(model.TicketCloudTemplate))
                {
                    result.TicketCloudTemplate = ConfigureManager.TicketCloudConfig;
                }
                else
                {
                    // The cloud kitchen template gets only the key-based name refresh: no width
                    // change, no empty-list replacement and no label insertion. This section
                    // therefore never sets isNeedUpdate, and its column is never rewritten here.
                    result.TicketCloudTemplate = JsonConvert.DeserializeObject<TicketCloudTemplateConfig>(model.TicketCloudTemplate);
                    foreach (TicketField item in result.TicketCloudTemplate.bottom)
                    {
                        TicketField defaultTemplate = ConfigureManager.TicketCloudConfig.bottom.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                        }
                    }

                    foreach (TicketField item in result.TicketCloudTemplate.header)
                    {
                        TicketField defaultTemplate = ConfigureManager.TicketCloudConfig.header.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                        }
                    }

                    foreach (TicketField item in result.TicketCloudTemplate.top)
                    {
                        TicketField defaultTemplate = ConfigureManager.TicketCloudConfig.top.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                        }
                    }
                    // Footer, logo and qrcode are dereferenced without null checks, so the stored
                    // cloud JSON must contain them.
                    result.TicketCloudTemplate.footer.name = ConfigureManager.TicketCloudConfig.footer.name;
                    result.TicketCloudTemplate.logo.name = ConfigureManager.TicketCloudConfig.logo.name;
                    result.TicketCloudTemplate.qrcode.name = ConfigureManager.TicketCloudConfig.qrcode.name;
                }
                #endregion

                /*
                 * 结账小票打印
                 */
                #region 结账小票
                if (model.TriplicateTemplate == "null" || string.IsNullOrWhiteSpace(model.TriplicateTemplate))
                {
                    result.TriplicateTemplate = ConfigureManager.TriplicateConfig;
                }
                else
                {
                    // Each triplicate list that is null or empty is replaced by the whole default
                    // list. Stored labels are not renamed or resized.
                    result.TriplicateTemplate = JsonConvert.DeserializeObject<TriplicateTemplateConfig>(model.TriplicateTemplate);
                    if (result.TriplicateTemplate.center == null || result.TriplicateTemplate.center.Count == 0)
                    {
                        result.TriplicateTemplate.center = ConfigureManager.TriplicateConfig.center;
                    }

                    if (result.TriplicateTemplate.header == null || result.TriplicateTemplate.header.Count == 0)
                    {
                        result.TriplicateTemplate.header = ConfigureManager.TriplicateConfig.header;
                    }

                    if (result.TriplicateTemplate.top == null || result.TriplicateTemplate.top.Count == 0)
                    {
                        result.TriplicateTemplate.top = ConfigureManager.TriplicateConfig.top;
                    }

                    // This runs after the center replacement, so center is non-null. If no center
                    // key contains "Money" as a substring (a key such as "TotalMoney" also
                    // counts), the default item whose key is exactly "Money" is appended and a
                    // write-back is flagged. If the defaults have no such item, null is appended,
                    // and the p != null filters let later reads skip it.
                    if (!result.TriplicateTemplate.center.Any(p => p != null && p.key.Contains("Money")))
                    {
                        result.TriplicateTemplate.center.Add(ConfigureManager.TriplicateConfig.center.FirstOrDefault(p => p != null && p.key == "Money"));
                        isNeedUpdate = true;
                    }
                    if (result.TriplicateTemplate.bottom == null || result.TriplicateTemplate.bottom.Count == 0)
                    {
                        result.TriplicateTemplate.bottom = ConfigureManager.TriplicateConfig.bottom;
                    }
                }
                #endregion

                /**
                 * 后厨打印
                 */
                #region 后厨打印
                if (model.TicketBackKitchenTemplate == "null" || string.IsNullOrWhiteSpace(model.TicketBackKitchenTemplate))
                {
                    result.TicketBackKitchenTemplate = ConfigureManager.TicketBackKitchenConfig;
                }
                else
                {
                    // The back kitchen template only gets empty lists replaced by defaults. Names
                    // and sizes are left as stored, and nothing here triggers a write.
                    result.TicketBackKitchenTemplate = JsonConvert.DeserializeObject<TicketBackKitchenTemplateConfig>(model.TicketBackKitchenTemplate);
                    if (result.TicketBackKitchenTemplate.centre == null || result.TicketBackKitchenTemplate.centre.Count == 0)
                    {
                        result.TicketBackKitchenTemplate.centre = ConfigureManager.TicketBackKitchenConfig.centre;
                    }
                    if (result.TicketBackKitchenTemplate.header == null || result.TicketBackKitchenTemplate.header.Count == 0)
                    {
                        result.TicketBackKitchenTemplate.header = ConfigureManager.TicketBackKitchenConfig.header;
                    }
                    if (result.TicketBackKitchenTemplate.top == null || result.TicketBackKitchenTemplate.top.Count == 0)
                    {
                        result.TicketBackKitchenTemplate.top = ConfigureManager.TicketBackKitchenConfig.top;
                    }
                    if (result.TicketBackKitchenTemplate.bottom == null || result.TicketBackKitchenTemplate.bottom.Count == 0)
                    {
                        result.TicketBackKitchenTemplate.bottom = ConfigureManager.TicketBackKitchenConfig.bottom;
                    }
                }
                #endregion

                /*
                 * 打印设置
                 */
                #region 打印设置
                if (model.PrintSetting == "null" || string.IsNullOrWhiteSpace(model.PrintSetting))
                {
                    // A blank setting becomes a new PrintSettingDto with that type's own initial
                    // values; nothing is written back for it.
                    result.PrintSetting = new PrintSettingDto();
                }
                else
                {
                    result.PrintSetting = JsonConvert.DeserializeObject<PrintSettingDto>(model.PrintSetting);
                }
                #endregion

                // Only the two columns that can gain inserted items are re-serialized. The cloud,
                // back kitchen and print setting columns keep their stored text.
                if (isNeedUpdate)
                {
                    model.TriplicateTemplate = JsonConvert.SerializeObject(result.TriplicateTemplate);
                    model.TicketTemplate = JsonConvert.SerializeObject(result.TicketTemplate);

                    _ShopPrintTemplateRepository.Update(model);
                    _UnitOfWork.Commit();
                }
                // The IsPrivite flag is passed through from the row unchanged.
                result.IsPrivite = model.IsPrivite;
            }
            else
            {
                // No row exists for this shop and company. The result is built from the defaults,
                // width 8 is raised to 9 in header, top, bottom and footer (not centre, logo or
                // qrcode), and a new row with IsPrivite 1 is created.
                result.TicketTemplate = ConfigureManager.TicketConfig;
                //将标签数据的宽度8调整为9以兼容过去的模板设置
                #region
                if (result.TicketTemplate.header != null)
                {
                    foreach (var item in result.TicketTemplate.header)
                    {
                        item.size = item.size == 8 ? 9 : item.size;
                    }
                }
                if (result.TicketTemplate.top != null)
                {
                    foreach (var item in result.TicketTemplate.top)
                    {
                        item.size = item.size == 8 ? 9 : item.size;
                    }
                }
                if (result.TicketTemplate.bottom != null)
                {
                    foreach (var item in result.TicketTemplate.bottom)
                    {
                        item.size = item.size == 8 ? 9 : item.size;
                    }
                }
                if (result.TicketTemplate.footer != null)
                {
                    result.TicketTemplate.footer.size = result.TicketTemplate.footer.size == 8 ? 9 : result.TicketTemplate.footer.size;
                }
                #endregion
                result.TriplicateTemplate = ConfigureManager.TriplicateConfig;
                result.TicketCloudTemplate = ConfigureManager.TicketCloudConfig;
                result.TicketBackKitchenTemplate = ConfigureManager.TicketBackKitchenConfig;
                result.PrintSetting = new PrintSettingDto();
                result.IsPrivite = 1;

                // The new row stores the same objects that are returned, so the saved JSON already
                // has the 8-to-9 widths, and later reads of this row take the stored-template
                // path.
                ShopPrintTemplate newmodel = new ShopPrintTemplate()
                {
                    Id = IdWorker.Current.nextId(),
                    ShopID = id,
                    TicketTemplate = JsonConvert.SerializeObject(result.TicketTemplate),
                    TicketCloudTemplate = result.TicketCloudTemplate == null ? JsonConvert.SerializeObject(ConfigureManager.TicketCloudConfig) : JsonConvert.SerializeObject(result.TicketCloudTemplate),
                    TriplicateTemplate = JsonConvert.SerializeObject(result.TriplicateTemplate),
                    TicketBackKitchenTemplate = JsonConvert.SerializeObject(result.TicketBackKitchenTemplate),
                    PrintSetting = JsonConvert.SerializeObject(result.PrintSetting),
                    IsPrivite = result.IsPrivite
                };
                newmodel.Create(_WorkContext.User);
                _ShopPrintTemplateRepository.Create(newmodel);
                // The commit outcome becomes 1 or 0. The cache is cleared only on success, the log
                // records the outcome either way, and the default result is returned even if the
                // commit failed.
                var action = _UnitOfWork.Commit() ? 1 : 0;
                if (action == 1)
                {
                    RemoveCacheList();
                }
                // The old state is null because the row did not exist before.
                CreateLog(null, newmodel, ActionsType.Add, I18n.T("分店打印模板", "zh_CN"), string.Format("创建分店【{0}】默认打印模板", _WorkContext.ShopName), (byte)action);
            }
            return result;
        }

        /// <summary>
        /// 保存门店打印模板
        /// </summary>
        /// <param name="model">打印模板Dto</param>
        /// <returns></returns>
        public ToResultJson SaveShopPrintTemplate(ShopPrintTemplateInputDto model)
        {
            /*
             * 在此处进行logo和二维码图片的转存
             */
            try
            {
                // The ticket JSON is parsed so that an enabled logo or QR code that has a value
                // can be passed through IOHelper.GenerateThumbByBase64, whose return replaces the
                // value. Any exception here, such as malformed JSON or a missing logo or qrcode,
                // is logged and swallowed. model.TicketTemplate then keeps the text as sent, and
                // the save goes on.
                TicketTemplateConfig templateConfig = JsonConvert.DeserializeObject<TicketTemplateConfig>(model.TicketTemplate);
                if (templateConfig.logo.enable == 1 && !string.IsNullOrWhiteSpace(templateConfig.logo.value))
                {
                    //此处做了修改，为了应适应本地优先打印模式
                    //进行图片的转存，如果直接保存base64会存在云端超长报错
                    templateConfig.logo.value = IOHelper.GenerateThumbByBase64(templateConfig.logo.value);
                }
                if (templateConfig.qrcode.enable == 1 && !string.IsNullOrWhiteSpace(templateConfig.qrcode.value))
                {
                    //此处做了修改，为了应适应本地优先打印模式
                    //进行图片的转存，如果直接保存base64会存在云端超长报错
                    templateConfig.qrcode.value = IOHelper.GenerateThumbByBase64(templateConfig.qrcode.value);
                }
                // This is reached only when parsing and conversion succeed; it replaces the input
                // text with the converted template.
                model.TicketTemplate = JsonConvert.SerializeObject(templateConfig);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("保存打印设置", ex);
            }
            /*
            * 门店版本特殊处理
            */
            List<ShopInfo> list = new ShopInfoService(_WorkContext).GetAll().ToList();
            // IsSynchronization 0 limits the save to the current shop. Any other value writes the
            // same templates to every shop returned by ShopInfoService.GetAll.
            if (model.IsSynchronization == 0)
            {
                list = list.Where(p => p.Id == _WorkContext.ShopID).ToList();
            }

            // Holds one before-state entry for each shop, in loop order: a deep copy for an
            // existing row, or an empty entity for a created one. It is passed to CreateLog as the
            // old value.
            var oldlist = new List<ShopPrintTemplate>();

            // Existing rows are found by ShopID in the company-wide list from GetCacheList, not by
            // a new Single query.
            var totalList = GetCacheList();
            foreach (ShopInfo shop in list)
            {
                if (totalList.Any(p => p.ShopID == shop.Id))
                {
                    ShopPrintTemplate entity = totalList.Find(p => p.ShopID == shop.Id);
                    // The copy is taken before any field is assigned, so the log's old state holds
                    // the values from before this save.
                    oldlist.Add(entity.DeepCopyByReflect());
                    // An existing row's TicketBackKitchenTemplate is left untouched; only the
                    // ticket, triplicate, cloud, print setting and IsPrivite fields are
                    // overwritten.
                    entity.TicketTemplate = model.TicketTemplate;
                    entity.TriplicateTemplate = model.TriplicateTemplate;
                    entity.TicketCloudTemplate = model.TicketCloudTemplate;
                    entity.PrintSetting = model.PrintSetting;


                    entity.ModifyTime = DateTime.Now.ToLongValue();
                    entity.ModifyUid = _WorkContext.User.UID;

                    entity.IsPrivite = model.IsPrivite;
                    _ShopPrintTemplateRepository.Update(entity);
                }
                else
                {
                    ShopPrintTemplate entity = new ShopPrintTemplate();
                    entity.Id = IdWorker.Current.nextId();
                    entity.ShopID = shop.Id;
                    entity.TicketTemplate = model.TicketTemplate;
                    entity.TicketCloudTemplate = model.TicketCloudTemplate;
                    entity.TriplicateTemplate = model.TriplicateTemplate;
                    // New rows get the kitchen default, because the input does not carry it, and
                    // the print setting that was sent.
                    entity.TicketBackKitchenTemplate = JsonConvert.SerializeObject(ConfigureManager.TicketBackKitchenConfig);
                    entity.PrintSetting = model.PrintSetting;

                    entity.IsPrivite = model.IsPrivite;
                    entity.Create(_WorkContext.User);
                    _ShopPrintTemplateRepository.Create(entity);
                    // The empty entity stands as the old state of a row that did not exist, so
                    // oldlist stays aligned with list.
                    oldlist.Add(new ShopPrintTemplate());
                }
            }
            // A single Commit covers every row staged in the loop, whether one shop or all shops.
            var result = _UnitOfWork.Commit() ? 1 : 0;
            // Only the log description differs: a save for one shop names the current shop, and a
            // sync to all shops uses fixed text.
            if (model.IsSynchronization == 0)
            {
                CreateLog(oldlist, model, ActionsType.Modified, I18n.T("分店打印模板", "zh_CN"), string.Format("【{0}】打印模板", _WorkContext.ShopName), (byte)result);
            }
            else
            {
                CreateLog(oldlist, model, ActionsType.Modified, I18n.T("分店打印模板", "zh_CN"), string.Format("总店同步打印模板"), (byte)result);
            }

            // On failure, status 0 with code "009902" is returned and the cache entry is left in
            // place.
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000", I18n.T("修改成功", "zh_CN"));
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// Stores the given text in the current shop's TicketBackKitchenTemplate column without
        /// parsing it. When the shop has no row, a row built entirely from the configured defaults
        /// and IsPrivite 1 is created instead.
        /// </summary>
        public ToResultJson SaveBackKitchenPrintTemplate(string template)
        {
            // The result starts as success; its status is then set from the commit outcome, and
            // its code becomes "009902" when the commit fails.
            ToResultJson result = new ToResultJson(1, "000000");
            // The row is found by ShopID in the cached company list, not by a repository query.
            var model = GetCacheList().Find(p => p.ShopID == _WorkContext.ShopID);
            if (model != null)
            {
                // The row is copied before editing so the log keeps the old kitchen template.
                var oldmodel = model.DeepCopyByReflect();
                model.TicketBackKitchenTemplate = template;
                model.ModifyTime = DateTime.Now.ToLongValue();
                model.ModifyUid = _WorkContext.User.UID;
                _ShopPrintTemplateRepository.Update(model);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    CreateLog(oldmodel, model, ActionsType.Add, I18n.T("分店后厨打印模板", "zh_CN"), string.Format("【{0}】打印模板", _WorkContext.ShopName), (byte)result.status);
                }
                else
                {
                    result.code = "009902";
                }

            }
            else
            {
                ShopPrintTemplate newmodel = new ShopPrintTemplate()
                {
                    Id = IdWorker.Current.nextId(),
                    ShopID = _WorkContext.ShopID,
                    TicketTemplate = JsonConvert.SerializeObject(ConfigureManager.TicketConfig),
                    TicketCloudTemplate = JsonConvert.SerializeObject(ConfigureManager.TicketCloudConfig),
                    TriplicateTemplate = JsonConvert.SerializeObject(ConfigureManager.TriplicateConfig),
                    TicketBackKitchenTemplate = JsonConvert.SerializeObject(ConfigureManager.TicketBackKitchenConfig),
                    PrintSetting = JsonConvert.SerializeObject(new PrintSettingDto()),
                    IsPrivite = 1
                };
                newmodel.Create(_WorkContext.User);
                _ShopPrintTemplateRepository.Create(newmodel);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    // The cache is cleared after a successful create so the new row appears in the
                    // next GetCacheList.
                    RemoveCacheList();
                    CreateLog(null, newmodel, ActionsType.Modified, I18n.T("分店后厨打印模板", "zh_CN"), string.Format("【{0}】打印模板", _WorkContext.ShopName), (byte)result.status);
                }
                else
                {
                    result.code = "009902";
                }

            }
            return result;
        }

        public TicketTemplateConfig FindTicketTemplateInfo()
        {
            // Returns the stored ticket template of the current shop and company as is. Unlike
            // GetByShopID, it merges no defaults and changes no sizes. It returns null when there
            // is no row or the text is blank, and the text "null" also deserializes to null.
            var info = _ShopPrintTemplateRepository.Single(p => p.ShopID == _WorkContext.ShopID && p.CompID == _WorkContext.CompID, true);
            if (info == null || string.IsNullOrWhiteSpace(info.TicketTemplate))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<TicketTemplateConfig>(info.TicketTemplate);
        }

        public void RemoveCacheList()
        {
            // The key is the lowercased company code, then "ShopPrintTemplate" and "All", joined
            // by colons. For example, company code "ABC" gives "abc:ShopPrintTemplate:All". It
            // must match the key in GetCacheList, or removal will not affect the cached list.
            var key = string.Format("{0}:{1}:{2}", _WorkContext.CompCode.ToLower(), "ShopPrintTemplate", "All");
            LuckCache.CacheInstance.Remove(key);
        }

        List<ShopPrintTemplate> GetCacheList()
        {
            var key = string.Format("{0}:{1}:{2}", _WorkContext.CompCode.ToLower(), "ShopPrintTemplate", "All");
            // GetList is passed as the loader for the same key that RemoveCacheList removes, so
            // after a removal the list is fetched from the repository again.
            return LuckCache.CacheInstance.Get(key, () =>
            {
                return GetList();
            });

        }

        List<ShopPrintTemplate> GetList()
        {
            // Returns every template row of the current company, for all of its shops; callers
            // pick the shop by ShopID.
            return _ShopPrintTemplateRepository.Get(p => p.CompID == _WorkContext.CompID).ToList();
        }

        /// <summary>
        /// 保存门店打印模板
        /// </summary>
        /// <param name="model">打印模板Dto</param>
        /// <returns></returns>
        public ToResultJson APISaveShopPrintTemplate(APIShopPrintTemplateInputDto model)
        {
            /*
             * 在此处进行logo和二维码图片的转存
             */
            try
            {
                // The ticket template arrives as an object, so no JSON parsing is needed. Because
                // it is a reference type, the image conversion and width changes made through
                // templateConfig also change model.TicketTemplate, which is serialized below. An
                // exception, such as a null template or logo, is logged and swallowed, and the
                // save goes on with the model as it stands.
                TicketTemplateConfig templateConfig = model.TicketTemplate;
                if (templateConfig.logo.enable == 1 && !string.IsNullOrWhiteSpace(templateConfig.logo.value))
                {
                    templateConfig.logo.value = IOHelper.GenerateThumbByBase64(templateConfig.logo.value);
                }
                if (templateConfig.qrcode.enable == 1 && !string.IsNullOrWhiteSpace(templateConfig.qrcode.value))
                {
                    templateConfig.qrcode.value = IOHelper.GenerateThumbByBase64(templateConfig.qrcode.value);
                }
                //将标签数据的宽度8调整为9以兼容过去的模板设置
                #region
                if (templateConfig.header != null)
                {
                    foreach (var item in templateConfig.header)
                    {
                        item.size = item.size == 8 ? 9 : item.size;
                    }
                }
                if (templateConfig.top != null)
                {
                    foreach (var item in templateConfig.top)
                    {
                        item.size = item.size == 8 ? 9 : item.size;
                    }
                }
                if (templateConfig.bottom != null)
                {
                    foreach (var item in templateConfig.bottom)
                    {
                        item.size = item.size == 8 ? 9 : item.size;
                    }
                }
                if (templateConfig.footer != null)
                {
                    templateConfig.footer.size = templateConfig.footer.size == 8 ? 9 : templateConfig.footer.size;
                }
                #endregion
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("保存打印设置", ex);
            }
            /*
             * 门店版本特殊处理
             */
            List<ShopInfo> list = new ShopInfoService(_WorkContext).GetAll().Where(p => p.Id == _WorkContext.ShopID).ToList();


            var oldlist = new List<ShopPrintTemplate>();

            var totalList = GetCacheList();
            foreach (ShopInfo shop in list)
            {
                if (totalList.Any(p => p.ShopID == shop.Id))
                {
                    ShopPrintTemplate entity = totalList.Find(p => p.ShopID == shop.Id);
                    oldlist.Add(entity.DeepCopyByReflect());
                    // Only the ticket column and modify stamps change; the cloud, triplicate,
                    // kitchen, print setting and IsPrivite values of the existing row are kept.
                    entity.TicketTemplate = JsonConvert.SerializeObject(model.TicketTemplate);

                    entity.ModifyTime = DateTime.Now.ToLongValue();
                    entity.ModifyUid = _WorkContext.User.UID;
                    _ShopPrintTemplateRepository.Update(entity);
                }
                else
                {
                    // A new row gets only the ticket template and IsPrivite 1. GetByShopID later
                    // substitutes defaults for any other column that reads back blank.
                    ShopPrintTemplate entity = new ShopPrintTemplate();
                    entity.Id = IdWorker.Current.nextId();
                    entity.ShopID = shop.Id;
                    entity.TicketTemplate = JsonConvert.SerializeObject(model.TicketTemplate);
                    entity.IsPrivite = 1;
                    entity.Create(_WorkContext.User);
                    _ShopPrintTemplateRepository.Create(entity);
                    oldlist.Add(new ShopPrintTemplate());
                }
            }
            var result = _UnitOfWork.Commit() ? 1 : 0;
            // The log is written whether or not the commit succeeded, with the outcome byte
            // recording which.
            CreateLog(oldlist, model, ActionsType.Modified, I18n.T("分店打印模板", "zh_CN"), string.Format("【{0}】打印模板", _WorkContext.ShopName), (byte)result);
            if (result == 1)
            {
                RemoveCacheList();
                return new ToResultJson(1, "000000", I18n.T("修改成功", "zh_CN"));
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 根据门店id查找打印模板
        /// </summary>
        /// <param name="id">门店ID</param>
        /// <returns></returns>
        public APIShopPrintTemplateOutputDto APIGetByShopID(string id)
        {
            APIShopPrintTemplateOutputDto result = new APIShopPrintTemplateOutputDto();
            // Unlike GetByShopID, this does not clear the cache first, and it returns only the
            // ticket template.
            ShopPrintTemplate model = _ShopPrintTemplateRepository.Single(p => p.CompID == _WorkContext.CompID && p.ShopID == id, true);
            if (model != null)
            {
                if (model.TicketTemplate == "null" || string.IsNullOrWhiteSpace(model.TicketTemplate))
                {
                    // A blank column gives the default template with width 8 raised to 9 in
                    // header, top, bottom and footer; nothing is written back on this path.
                    result.TicketTemplate = ConfigureManager.TicketConfig;
                    //将标签数据的宽度8调整为9以兼容过去的模板设置
                    #region
                    if (result.TicketTemplate.header != null)
                    {
                        foreach (var item in result.TicketTemplate.header)
                        {
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    if (result.TicketTemplate.top != null)
                    {
                        foreach (var item in result.TicketTemplate.top)
                        {
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    if (result.TicketTemplate.bottom != null)
                    {
                        foreach (var item in result.TicketTemplate.bottom)
                        {
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    if (result.TicketTemplate.footer != null)
                    {
                        result.TicketTemplate.footer.size = result.TicketTemplate.footer.size == 8 ? 9 : result.TicketTemplate.footer.size;
                    }
                    #endregion
                }
                else
                {
                    // This is the same merge as GetByShopID, with two differences: an empty centre
                    // is not replaced, and missing default bottom labels are not inserted. Only
                    // top labels are inserted after "CardID", which is the only step that triggers
                    // a write-back.
                    result.TicketTemplate = JsonConvert.DeserializeObject<TicketTemplateConfig>(model.TicketTemplate);
                    #region 检查替换空的数组
                    //底部替换
                    foreach (var item in result.TicketTemplate.bottom)
                    {
                        var defaultTemplate = ConfigureManager.TicketConfig.bottom.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    //头部替换
                    foreach (var item in result.TicketTemplate.header)
                    {
                        var defaultTemplate = ConfigureManager.TicketConfig.header.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    //单号顶部替换
                    foreach (var item in result.TicketTemplate.top)
                    {
                        var defaultTemplate = ConfigureManager.TicketConfig.top.FirstOrDefault(p => p.key == item.key);
                        if (defaultTemplate != null)
                        {
                            item.name = defaultTemplate.name;
                            item.size = item.size == 8 ? 9 : item.size;
                        }
                    }
                    //新增单号区域内的标签项（预约就餐时间、外卖取餐时间）
                    //这里只做了单号区域内的标签插入
                    //如果后续想要默认添加到其他区域，那么可以修改代码或者手动在数组末尾添加
                    bool isModified = false;
                    foreach (var item in ConfigureManager.TicketConfig.top)
                    {
                        if (!result.TicketTemplate.top.Any(p => p.key == item.key))
                        {
                            // If no "CardID" label exists, IndexOf returns -1, so the label is
                            // inserted at the front of the top list.
                            var index = result.TicketTemplate.top.IndexOf(result.TicketTemplate.top.FirstOrDefault(it => it.key == "CardID"));
                            item.size = item.size == 8 ? 9 : item.size;
                            result.TicketTemplate.top.Insert(index + 1, item);
                            isModified = true;
                        }
                    }
                    if (result.TicketTemplate.footer != null)
                    {
                        result.TicketTemplate.footer.size = result.TicketTemplate.footer.size == 8 ? 9 : result.TicketTemplate.footer.size;
                        // The footer name is assigned under the same null check as the footer
                        // size.
                        result.TicketTemplate.footer.name = ConfigureManager.TicketConfig.footer.name;
                    }
                    result.TicketTemplate.logo.name = ConfigureManager.TicketConfig.logo.name;
                    result.TicketTemplate.qrcode.name = ConfigureManager.TicketConfig.qrcode.name;
                    #endregion
                    // Only the ticket column is rewritten, and only when a top label was inserted;
                    // the commit outcome does not change the returned result.
                    if (isModified)
                    {
                        model.TicketTemplate = JsonConvert.SerializeObject(result.TicketTemplate);
                        _ShopPrintTemplateRepository.Update(model);
                        _UnitOfWork.Commit();
                    }
                }
            }
            else
            {
                // The new row receives the default ticket template without the 8-to-9 width change
                // done in GetByShopID's create branch, and it leaves every other template column
                // unset.
                result.TicketTemplate = ConfigureManager.TicketConfig;

                ShopPrintTemplate newmodel = new ShopPrintTemplate()
                {
                    Id = IdWorker.Current.nextId(),
                    ShopID = id,
                    TicketTemplate = JsonConvert.SerializeObject(result.TicketTemplate),
                    IsPrivite = 1
                };
                newmodel.Create(_WorkContext.User);
                _ShopPrintTemplateRepository.Create(newmodel);
                // As in GetByShopID, the cache is cleared only after a successful commit, and the
                // default template is returned either way.
                var action = _UnitOfWork.Commit() ? 1 : 0;
                if (action == 1)
                {
                    RemoveCacheList();
                }
                CreateLog(null, newmodel, ActionsType.Add, I18n.T("分店打印模板", "zh_CN"), string.Format("创建分店【{0}】默认打印模板", _WorkContext.ShopName), (byte)action);
            }
            return result;
        }
    }
}
