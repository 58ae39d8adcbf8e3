/*
 * Manages flavor option groups for goods: company-wide reusable templates (IsTemplate=1) and
 * flavors attached to one goods item (IsTemplate=0), each group owning a list of option values.
 * Reads go through raw SQL on the read connection to fetch the group rows, then one repository
 * query loads every value for those groups, which are grouped back onto their DTOs in memory. Add,
 * update and delete queue changes on two repositories that share the unit of work, call Commit
 * once, map its result to a status, code and message, and then write an audit log entry. The last
 * method turns an order line's stored flavor JSON into a display string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Common.Core;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Repository;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 菜品属性服务类
    /// </summary>
    public class GoodsFlavorService : ServiceBase
    {
        /// <summary>
        /// Repository for flavor group rows, bound to the unit of work's write and read contexts so
        /// its changes are saved by _UnitOfWork.Commit().
        /// </summary>
        private readonly IGoodsFlavorRepository _GoodsFlavorRepository;
        /// <summary>
        /// Repository for the option values of a flavor group; it shares the same unit of work, so
        /// header and value changes are committed together.
        /// </summary>
        private readonly IGoodsFlavorValueRepository _GoodsFlavorValueRepository;

        /// <summary>
        /// Builds both repositories from the context the base class holds, so every query below is
        /// scoped by the current CompID.
        /// </summary>
        public GoodsFlavorService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            this._GoodsFlavorRepository = new GoodsFlavorRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._GoodsFlavorValueRepository = new GoodsFlavorValueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取菜品属性模板分页数据
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="searchKey"></param>
        /// <returns></returns>
        public List<GoodsFlavorDto> GetGoodsFlavorTemplatePage(int page, int rows, string searchKey, out int total)
        {
            // Only undeleted templates of the current company are listed; searchKey is passed as a
            // bound parameter rather than formatted into the text.
            var sbSQL = new StringBuilder();
            object param = null;
            sbSQL.Append(" select Id as FlavorID,GoodsID,FlavorName,SelectType,IsMustBeSelected,MinSelectedItems,MaxSelectedItems ");
            sbSQL.AppendFormat(" from tbl_goods_flavor where CompID={0} and IsTemplate=1 and IsDelete=0 ", _WorkContext.CompID);
            //关键词查询
            if (!string.IsNullOrWhiteSpace(searchKey))
            {
                sbSQL.Append(" and FlavorName like @SearchKey ");
                // Wrapping the key in % makes it a contains match, e.g. "spic" matches "Extra
                // spicy".
                param = new { SearchKey = "%" + searchKey + "%" };
            }
            sbSQL.Append(" ORDER BY CreateTime desc  ");
            //分页
            string limitSql = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS with the following FOUND_ROWS() makes MySQL report how many rows
            // the inner query matched before LIMIT, so the second result set carries the full
            // count for the pager alongside one page of rows.
            string sqlPageStr = string.Format(" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sbSQL.ToString(), limitSql);
            var mDapperRespository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            var dataList = mDapperRespository.GetPaged<GoodsFlavorDto>(sqlPageStr, out total, param);
            // An empty page returns a new empty list, never null, and skips the value query.
            if (dataList == null || !dataList.Any())
            {
                return new List<GoodsFlavorDto>();
            }
            // FlavorID holds the table Id as a string, so it is parsed back to long to build the
            // list of group ids.
            List<long> Ids = dataList.Select(p => long.Parse(p.FlavorID)).ToList();
            // One query fetches the values of every group on the page instead of one query per
            // group.
            var dataFlavorValueList = _GoodsFlavorValueRepository.Get(p => p.CompID == _WorkContext.CompID
                && Ids.Contains(p.FlavorID));

            foreach (var item in dataList)
            {
                // Each group starts with an empty list, so groups with no values come back with
                // ItemList empty rather than null.
                item.ItemList = new List<GoodsFlavorValueDto>();
                if (dataFlavorValueList.Any(p => p.FlavorID == long.Parse(item.FlavorID)))
                {
                    item.ItemList = dataFlavorValueList.Where(p => p.FlavorID == long.Parse(item.FlavorID)).Select(p => new GoodsFlavorValueDto()
                    {
                        FlavorValueID = p.Id.ToString(),
                        FlavorID = p.FlavorID.ToString(),
                        ItemName = p.ItemName,
                        ItemPrice = p.ItemPrice,
                        IsSelected = p.IsSelected
                    }).ToList();
                }
            }
            return dataList;
        }

        /// <summary>
        /// 获取菜品规格模板详情
        /// </summary>
        /// <param name="flavorId"></param>
        /// <returns></returns>
        public GoodsFlavorDto FindGoodsFlavorTemplateInfo(long flavorId)
        {
            // Only an undeleted template of the current company matches; a per-goods flavor with
            // the same Id is not returned.
            var dataGoodsFlavor = _GoodsFlavorRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsTemplate == 1
                && p.IsDelete == 0 && p.Id == flavorId);
            if (dataGoodsFlavor == null)
            {
                // A missing record yields a blank DTO instead of null, so callers must check its
                // fields to tell it apart.
                return new GoodsFlavorDto();
            }
            var flavorDto = new GoodsFlavorDto();
            flavorDto.FlavorID = dataGoodsFlavor.Id.ToString();
            flavorDto.GoodsID = dataGoodsFlavor.GoodsID;
            flavorDto.FlavorName = dataGoodsFlavor.FlavorName;
            flavorDto.SelectType = dataGoodsFlavor.SelectType;
            flavorDto.IsMustBeSelected = dataGoodsFlavor.IsMustBeSelected;
            flavorDto.MinSelectedItems = dataGoodsFlavor.MinSelectedItems;
            flavorDto.MaxSelectedItems = dataGoodsFlavor.MaxSelectedItems;
            flavorDto.ItemList = new List<GoodsFlavorValueDto>();

            var dataFlavorValueList = _GoodsFlavorValueRepository.Get(p => p.CompID == _WorkContext.CompID
                && p.FlavorID == dataGoodsFlavor.Id);
            // ItemList stays an empty list when no value rows are returned.
            if (dataFlavorValueList != null)
            {
                flavorDto.ItemList = dataFlavorValueList.Select(p => new GoodsFlavorValueDto()
                {
                    FlavorValueID = p.Id.ToString(),
                    FlavorID = p.FlavorID.ToString(),
                    ItemName = p.ItemName,
                    ItemPrice = p.ItemPrice,
                    IsSelected = p.IsSelected
                }).ToList();
            }
            return flavorDto;
        }

        /// <summary>
        /// 添加模板属性
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson AddGoodsFlavorTemplate(GoodsFlavorDto dto)
        {
            // Rejects the request when two values share a name after trimming, e.g. "Spicy" and "
            // Spicy "; the comparison is case-sensitive, and ItemList and every ItemName are
            // dereferenced here.
            if (dto.ItemList.GroupBy(p => p.ItemName.Trim()).Where(p => p.Count() > 1).Any())
            {
                return new ToResultJson(0, "220801"); //重复
            }

            var model = new GoodsFlavor();
            // Ids come from the IdWorker generator rather than the database, so the child values
            // can point at model.Id before anything is saved.
            model.Id = IdWorker.Current.nextId().ToLong();
            // Templates carry an empty GoodsID; they belong to the company, not to one goods item.
            model.GoodsID = string.Empty;
            model.FlavorName = dto.FlavorName;
            model.SelectType = dto.SelectType;
            model.IsMustBeSelected = dto.IsMustBeSelected;
            model.MinSelectedItems = dto.MinSelectedItems;
            model.MaxSelectedItems = dto.MaxSelectedItems;
            model.IsTemplate = 1;
            model.IsDelete = 0;
            model.CreateUid = _WorkContext.UID;
            model.CreateTime = DateTime.Now.ToLongValue();
            model.ShopID = _WorkContext.ShopID;
            model.CompID = _WorkContext.CompID;
            // Only queued here; nothing is written until Commit below, so the header and its
            // values are saved together or not at all.
            _GoodsFlavorRepository.Create(model);

            //添加属性值
            var listFlavorValue = new List<GoodsFlavorValue>();
            foreach (var item in dto.ItemList)
            {
                var flavorValue = new GoodsFlavorValue();
                flavorValue.Id = IdWorker.Current.nextId().ToLong();
                flavorValue.FlavorID = model.Id;
                // The name is stored as posted, untrimmed; trimming applies only to the duplicate
                // check.
                flavorValue.ItemName = item.ItemName;
                flavorValue.ItemPrice = item.ItemPrice;
                flavorValue.IsSelected = item.IsSelected;
                flavorValue.ShopID = model.ShopID;
                flavorValue.CompID = model.CompID;
                listFlavorValue.Add(flavorValue);
            }
            _GoodsFlavorValueRepository.Create(listFlavorValue);
            ToResultJson result = new ToResultJson();
            // The commit result alone decides status 1 or 0 and the code and message that follow.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "添加失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "添加成功！";
            }
            #region  日志
            {
                // The log records only the new header with no previous state; the created values
                // are not included.
                CreateLog(null, model, ActionsType.Add, I18n.T("新增商品规格模板"), result.msg, (byte)result.status);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 修改模板属性
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateGoodsFlavorTemplate(GoodsFlavorDto dto)
        {
            // FlavorID arrives as a string; a non-numeric value makes long.Parse throw before any
            // lookup.
            var flavorID = long.Parse(dto.FlavorID);
            var model = _GoodsFlavorRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 &&
            p.IsTemplate == 1 && p.Id == flavorID);
            if (model == null)
            {
                return new ToResultJson(0, "220802"); //记录不存在
            }
            // The duplicate-name check runs only after the record is known to exist, so a missing
            // record reports 220802 first.
            if (dto.ItemList.GroupBy(p => p.ItemName.Trim()).Where(p => p.Count() > 1).Any())
            {
                return new ToResultJson(0, "220801"); //重复
            }
            // The snapshot is taken before the fields are overwritten, so the log can compare the
            // old and new header.
            var oldModel = model.DeepCopyByReflect();
            model.FlavorName = dto.FlavorName;
            model.SelectType = dto.SelectType;
            model.IsMustBeSelected = dto.IsMustBeSelected;
            model.MinSelectedItems = dto.MinSelectedItems;
            model.MaxSelectedItems = dto.MaxSelectedItems;
            model.ModifyUid = _WorkContext.UID;
            model.ModifyTime = DateTime.Now.ToLongValue();
            _GoodsFlavorRepository.Update(model);

            //删除原属性值
            var oldFlavorValueList = _GoodsFlavorValueRepository.Get(p => p.CompID == _WorkContext.CompID && p.FlavorID == model.Id);

            // All existing values are removed and the posted list is inserted again in full, so
            // any value left out of dto.ItemList is dropped.
            _GoodsFlavorValueRepository.Delete(p => p.CompID == _WorkContext.CompID && p.FlavorID == model.Id);

            //添加属性值
            var listFlavorValue = new List<GoodsFlavorValue>();
            foreach (var item in dto.ItemList)
            {
                var flavorValue = new GoodsFlavorValue();
                // Posted items that already have a FlavorValueID keep that id, so a kept value
                // keeps its identity across the delete and re-insert; only new items get a
                // generated id.
                if (string.IsNullOrWhiteSpace(item.FlavorValueID))
                {
                    flavorValue.Id = IdWorker.Current.nextId().ToLong();
                }
                else
                {
                    flavorValue.Id = long.Parse(item.FlavorValueID);
                }
                flavorValue.FlavorID = model.Id;
                flavorValue.ItemName = item.ItemName;
                flavorValue.ItemPrice = item.ItemPrice;
                flavorValue.IsSelected = item.IsSelected;
                // Shop and company are copied from the stored header rather than the current
                // context, so values stay with the template's original shop.
                flavorValue.ShopID = model.ShopID;
                flavorValue.CompID = model.CompID;
                listFlavorValue.Add(flavorValue);
            }
            _GoodsFlavorValueRepository.Create(listFlavorValue);

            ToResultJson result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "修改失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "修改成功！";
            }
            #region  日志
            {
                // The log pairs header and values before and after the change so both parts of the
                // edit are recorded.
                var newData = new { Flavor = model, FlavorValue = listFlavorValue };
                var existingData = new { Flavor = oldModel, FlavorValue = oldFlavorValueList };
                CreateLog(existingData, newData, ActionsType.Update, I18n.T("修改商品规格模板"), result.msg, (byte)result.status);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 删除模板属性
        /// </summary>
        /// <param name="flavorId"></param>
        /// <returns></returns>
        public ToResultJson DeleteGoodsFlavorTemplate(long flavorId)
        {
            var model = _GoodsFlavorRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 &&
            p.IsTemplate == 1 && p.Id == flavorId);
            if (model == null)
            {
                return new ToResultJson(0, "220802"); //记录不存在
            }
            var oldModel = model.DeepCopyByReflect();
            // Deletion is soft: the row stays with IsDelete=1 and the delete user and time, and
            // its value rows are left as they are.
            model.IsDelete = 1;
            model.DeleteUid = _WorkContext.UID;
            model.DeleteTime = DateTime.Now.ToLongValue();
            _GoodsFlavorRepository.Update(model);
            ToResultJson result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status != 1)
            {
                result.code = "009902";
                result.msg = "删除失败！";
            }
            else
            {
                result.code = "000000";
                result.msg = "删除成功！";
            }
            #region  日志
            {
                // Old and new copies differ only in the delete flag, user and time.
                CreateLog(oldModel, model, ActionsType.Remove, I18n.T("删除商品规格模板"), result.msg, (byte)result.status);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// 通过菜品ID获取获取属性列表
        /// </summary>
        /// <param name="goodsId"></param>
        /// <returns></returns>
        public List<GoodsFlavorDto> GetGoodsFlavorListByGoodsID(string goodsId)
        {
            // Returns the non-template flavors of one goods item, newest first, with no paging.
            var sbSQL = new StringBuilder();
            sbSQL.Append(" select Id as FlavorID,GoodsID,FlavorName,SelectType,IsMustBeSelected,MinSelectedItems,MaxSelectedItems ");
            sbSQL.AppendFormat(" from tbl_goods_flavor where CompID={0} and IsTemplate=0 and IsDelete=0 ", _WorkContext.CompID);
            // goodsId is escaped before being quoted into the SQL; a null goodsId formats as an
            // empty string, giving GoodsID = ''.
            sbSQL.AppendFormat(" and GoodsID ='{0}' ", goodsId == null ? null : MySqlHelper.EscapeString(goodsId));
            sbSQL.Append(" ORDER BY CreateTime desc  ");
            var mDapperRespository = new MySqlDapperRepository(_WorkContext.ReadConnectString);
            var dataList = mDapperRespository.Get<GoodsFlavorDto>(sbSQL.ToString());
            if (dataList == null || !dataList.Any())
            {
                return new List<GoodsFlavorDto>();
            }
            List<long> Ids = dataList.Select(p => long.Parse(p.FlavorID)).ToList();
            var dataFlavorValueList = _GoodsFlavorValueRepository.Get(p => p.CompID == _WorkContext.CompID
                && Ids.Contains(p.FlavorID));

            foreach (var item in dataList)
            {
                item.ItemList = new List<GoodsFlavorValueDto>();
                // The id is parsed once per group and reused in both lambdas below.
                long flavorID = long.Parse(item.FlavorID);
                if (dataFlavorValueList.Any(p => p.FlavorID == flavorID))
                {
                    item.ItemList = dataFlavorValueList.Where(p => p.FlavorID == flavorID).Select(p => new GoodsFlavorValueDto()
                    {
                        FlavorValueID = p.Id.ToString(),
                        FlavorID = p.FlavorID.ToString(),
                        ItemName = p.ItemName,
                        ItemPrice = p.ItemPrice,
                        IsSelected = p.IsSelected
                    }).ToList();
                }
            }
            return dataList;
        }

        #region 订单相关

        /// <summary>
        /// 转为属性值字符串
        /// </summary>
        /// <param name="GoodsFlavorJson"></param>
        /// <param name="IsShowPrice">是否显示加价</param>
        /// <returns></returns>
        public string GetGoodsFlavorStr(string GoodsFlavorJson, bool IsShowPrice = true)
        {
            // The input is expected to be a JSON array of order flavor values; blank input returns
            // "" without deserializing.
            string result = "";
            if (string.IsNullOrWhiteSpace(GoodsFlavorJson))
            {
                return "";
            }
            var jsondata = JsonConvert.DeserializeObject<List<OrderDetailGoodsFlavorValueDto>>(GoodsFlavorJson);
            foreach (var item in jsondata)
            {
                if (IsShowPrice)
                {
                    // Each entry becomes its name with the price in brackets, e.g.
                    // "Spicy(￥2),Large(￥0.5)"; with IsShowPrice false the result is "Spicy,Large".
                    result += $"{item.ItemName}(￥{item.ItemPrice.RemoveZero()}),";
                }
                else
                {
                    result += $"{item.ItemName},";
                }
            }
            if (!string.IsNullOrWhiteSpace(result))
            {
                // Removes the trailing comma left by the last entry; an empty array skips this and
                // returns "".
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }


        #endregion
    }
}
