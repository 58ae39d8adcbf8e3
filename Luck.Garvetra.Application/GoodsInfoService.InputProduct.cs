/*
 * Imports a batch of product rows for the current company. Each row is checked for a goods code
 * already in use and for a goods class id missing from the class tree. Failures are collected in
 * dicErr, keyed by the reported row number. Valid rows, with their custom field values, are queued
 * in the repositories. The unit of work is committed and a log is written only when no row failed.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商品信息
    /// </summary>
    public partial class GoodsInfoService : ServiceBase
    {
        public bool InputProduct(List<GoodsInfoInputDto> list, bool isgift, ref Dictionary<string, string> dicErr)
        {
            var service = new GoodsClassService(_WorkContext); 
            List<ZtreeBaseModel> goodscZtrees = service.GoodsClassZtree();

            // Goods are loaded once into memory. The filter covers only this company's rows with
            // IsDelete == 0, so codes of deleted goods do not count as duplicates.
            var goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0).ToList();
            bool iscommit = true;
            // i is the row number used in error messages. The first item is reported as row 4, the
            // second as row 5, and so on.
            int i = 4;
            foreach (var item in list)
            {
                bool bflag = true;

                // 商品编码不能重复
                if (goodsInfos.Any(p => p.GoodsCode == item.GoodsCode))
                {
                    iscommit = false;
                    bflag = false;
                    // A row that fails both checks gets a single entry. For example, row 5 first
                    // gets "第 5 行 : 商品编码(重复) ", and then "，商品分类(不存在)" is appended to it.
                    if (dicErr.Keys.Any(p => p == i.ToString()))
                    {
                        dicErr[i.ToString()] += "，商品编码(重复)";
                    }
                    else
                    {
                        dicErr.Add(i.ToString(), string.Format("第 {0} 行 : 商品编码(重复) ", i.ToString()));
                    }
                }


                // 分类不存在
                if (!goodscZtrees.Any(x => x.id == item.GoodsClass))
                {
                    iscommit = false;
                    bflag = false;
                    if (dicErr.Keys.Any(p => p == i.ToString()))
                    {
                        dicErr[i.ToString()] += "，商品分类(不存在)";
                    }
                    else
                    {
                        dicErr.Add(i.ToString(), string.Format("第 {0} 行 : 商品分类(不存在) ", i.ToString()));
                    }
                }

                // Failed rows still advance i, so later rows keep their reported numbers.
                if (!bflag) { i++; continue; }

                var model = new GoodsInfo();
                model.GoodsCode = item.GoodsCode;
                model.GoodsName = item.GoodsName;
                model.NameCode = item.NameCode;
                model.GoodsClass = item.GoodsClass;
                model.GoodsType = item.GoodsType;
                model.Price = item.Price;
                model.XPrice = item.XPrice;
                model.Images = item.Images;
                model.IsPoint = item.IsPoint;
                model.PointType = item.PointType;
                model.MinDiscount = item.MinDiscount;
                model.IsDiscount = item.IsDiscount;
                model.Remark = item.Remark;
                // The isgift flag applies to every row in the batch, and every imported row is put
                // on the shelf.
                model.IsGift = isgift ? 1 : 0;
                model.ExchangePoint = item.ExchangePoint;
                model.MeasureUnit = item.MeasureUnit;
                model.Specials = item.Specials;
                model.IsShelf = 1;
                model.ShopID = _WorkContext.ShopID;
                model.Id = IdWorker.Current.nextId();
                model.Create(_WorkContext.User);
                model.SetTenantId(_WorkContext.User);
                _GoodsInfoRepository.Create(model);
                // Adding the new model here means a repeated code later in the same batch is
                // flagged as a duplicate.
                goodsInfos.Add(model);

                foreach (var dto in item.CustomFields)
                {
                    var entity = new CustomFieldValue();
                    entity.InjectFrom(dto);
                    entity.Id = IdWorker.Current.nextId();
                    // ModelID links each field value to the Id assigned to the goods above.
                    entity.ModelID = model.Id;
                    entity.CompID = _WorkContext.CompID;
                    entity.SetTenantId(_WorkContext.User);
                    _CustomFieldValueRepository.Create(entity);
                }
                i++;
            }
            // If any row failed, the method returns false without committing.
            if (iscommit)
            {
                // The commit result is recorded in the log as 1 or 0.
                var success = _UnitOfWork.Commit() ? 1 : 0;
                CreateLog(null, list, Garvetra.Core.ActionsType.Create, I18n.T("商品管理"), "商品导入", (byte)success);
                return success > 0;
            }
            return false;
        }
    }
}
