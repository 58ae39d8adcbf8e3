/*
 * Imports a batch of goods rows together with their specifications, checking each row's goods code
 * against existing goods, combo codes, spec numbers and secondary codes, and its goods class
 * against the class tree. Rows that pass become goods records, custom field values and spec
 * records. Where a spec has an opening stock quantity, it also gets a purchase inbound order with
 * a detail line, a new or updated stock record and a stock change log. Each failing row adds or
 * extends an entry in dicErr keyed by its row number and clears a shared flag. The unit of work is
 * committed only when that flag is still set after every row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using System.Data.SqlClient;
using System.Linq.Expressions;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Utility;
using Luck.Garvetra.NPOI;
using System.Transactions;
using System.Data;
using Newtonsoft.Json;
using Luck.Common.Extensions;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService
    { 

        /// <summary>
        /// 规格批量导入
        /// </summary>
        /// <param name="list">导入数据</param>
        /// <param name="dicErr">错误信息</param>
        /// <returns></returns>
        public bool InputSpecsProduct(List<GoodsInfoInputDto> list, ref Dictionary<string, string> dicErr)
        {
            // The class service is built on the same work context, so the class tree it returns
            // belongs to the current company.
            GoodsClassService _GoodsClassService = new GoodsClassService(_WorkContext);
            //加载商品分类
            List<ZtreeBaseModel> zTree = _GoodsClassService.GoodsClassZtree(false);
            //已存在的所有商品
            var existAll = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            //规格键
            var skey = _GoodsSpecsKeyRepository.Get(z => z.CompID == _WorkContext.CompID);
            //规格值
            var sValue = _GoodsSpecsValueRepository.Get(z => z.CompID == _WorkContext.CompID);
            // The result of GetAll(false) is used only to test spec numbers against goods codes;
            // the row's own goods code is tested against existAll instead.
            var allFind = GetAll(false);

            //已经存在货号
            var existSpecss = _GoodsSpecsRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            //已经存在的副码
            var secondaryCodeFind = _GoodsSecondaryCodeRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID);
            //套餐编码 与编码相同
            var comBoHqFind = _ComboGoodsRepository.GetAll().Where(p => p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
            //逐行读取
            bool mark = true;
            // Row counter used both as the dicErr key and inside messages. It starts at 4 and is
            // incremented once per item whether or not the item is added, so the first item is
            // reported as row 4 and the third as row 6.
            int line = 4;
            foreach (var item in list)
            {
                // isAdd governs only this row, while mark covers the whole batch and decides at
                // the end whether anything is committed.
                bool isAdd = true;
                #region 验证
                // All five checks run even after one fails, so a single row can collect several
                // messages under one key.
                if (existAll.Any(p => p.GoodsCode == item.GoodsCode))
                {
                    mark = false;
                    isAdd = false;
                    // The first failure for a row creates a message with the row prefix; later
                    // ones append with a full-width comma. For example, row 5 with a duplicate
                    // code and an unknown class ends as "第 5 行 : 商品编码(重复) ，商品分类(不存在)".
                    if (dicErr.Keys.Any(p => p == line.ToString()))
                    {
                        dicErr[line.ToString()] = dicErr[line.ToString()] + "，商品编码(重复)";
                    }
                    else
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 商品编码(重复) ", line.ToString()));
                    }
                }
                // A goods code may not equal any live combo code of the company.
                if (comBoHqFind.Any(p => p.ComboCode==item.GoodsCode && p.IsDelete == 0))
                {
                    mark = false;
                    isAdd = false;
                    if (dicErr.Keys.Any(p => p == line.ToString()))
                    {
                        dicErr[line.ToString()] = dicErr[line.ToString()] + "，商品编码和套餐编码(重复)";
                    }
                    else
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 商品编码和套餐编码(重复) ", line.ToString()));
                    }
                }

                // A goods code may not equal any live spec number of the company either.
                if (existSpecss.Any(p => p.SpecsNo == item.GoodsCode && p.IsDelete == 0))
                {
                    mark = false;
                    isAdd = false;
                    if (dicErr.Keys.Any(p => p == line.ToString()))
                    {
                        dicErr[line.ToString()] = dicErr[line.ToString()] + "，商品编码和货号(重复)";
                    }
                    else
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 商品编码和货号(重复)", line.ToString()));
                    }
                }
                //副码
                if (secondaryCodeFind.Any(p => p.SecondaryCode == item.GoodsCode))
                {
                    mark = false;
                    isAdd = false;
                    if (dicErr.Keys.Any(p => p == line.ToString()))
                    {
                        dicErr[line.ToString()] = dicErr[line.ToString()] + "，商品编码和副码(重复)";
                    }
                    else
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 商品编码和副码(重复)", line.ToString()));
                    }
                }
                //验证商品分类
                if (!zTree.Any(x => x.id == item.GoodsClass))
                {
                    mark = false;
                    isAdd = false;
                    if (dicErr.Keys.Any(p => p == line.ToString()))
                    {
                        dicErr[line.ToString()] = dicErr[line.ToString()] + "，商品分类(不存在)";
                    }
                    else
                    {
                        dicErr.Add(line.ToString(), string.Format("第 {0} 行 : 商品分类(不存在) ", line.ToString()));
                    }
                }
                #endregion

                // Only rows that passed every check above are built and handed to the
                // repositories.
                if (isAdd)
                {
                    #region 添加
                    // Most fields are copied straight from the import row.
                    GoodsInfo _GoodsInfo = new GoodsInfo();
                    _GoodsInfo.GoodsCode = item.GoodsCode;
                    _GoodsInfo.GoodsName = item.GoodsName;
                    _GoodsInfo.NameCode = item.NameCode;
                    _GoodsInfo.GoodsClass = item.GoodsClass;
                    _GoodsInfo.GoodsType = item.GoodsType;
                    _GoodsInfo.Price = item.Price;
                    _GoodsInfo.XPrice = item.XPrice;
                    _GoodsInfo.Images = item.Images;
                    _GoodsInfo.IsPoint = item.IsPoint;
                    _GoodsInfo.PointType = item.PointType;
                    _GoodsInfo.MinDiscount = item.MinDiscount;
                    _GoodsInfo.IsDiscount = item.IsDiscount;
                    _GoodsInfo.Remark = item.Remark;
                    // IsGift, IsShelf and SpecsType are fixed here regardless of the input, so
                    // imported goods are always on shelf and marked as having specs.
                    _GoodsInfo.IsGift = 0;
                    _GoodsInfo.ExchangePoint = item.ExchangePoint;
                    _GoodsInfo.MeasureUnit = item.MeasureUnit;
                    _GoodsInfo.Specials = item.Specials;
                    _GoodsInfo.IsShelf = 1;
                    _GoodsInfo.SpecsType = 1;
                    _GoodsInfo.ShopID = _WorkContext.ShopID;
                    // The goods Id is generated before custom fields and specs are built, because
                    // both store it as their parent reference.
                    _GoodsInfo.Id = IdWorker.Current.nextId();
                    _GoodsInfo.Create(_WorkContext.User);
                    _GoodsInfo.SetTenantId(_WorkContext.User);
                    //自定义字段保存
                    foreach (var itemCustom in item.CustomFields)
                    {
                        CustomFieldValue model = new CustomFieldValue();
                        // InjectFrom copies same-named properties from the input field, and the
                        // Id, ModelID and CompID set below then overwrite whatever it copied.
                        model.InjectFrom(itemCustom);
                        model.Id = IdWorker.Current.nextId();
                        model.ModelID = _GoodsInfo.Id;
                        model.CompID = _WorkContext.CompID;
                        model.SetTenantId(_WorkContext.User);
                        _CustomFieldValueRepository.Create(model);
                    }
                    // Collects spec entries across every spec of this goods; it is serialized into
                    // the goods' SpecsList once all specs are processed.
                    List<GoodsSpecsListDto> lstSpecs = new List<GoodsSpecsListDto>();
                    //循环
                    if (item.SpecsList != null && item.SpecsList.Count > 0)
                    {
                        // Spec numbers of this row, checked one by one for clashes before any spec
                        // is built.
                        var spicList = item.SpecsList.Select(x => x.SpecsNo).ToArray();
                        string specsMes = string.Empty;
                        //已经存在货号
                        foreach (var itemSpescNo in spicList)
                        {
                            // Blank or whitespace spec numbers are skipped and raise no message.
                            if (!string.IsNullOrWhiteSpace(itemSpescNo))
                            {
                                // A spec number may not repeat the goods code of the same row.
                                if (itemSpescNo == _GoodsInfo.GoodsCode)
                                {
                                    specsMes += string.Format("{0} 货号已存在(商品编码)\n", itemSpescNo);
                                }
                                if (comBoHqFind.Any(x => x.CompID == _WorkContext.CompID  && x.ComboCode == itemSpescNo))
                                {
                                    specsMes += string.Format("{0} 货号已存在(套餐编码)\n", itemSpescNo);
                                }
                                // The spec number is also checked against goods codes from
                                // GetAll(false), separately from the goods-code checks above.
                                if (allFind.Any(x =>x.CompID == _WorkContext.CompID  && x.GoodsCode == itemSpescNo))
                                {
                                    specsMes += string.Format("{0} 货号已存在(商品编码)\n", itemSpescNo);
                                }
                                if (secondaryCodeFind.Any(x =>x.SecondaryCode == itemSpescNo && x.CompID == _WorkContext.CompID))
                                {
                                    specsMes += string.Format("{0} 货号已存在(商品副码)\n", itemSpescNo);
                                }

                                // Secondary codes supplied in the same import row are checked too,
                                // not only those already stored.
                                if (item.codeList != null && item.codeList.Any(x => x.SecondaryCode == itemSpescNo))
                                {
                                    specsMes += string.Format("{0} 货号已存在(商品副码)\n", itemSpescNo);
                                }
                                if (existSpecss.Any(x =>x.CompID==_WorkContext.CompID && x.SpecsNo == itemSpescNo))
                                {
                                    specsMes += string.Format("{0} 货号已存在(货号)\n", itemSpescNo);
                                }
                            }
                        }
                        // All clashes for this row are joined into one newline-separated message.
                        // Unlike the earlier checks, this sets isAdd only after the row was
                        // already accepted, so the building below still runs. The failure shows up
                        // only through mark, which blocks the commit.
                        if (!string.IsNullOrWhiteSpace(specsMes))
                        {
                            mark = false;
                            isAdd = false;
                            if (dicErr.Keys.Any(p => p == line.ToString()))
                            {
                                dicErr[line.ToString()] = dicErr[line.ToString()] + "，" + specsMes;
                            }
                            else
                            {
                                dicErr.Add(line.ToString(), string.Format("第 {0} 行 : {1}", line.ToString(), specsMes));
                            }
                        }
                        // Rows passed to BuildSpecs for every spec of this goods; whatever it
                        // holds after the loop is created in one call.
                        var listSpecsList = new List<GoodsSpecsList>();
                        foreach (var gs in item.SpecsList)
                        {
                            GoodsSpecs m = new GoodsSpecs();
                            // A spec that comes with an Id keeps it and is later updated; one
                            // without an Id gets a new Id and is created.
                            m.Id = string.IsNullOrWhiteSpace(gs.Id) ? IdWorker.Current.nextId() : gs.Id;
                            m.GoodsId = _GoodsInfo.Id;
                            m.SpecsNo = gs.SpecsNo;
                            m.XPrice = gs.XPrice;
                            m.Price = gs.Price;
                            m.Specials = gs.Specials;
                            m.IsDelete = 0;
                            m.CreateTime = DateTime.Now.ToLongValue();
                            m.IsEnable = gs.IsEnable;
                            m.CompID = _WorkContext.CompID;
                            // Detail list for this one spec; it is serialized into SpecsDetail
                            // once up to three key/value pairs are processed.
                            List<GoodsSpecsDetailDto> listDetail = new List<GoodsSpecsDetailDto>();
                            //规格键值1
                            if (!string.IsNullOrEmpty(gs.SpecsKeyID1) && !string.IsNullOrEmpty(gs.SpecsValueID1))
                            {
                                // Each of the three slots is handled only when both its key ID and
                                // value ID are non-empty, and the slot index 1, 2 or 3 is passed
                                // along with the spec's Id.
                                BuildSpecs(_GoodsInfo.Id, 1, m.Id, gs.SpecsKeyID1, gs.SpecsValueID1, skey, sValue, listDetail,
                                lstSpecs, listSpecsList);
                            }
                            //规格键值2
                            if (!string.IsNullOrEmpty(gs.SpecsKeyID2) && !string.IsNullOrEmpty(gs.SpecsValueID2))
                            {
                                BuildSpecs(_GoodsInfo.Id, 2, m.Id, gs.SpecsKeyID2, gs.SpecsValueID2, skey, sValue, listDetail,
                                lstSpecs, listSpecsList);
                            }
                            //规格键值3
                            if (!string.IsNullOrEmpty(gs.SpecsKeyID3) && !string.IsNullOrEmpty(gs.SpecsValueID3))
                            {
                                BuildSpecs(_GoodsInfo.Id, 3, m.Id, gs.SpecsKeyID3, gs.SpecsValueID3, skey, sValue, listDetail,
                                lstSpecs, listSpecsList);
                            }
                            // When no slot had a complete pair, SpecsDetail is left unset rather
                            // than set to an empty JSON array.
                            if (listDetail.Count > 0)
                            {
                                m.SpecsDetail = JsonConvert.SerializeObject(listDetail);
                            }
                            //修改
                            if (!string.IsNullOrWhiteSpace(gs.Id))
                            {
                                // The choice between update and create follows the same test on
                                // gs.Id that picked m.Id above.
                                _GoodsSpecsRepository.Update(m);
                            }
                            //新增
                            else
                            {
                                _GoodsSpecsRepository.Create(m);
                            }
                            //库存
                            if (gs.StockNum > 0)
                            {
                                //入库单
                                InventoryOrder order = new InventoryOrder();
                                // A positive StockNum is recorded as a purchase inbound order with
                                // one detail line. Zero or negative quantities skip the whole
                                // stock path.
                                order.Id = IdWorker.Current.nextId();
                                order.BillType = ((int)BillTypeEnum.Purchase);
                                // The bill code is derived from the order's own Id, so the Id must
                                // be assigned first.
                                order.BillCode = SingleNumGenerator.AutoGenerateBillCode(order.Id, BillTypeEnum.Purchase);
                                order.SupplierID = gs.SupplierId;
                                // Total money is the spec's XPrice times the quantity; for
                                // example, 8 × 20 gives 160.
                                order.TotalMoney = gs.XPrice * gs.StockNum;
                                order.Number = gs.StockNum;
                                order.ShopID = _WorkContext.ShopID;
                                order.CompID = _WorkContext.CompID;
                                order.Create(_WorkContext.User);
                                _InventoryOrderRepository.Create(order);
                                //入库单明细
                                InventoryOrderDetail detail = new InventoryOrderDetail();
                                detail.Id = IdWorker.Current.nextId();
                                detail.ManType = ((int)JobType.Manual);
                                detail.BillCode = order.BillCode;
                                // The batch number is generated from the order's bill code, so the
                                // order must be built before the detail.
                                detail.BatchCode = SingleNumGenerator.AutoBatchNo(order.BillCode);
                                detail.CompID = _WorkContext.CompID;
                                detail.GoodsCode = _GoodsInfo.GoodsCode;
                                detail.GoodsID = _GoodsInfo.Id;
                                detail.GoodsName = _GoodsInfo.GoodsName;
                                detail.GoodsPrice = gs.XPrice;
                                detail.Number = gs.StockNum;
                                detail.ShopID = _WorkContext.ShopID;
                                // The detail reuses the order's creation time so both records
                                // carry the same timestamp.
                                detail.CreateTime = order.CreateTime;
                                detail.SpecsId = m.Id;
                                detail.Create(_WorkContext.User);
                                _InventoryOrderDetailRepository.Create(detail);
                                //更新库存
                                Expression<Func<GoodsStock, bool>> exp;
                                // The stock lookup is narrowed to this spec when the detail has a
                                // SpecsId, and falls back to goods-level stock when it does not.
                                if (!string.IsNullOrWhiteSpace(detail.SpecsId))
                                {
                                    exp = (x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == detail.GoodsID && x.SpecsId == detail.SpecsId);
                                }
                                else
                                {
                                    exp = (x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.GoodsID == detail.GoodsID);
                                }
                                GoodsStock goodsStockModel = _GoodsStockRepository.Find(exp);
                                // Stays 0 when no stock record exists, which makes the log below
                                // show the change from zero.
                                decimal oldStockNum = 0;
                                if (goodsStockModel == null)
                                {
                                    // A first stock record takes the spec's XPrice as its average
                                    // price and the imported quantity as its stock.
                                    var goodsStock = new GoodsStock { CompID = _WorkContext.CompID };
                                    goodsStock.Id = IdWorker.Current.nextId();
                                    goodsStock.AveragePrice = gs.XPrice;
                                    goodsStock.GoodsCode = detail.GoodsCode;
                                    goodsStock.GoodsID = detail.GoodsID;
                                    goodsStock.GoodsName = detail.GoodsName;
                                    goodsStock.ShopID = _WorkContext.ShopID;
                                    goodsStock.SpecsId = m.Id;
                                    goodsStock.StockNum = detail.Number;
                                    goodsStockModel = goodsStock;
                                    goodsStockModel.Create(_WorkContext.User);
                                    _GoodsStockRepository.Create(goodsStockModel);
                                }
                                else
                                {
                                    oldStockNum = goodsStockModel.StockNum;
                                    // Weighted average over old and new stock. For example, 10
                                    // units at 5 plus 20 at 8 gives 50 + 160 = 210 over 30 units,
                                    // an average of 7.
                                    decimal totalMoney = oldStockNum * goodsStockModel.AveragePrice + detail.GoodsPrice * detail.Number;
                                    goodsStockModel.StockNum = (oldStockNum + detail.Number);
                                    // The average is passed through CommonUtil.Precision with 0
                                    // before being stored.
                                    var averPrice = CommonUtil.Precision(totalMoney / (oldStockNum + detail.Number), 0);
                                    goodsStockModel.AveragePrice = averPrice;
                                    goodsStockModel.Modify(_WorkContext.User);
                                    _GoodsStockRepository.Update(goodsStockModel);
                                }
                                //库存变更日志
                                GoodsStockChangeLog logModel = new GoodsStockChangeLog();
                                logModel.Id = IdWorker.Current.nextId();
                                logModel.ActionType = ((int)EnumActionType.ChangeOut);
                                // A null or empty batch code is stored as an empty string.
                                logModel.BatchCode = string.IsNullOrEmpty(detail.BatchCode) == true ? "" : detail.BatchCode;
                                logModel.BillCode = order.BillCode;
                                logModel.OldQty = oldStockNum;
                                logModel.ChangeQty = detail.Number;
                                // NewQty is old plus added; for example, 10 + 20 gives 30, or 0 +
                                // 20 for a freshly created stock record.
                                logModel.NewQty = (oldStockNum + detail.Number);
                                logModel.ChangeShopID = _WorkContext.ShopID;
                                logModel.ShopID = _WorkContext.ShopID;
                                // The remark text is passed through I18n.T like other user-facing
                                // strings here.
                                logModel.Remark = I18n.T("商品进货入库");
                                logModel.CompID = _WorkContext.CompID;
                                logModel.SpecsId = m.Id;
                                logModel.GoodsID = detail.GoodsID;
                                logModel.GoodsName = detail.GoodsName;
                                logModel.GoodsCode = detail.GoodsCode;
                                logModel.Create(_WorkContext.User);
                                _GoodsStockChangeLogRepository.Create(logModel);
                            }
                        }
                        // All spec-list rows of this goods are created in one call after every
                        // spec has been processed.
                        _GoodsSpecsListRepository.Create(listSpecsList);
                        if (lstSpecs.Count > 0)
                        {
                            // The goods' SpecsList is set only when at least one spec entry was
                            // collected.
                            _GoodsInfo.SpecsList = JsonConvert.SerializeObject(lstSpecs);
                        }
                    }
                    // The goods record itself is created last, after its custom fields, specs and
                    // stock records were handed to the repositories.
                    _GoodsInfoRepository.Create(_GoodsInfo);
                    #endregion
                }
                // The counter advances for skipped rows too, so reported row numbers stay aligned
                // with the input order.
                line++;
            }

            if (mark)
            {
                // One commit persists everything queued for every row; it is reached only when no
                // row set mark to false.
                bool result = _UnitOfWork.Commit();
                int rst = result == true ? 1 : 0;
                // The commit result is logged as 1 or 0 together with the whole input list.
                CreateLog(null, list, ActionsType.Insert, I18n.T("商品管理"), "商品导入", (byte)rst);
                return result;
            }
            else
            {
                // When any row failed, the method returns false without calling Commit, and dicErr
                // holds one message per failing row.
                return false;
            }
        }
    }
}
