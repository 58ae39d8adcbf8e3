/*
 * Manages a company's goods classes as a two-level tree, plus one shelves row per shop and class
 * that holds that shop's on-shelf flags and sort number. Reads go through GetAll. It takes the
 * company's classes from a cache, drops deleted ones and, for companies whose CompSysType is not
 * 2, overlays the current shop's shelves values. The tree, dropdown and lookup methods all build
 * on GetAll. Create, Update and UpdateShelves stage repository changes and then call Commit, while
 * Delete runs its soft-delete SQL straight on the write connection. After a successful write both
 * cache entries are removed and a log entry is written, so the next read reloads from the
 * database.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Each instance is bound to one ChainWorkContext, whose company, shop and user ids scope the
    /// queries, cache keys and new rows below.
    /// </summary>
    public class GoodsClassService : ServiceBase
    {
        private readonly IGoodsClassRepository _GoodsClassRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsClassShelvesRepository _GoodsClassShelvesRepository;
        /// <summary>
        /// Dapper helper over the context's read connection string.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Dapper helper over the main connection string; Delete sends its SQL through this one
        /// instead of the unit of work.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;

        public GoodsClassService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // All three repositories are built over the unit of work's write and read contexts,
            // which is why the write methods finish with a single _UnitOfWork.Commit.
            _GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsClassShelvesRepository = new GoodsClassShelvesRepository<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }
       
        /// <summary>
        /// <para>描述：返回ztreeDto</para>
        /// <para>创建时间：2018年9月25日</para> 
        /// </summary>
        public List<ZtreeBaseModel> GoodsClassZtree(bool ignoreNull = true)
        {
            List<ZtreeBaseModel> ztreeBaseList = new List<ZtreeBaseModel>();
            List<GoodsClassTreeDto> list = Tree();
            // With ignoreNull, top-level classes that have no children are dropped, so nothing at
            // all is emitted for them.
            if (ignoreNull)
            {
                list = list.Where(x => x.Item.Count > 0).ToList();
            }

            // Output is parent-first: each top-level class (isNode 1) is followed right away by
            // its children (isNode 0), so top class A with children B and C yields A, B, C.
            foreach (GoodsClassTreeDto info in list)
            {
                ztreeBaseList.Add(new ZtreeBaseModel
                {
                    id = info.Id,
                    name = info.ClassName,
                    parentId = info.ParentID,
                    isNode = 1
                });

                foreach (GoodsClassDto item in info.Item)
                {
                    ztreeBaseList.Add(new ZtreeBaseModel
                    {
                        id = item.Id,
                        name = item.ClassName,
                        parentId = item.ParentID,
                        isNode = 0
                    });
                }
            }
            return ztreeBaseList;
        }

        /// <summary>
        /// 树形列表
        /// </summary>
        /// <returns></returns>
        public List<GoodsClassTreeDto> Tree()
        {
            Common.Log4Net.LoggerHelper.Info("返回分类树形结构:" + _WorkContext.CompCode);
            List<GoodsClassTreeDto> pagelist = new List<GoodsClassTreeDto>();
            // Read once and reused for both levels, so every node carries the current shop's
            // overlaid IsShelf, ShelvesStatus and Sort.
            var InitItems = GetAll(false);
            // ParentID "0" marks a top-level class. Ordering is by Sort descending, then newest
            // CreateTime first: Sort values 5, 3, 5 come out as the two 5s, newer first, then 3.
            pagelist = InitItems.Where(x => x.ParentID == "0").OrderByDescending(x=>x.Sort).ThenByDescending(x=>x.CreateTime).Select(p =>
            new GoodsClassTreeDto
            {
                Id = p.Id,
                ClassName = p.ClassName,
                ParentID = p.ParentID,
                ParentList = p.ParentList,
                CreateTime = p.CreateTime,
                Sort = p.Sort,
                IsShelf = p.IsShelf,
                ShelvesStatus = p.ShelvesStatus,
                Item = new List<GoodsClassDto>()
            }).ToList();

            // Only direct children are attached, so the result has two levels and classes nested
            // deeper never appear.
            foreach (var item in pagelist)
            {
                var subList = InitItems.Where(x => x.ParentID == item.Id).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).Select(p => new GoodsClassDto
                {
                    Id = p.Id,
                    ClassName = p.ClassName,
                    ParentID = p.ParentID,
                    ParentList = p.ParentList,
                    CreateTime = p.CreateTime,
                    Sort = p.Sort,
                    IsShelf = p.IsShelf,
                    ShelvesStatus = p.ShelvesStatus
                }).ToList();
                // ToList always returns a list, so a parent with no children ends up with an empty
                // Item list.
                if (subList != null)
                {
                    item.Item = subList;
                }

            }
            return pagelist;
        }


        /// <summary>
        /// 树形列表
        /// </summary>
        /// <returns></returns>
        public List<GoodsClassTreeDto> TreeOrderBy()
        {
            List<GoodsClassTreeDto> pagelist = new List<GoodsClassTreeDto>();
            List<GoodsClass> list = new List<GoodsClass>();
            // For CompSysType 2, only top-level classes whose ShopID is the context's MShopID are
            // listed; other companies get every top-level class. Both cases keep only
            // ShelvesStatus 1.
            var comp_info = new CompService().GetCompInfoByID(_WorkContext.CompID);
            // For CompSysType 2, GetAll applies no shelves overlay, so the ShelvesStatus tested
            // here is the class row's own value.
            if (comp_info != null && comp_info.CompSysType == 2)
            {
                list = GetAll(false).Where(x => x.ParentID == "0" && x.ShelvesStatus == 1 && x.ShopID == _WorkContext.MShopID).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            }
            else
            {

                list = GetAll(false).Where(x => x.ParentID == "0" && x.ShelvesStatus == 1).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).ToList();
            }

            pagelist = list.Select(p => new GoodsClassTreeDto
            {
                Id = p.Id,
                ClassName = p.ClassName,
                ParentID = p.ParentID,
                ParentList = p.ParentList,
                CreateTime = p.CreateTime,
                Sort = p.Sort,
                IsShelf = p.IsShelf,
                ShelvesStatus = p.ShelvesStatus,
                Item = new List<GoodsClassDto>()
            }).ToList();



            foreach (var item in pagelist)
            {
                // Children are filtered by parent and ShelvesStatus 1 only, not by shop, and
                // GetAll is run again for each top-level class.
                var subList = GetAll(false).Where(x => x.ParentID == item.Id && x.ShelvesStatus == 1).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).Select(p => new GoodsClassDto
                {
                    Id = p.Id,
                    ClassName = p.ClassName,
                    ParentID = p.ParentID,
                    ParentList = p.ParentList,
                    CreateTime = p.CreateTime,
                    Sort = p.Sort,
                    IsShelf = p.IsShelf,
                    ShelvesStatus = p.ShelvesStatus
                }).ToList();
                if (subList != null)
                {
                    item.Item = subList;
                }
            }
            return pagelist;
        }

        /// <summary>
        /// <para>描述：根据分类ID返回其所有子分类ID</para> 
        /// <para>创建时间：2018-7-4</para>
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<string> GetByClassId(string id)
        {
            List<string> clsList = new List<string>();
            // Only non-deleted classes are searched, so an unknown or deleted id gives an empty
            // list.
            var model = GetAll(false).FirstOrDefault(p => p.Id == id);
            if (model != null)
            {
                // The class itself comes first, then its direct children: class X with children Y
                // and Z yields X, Y, Z. Grandchildren are not included.
                clsList.Add(model.Id);
                var clsList_sub = GetAll(false).Where(m => m.ParentID == model.Id).ToList();
                if (clsList_sub != null)
                {
                    foreach (var item in clsList_sub)
                    {
                        if (item != null)
                        {
                            clsList.Add(item.Id);
                        }
                    }
                }
            }
            return clsList;
        }

        /// <summary>
        /// <para>描述：获得下拉框对应数据</para> 
        /// <para>修改时间：2018-10-13</para>
        /// </summary>
        public List<SelDataDto> GetSelClsData()
        {
            // Top-level classes become dropdown options whose value is the class Id. Each option
            // gets its direct children, sorted the same way, as a flat children list.
            List<SelDataDto> list = GetAll(false).Where(x => x.ParentID == "0").OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).Select(x => new SelDataDto
            {
                name = x.ClassName,
                value = x.Id,
                children = new List<SelDataDto>()

            }).ToList();

            if (list != null && list.Count > 0)
            {
                foreach (var item in list)
                {
                    var claList = GetAll(false).Where(x => x.ParentID == item.value).OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).Select(p => new SelDataDto
                    {
                        name = p.ClassName,
                        value = p.Id
                    }).ToList();

                    if (claList != null)
                    {
                        item.children = claList;
                    }
                }
            }

            return list;

        }

        /// <summary>
        /// <para>描述：下拉框父商品类型数据</para> 
        /// <para>创建时间：2018-9-29</para>
        /// </summary>
        /// <returns></returns>
        public List<ParentGoodsClassDto> BindSelParentGoodsClassList()
        {
            // Only top-level classes (ParentID "0") are returned, in the same Sort then CreateTime
            // order as the tree.
            List<ParentGoodsClassDto> list = GetAll(false).Where(x => x.ParentID == "0").OrderByDescending(x => x.Sort).ThenByDescending(x => x.CreateTime).Select(x => new ParentGoodsClassDto
            {
                ClassName = x.ClassName,
                Id = x.Id
            }).ToList();

            if (list == null)
            {
                list = new List<ParentGoodsClassDto>();
            }
            return list;
        }
        
        /// <summary>
        /// <para>描述：创建商品种类</para> 
        /// <para>创建时间：2018-7-4</para>
        /// <para>修改时间：2018-7-20</para>
        /// <para>修改时间：2018-7-5</para>
        /// <para>备注：除初始化以外，都可执行缓存重置代码</para>
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Create(GoodsClassDto model)
        {
            // Names must be unique among the company's non-deleted classes. The comparison is
            // exact, so names that differ only in case or spacing pass.
            if (GetAll(false).Any(x => x.ClassName == model.ClassName))
            {
                return new ToResultJson(0, "220003");
            }
            GoodsClass good = new GoodsClass();
            // InjectFrom copies matching properties from the DTO, such as ParentID, ParentList and
            // Sort. The id, company, shop and audit fields are then set over them.
            good.InjectFrom(model);
            good.Id = IdWorker.Current.nextId();
            good.CompID = _WorkContext.CompID;
            good.ShopID = _WorkContext.ShopID;
            good.Create(_WorkContext.User);
            // The new Id is appended to the parent path given by the caller: ParentList "|100" and
            // new Id 205 give "|100|205", and a null ParentList gives "|205".
            good.ParentList = good.ParentList + "|" + good.Id;
            _GoodsClassRepository.Create(good);

            // The creating shop gets its own shelves row, with both flags at 1 and IsOwnSetup 1.
            GoodsClassShelves shelves = new GoodsClassShelves();
            shelves.Id = IdWorker.Current.nextId();
            shelves.CompID = _WorkContext.CompID;
            shelves.ShopID = _WorkContext.ShopID;
            shelves.ShelvesStatus = 1;
            shelves.IsShelf = 1;
            shelves.SortNum = good.Sort;
            shelves.ClsId = good.Id;
            shelves.IsDelete = 0;
            shelves.IsOwnSetup = 1;
            shelves.Create(_WorkContext.User);
            _GoodsClassShelvesRepository.Create(shelves);
            // Every other shop of the company gets a matching row with IsOwnSetup 0, so each shop
            // has a row for the new class from the start.
            foreach (var item in new ShopInfoService(_WorkContext).GetAll(false).Where(p => p.Id != _WorkContext.ShopID).ToList())
            {
                GoodsClassShelves shelves_sub = new GoodsClassShelves();
                shelves_sub.Id = IdWorker.Current.nextId();
                shelves_sub.CompID = _WorkContext.CompID;
                shelves_sub.ShopID = item.Id;
                shelves_sub.ShelvesStatus = 1;
                shelves_sub.IsShelf = 1;
                shelves_sub.SortNum = good.Sort;
                shelves_sub.ClsId = good.Id;
                shelves_sub.IsDelete = 0;
                shelves_sub.IsOwnSetup = 0;
                shelves_sub.Create(_WorkContext.User);
                _GoodsClassShelvesRepository.Create(shelves_sub);
            }


            //提交数据
            int result = _UnitOfWork.Commit() ? 1 : 0;
            // Nothing above is saved until this Commit. The cache is cleared and the log written
            // only after it succeeds; a failed commit returns 009902 and leaves the cache as it
            // was.
            if (result == 1)
            {
                //执行Cache 重置
                RemoveCacheList();
                //操作日志
                CreateLog(null, model, ActionsType.Create, I18n.T("商品分类", "zh_CN"), "", (byte)result);
                return new ToResultJson { status = 1 };

            }
            else
            {
                return new ToResultJson(0, "009902");
            }

        }

        /// <summary>
        /// <para>描述：修改商品种类</para> 
        /// <para>创建时间：2018-7-4</para>
        /// <para>修改时间：2018-7-20</para>
        /// <para>修改时间：2018-7-5</para>
        /// <para>备注：除初始化以外，都可执行缓存重置代码</para>
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson Update(GoodsClassDto model)
        {
            // Same uniqueness rule as Create, except that the class being edited may keep its own
            // name.
            if (GetAll(false).Any(x => x.ClassName == model.ClassName && x.Id != model.Id))
            {
                return new ToResultJson(0, "220003");
            }
            // GetByID searches non-deleted classes only, so a deleted class is reported with
            // 220001 like a missing one.
            GoodsClass good = GetByID(model.Id);
            if (good == null)
            {
                return new ToResultJson(0, "220001");
            }
            // The snapshot is taken before any field changes, so the log gets both the before and
            // after values.
            var oldEntity = good.DeepCopyByReflect<GoodsClass>();
             
            good.ClassName = model.ClassName;
            good.Modify(_WorkContext.User);
            // Only name and Sort are taken from the model for the shared class row; its parent and
            // path stay unchanged.
            good.Sort = model.Sort;
            // For every shop, the status values are put back from the cached entity, because
            // GetByID returned them overlaid with the shop's shelves row. Without this, the
            // overlay would be saved into the shared row. goodstmp is not null here, since GetByID
            // just found the same Id in the same cache.
            var goodstmp = GetCacheList().Find(x => x.CompID == _WorkContext.CompID && x.IsDelete == 0 && x.Id == good.Id);
            good.IsShelf = goodstmp.IsShelf;
            good.ShelvesStatus = goodstmp.ShelvesStatus;
            _GoodsClassRepository.Update(good);
            // The current shop's shelves row is looked up through the repository rather than the
            // cache.
            GoodsClassShelves shelves = _GoodsClassShelvesRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.ClsId == good.Id);
            if (shelves == null)
            {
                // A missing row is created with both flags at 1 and the model's Sort. The model's
                // IsShelf and ShelvesStatus are used only when a row already exists.
                shelves = new GoodsClassShelves();
                shelves.Id = IdWorker.Current.nextId();
                shelves.CompID = _WorkContext.CompID;
                shelves.ShopID = _WorkContext.ShopID;
                shelves.ShelvesStatus = 1;
                shelves.IsShelf = 1;
                shelves.SortNum = model.Sort;
                shelves.ClsId = model.Id;
                shelves.IsDelete = 0;
                shelves.IsOwnSetup = 1;
                shelves.Create(_WorkContext.User);
                _GoodsClassShelvesRepository.Create(shelves);
            }
            else
            {
                // An existing row takes the model's sort and both flags, is undeleted, and gets
                // IsOwnSetup 1 even if Create seeded it with 0.
                shelves.Modify(_WorkContext.User);
                shelves.SortNum = model.Sort;
                shelves.IsShelf = model.IsShelf;
                shelves.ShelvesStatus = model.ShelvesStatus;
                shelves.IsDelete = 0;
                shelves.IsOwnSetup = 1;
                _GoodsClassShelvesRepository.Update(shelves);
            }
            //提交数据
            int result = _UnitOfWork.Commit() ? 1 : 0;
            if (result == 1)
            {
                //重置缓存
                RemoveCacheList();
                CreateLog(oldEntity, good, ActionsType.Update, I18n.T("商品分类", "zh_CN"), "", (byte)result);
                return new ToResultJson { status = 1 };
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// <para>描述：修改商品种类上下架</para> 
        /// <para>创建时间：2018-11-15</para>
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateShelves(ShelvesDto inputDto)
        {
            GoodsClass good = GetByID(inputDto.Id);
            if (good == null)
            {
                return new ToResultJson(0, "220001");
            }
            // Set to 1 when a child is switched on, so that after the commit the same change is
            // repeated on its parent.
            int updParent = 0;
            var oldEntity = good.DeepCopyByReflect<GoodsClass>();
            // Looked up through the repository, so the current shop's row is read as stored, not
            // from the cache.
            GoodsClassShelves shelves = _GoodsClassShelvesRepository.Find(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && x.ClsId == good.Id);
            // Type 1 changes IsShelf and Type 2 changes ShelvesStatus. Any other Type changes no
            // flag but still commits and logs.
            if (inputDto.Type == 1)
            {
                // The new value is set on good for the log and the shared row. The current shop's
                // row receives it below, and if that row is absent it is created with
                // ShelvesStatus 1.
                good.IsShelf = inputDto.IsShelf;
                if (shelves == null)
                {
                    shelves = new GoodsClassShelves();
                    shelves.Id = IdWorker.Current.nextId();
                    shelves.CompID = _WorkContext.CompID;
                    shelves.ShopID = _WorkContext.ShopID;
                    shelves.ShelvesStatus = 1;
                    shelves.IsShelf = good.IsShelf;
                    shelves.SortNum = good.Sort;
                    shelves.ClsId = good.Id;
                    shelves.IsOwnSetup = 1;
                    shelves.Create(_WorkContext.User);
                    _GoodsClassShelvesRepository.Create(shelves);
                }
                else
                {
                    shelves.IsOwnSetup = 1;
                    shelves.IsShelf = good.IsShelf;
                    _GoodsClassShelvesRepository.Update(shelves);
                }

                // Switching off cascades to direct children. Their shared class rows change only
                // when the current shop is the main shop (MShopID equals ShopID). The current
                // shop's shelves rows for them change in every case, but only rows that already
                // exist, so a child without a row gets none.
                if (inputDto.IsShelf == 0)
                {
                    var items = GetAll(false).Where(x => x.ParentID == good.Id).ToList();
                    if (_WorkContext.MShopID == _WorkContext.ShopID)
                    {
                        items.ForEach(item =>
                        {
                            item.IsShelf = inputDto.IsShelf;
                            _GoodsClassRepository.Update(item);
                        });
                    }
                    var ids = items.Select(x => x.Id).ToList();
                    _GoodsClassShelvesRepository.Get(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && ids.Contains(x.ClsId)).ForEach(item =>
                    {
                        item.IsOwnSetup = 1;
                        item.IsShelf = inputDto.IsShelf;
                        _GoodsClassShelvesRepository.Update(item);
                    });
                }
                else if (!string.IsNullOrWhiteSpace(good.ParentID) && good.ParentID.Length > 2)
                {
                    // Switching on a class whose ParentID is longer than two characters, and so is
                    // not the top-level "0", schedules its parent to be switched on too.
                    updParent = 1;
                }

            }
            else if (inputDto.Type == 2)
            {
                // Same flow as Type 1, applied to ShelvesStatus; a new row created here gets
                // IsShelf 1.
                good.ShelvesStatus = inputDto.ShelvesStatus;
                if (shelves == null)
                {
                    shelves = new GoodsClassShelves();
                    shelves.Id = IdWorker.Current.nextId();
                    shelves.CompID = _WorkContext.CompID;
                    shelves.ShopID = _WorkContext.ShopID;
                    shelves.ShelvesStatus = good.ShelvesStatus;
                    shelves.IsShelf = 1;
                    shelves.SortNum = good.Sort;
                    shelves.ClsId = good.Id;
                    shelves.IsOwnSetup = 1;
                    shelves.Create(_WorkContext.User);
                    _GoodsClassShelvesRepository.Create(shelves);
                }
                else
                {
                    shelves.IsOwnSetup = 1;
                    shelves.ShelvesStatus = good.ShelvesStatus;
                    _GoodsClassShelvesRepository.Update(shelves);
                }
                if (inputDto.ShelvesStatus == 0)
                {
                    var items = GetAll(false).Where(x => x.ParentID == good.Id).ToList();
                    if (_WorkContext.MShopID == _WorkContext.ShopID)
                    {
                        items.ForEach(item =>
                        {
                            item.ShelvesStatus = inputDto.ShelvesStatus;
                            _GoodsClassRepository.Update(item);
                        });
                    }
                    var ids = items.Select(x => x.Id).ToList();
                    _GoodsClassShelvesRepository.Get(x => x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID && ids.Contains(x.ClsId)).ForEach(item =>
                    {
                        item.IsOwnSetup = 1;
                        item.ShelvesStatus = inputDto.ShelvesStatus;
                        _GoodsClassShelvesRepository.Update(item);
                    });
                }
                else if (!string.IsNullOrWhiteSpace(good.ParentID) && good.ParentID.Length > 2)
                {
                    updParent = 1;
                }
            }
            // The shared class row is saved only when the current shop is the main shop; other
            // shops change only their own shelves rows.
            if (_WorkContext.MShopID == _WorkContext.ShopID)
            {
                _GoodsClassRepository.Update(good);
            }
            //提交数据
            int result = _UnitOfWork.Commit() ? 1 : 0;
            if (result == 1)
            {
                //重置缓存
                RemoveCacheList();
                CreateLog(oldEntity, good, ActionsType.Update, I18n.T("商品分类上下架", "zh_CN"), "", (byte)result);
                if (updParent == 1)
                {
                    // The recursion runs after this commit, with the DTO's Id replaced by the
                    // parent's. For example, turning on child 205 whose ParentID is "100" commits,
                    // then calls UpdateShelves with Id "100". That parent's ParentID "0" is one
                    // character, so the chain stops there, and its result is what the caller
                    // receives.
                    inputDto.Id = good.ParentID;
                    return UpdateShelves(inputDto);
                }
                return new ToResultJson { status = 1 };
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// <para>描述：删除商品种类</para> 
        /// <para>创建时间：2018-7-4</para>
        /// <para>修改时间：2018-7-20</para>
        /// <para>修改时间：2018-7-5</para>
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            GoodsClass GoodsClass = GetByID(id);
            if (GoodsClass == null)
            {
                return new ToResultJson(0, "220001");
            }
            // A class that still has non-deleted children cannot be deleted, and 220002 is
            // returned.
            if (GetAll(false).Any(x => x.ParentID == id)) {
                return new ToResultJson(0, "220002");
            }
            // Nor can one that is still used by any non-deleted goods of the company (220004).
            // This check queries the goods repository, not a cache.
            if (_GoodsInfoRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.GoodsClass == id))
            {
                return new ToResultJson(0, "220004");
            }
            int result = 0;
            try
            {
                GoodsClass.Remove(_WorkContext.User);
                List<string> listSql = new List<string>();
                // After Remove, the first statement writes back only DeleteUid, DeleteTime and
                // IsDelete from the entity, for the row with this Id.
                listSql.Add(Common.Core.SqlDbTool.GetUpdateSql<GoodsClass>(GoodsClass, "tbl_goods_class", "Id='" + GoodsClass.Id + "'", "DeleteUid,DeleteTime,IsDelete".Split(',')));

                // The second statement soft-deletes the class's not-yet-deleted shelves rows for
                // every shop of the company, stamping the current user id and time.
                listSql.Add(string.Format("update tbl_goods_class_shelves set DeleteUid='{0}',DeleteTime='{1}',IsDelete=1 where CompID={2} and ClsId = '{3}' and IsDelete = 0", _WorkContext.UID, DateTime.Now.ToLongValue(), _WorkContext.CompID, GoodsClass.Id));

                // These statements bypass the unit of work and go out on the write connection. Any
                // exception is logged and leaves result at 0.
                result = _GarvetraDapperWriteHelper.Instance.ExecuteList(listSql) ? 1 : 0;
            }
            catch (Exception ex)
            {
                Common.Log4Net.LoggerHelper.Error("DeleteGoodsClass " + _WorkContext.CompID + " id=" + id, ex);
            }

            // Success clears both caches, so the deleted class and its rows drop out of later
            // reads.
            if (result == 1)
            {
                //执行缓存重置
                RemoveCacheList();
                CreateLog(null, GoodsClass, ActionsType.Delete, I18n.T("删除商品分类", "zh_CN"), "", (byte)result);
                return new ToResultJson { status = 1 };

            }
            else
            {
                return new ToResultJson(0, "000000", "数据库处理错误");
            }
        }


        /// <summary>
        /// <para>描述：根据ID返回商品种类实体</para> 
        /// <para>创建时间：2018-7-4</para> 
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public GoodsClass GetByID(string id)
        {
            // Served from GetAll, so only non-deleted classes are found and the returned values
            // carry the current shop's overlay. Returns null when nothing matches.
            return GetAll(false).FirstOrDefault(p => p.Id == id);
        }

        /// <summary>
        /// <para>描述：根据ID列表返回商品种类实体列表</para> 
        /// <para>创建时间：2018-8-2</para> 
        /// </summary>
        public List<GoodsClass> GetListByGoodsName(string[] ids)
        {
            // Matches the given ids against class Id. Ids that are unknown, deleted or repeated
            // add nothing extra.
            return GetAll(false).Where(m => ids.Contains(m.Id)).ToList();
        }

        /// <summary>
        /// <para>描述：返回商品种类列表</para> 
        /// <para>创建时间：2018-7-4</para> 
        /// </summary>
        /// <param name="includeDelete">包含已删除商品分类</param>
        /// <returns></returns>
        public List<GoodsClass> GetAll(bool includeDelete = false)
        {
            var list = new List<GoodsClass>();
            // With includeDelete true, whatever GetCacheList returns is used as is. With false, a
            // new list is built without deleted classes.
            if (includeDelete)
            {
                list = GetCacheList();
            }
            else
            {
                list = GetCacheList().Where(p => p.IsDelete == 0).ToList();
            }
            // The overlay applies only when the company record is found and its CompSysType is not
            // 2; otherwise the values are the class rows' own.
            var comp_info = new CompService().GetCompInfoByID(_WorkContext.CompID);
            if (comp_info != null && comp_info.CompSysType != 2)
            {
                // Only the current shop's shelves rows are used, and the first row for a class
                // wins. For example, a class with Sort 5 whose shop row has SortNum 9 is returned
                // with Sort 9, which is the value the tree and dropdown methods sort by.
                var shelvesCache= GetShelvesCacheList().Where(p => p.ShopID == _WorkContext.ShopID);
                if (shelvesCache!=null && shelvesCache.Any())
                {
                    foreach (var item in list)
                    {
                        if (shelvesCache.Any(p => p.ClsId == item.Id))
                        {
                            var shelves = shelvesCache.FirstOrDefault(p => p.ClsId == item.Id);
                            item.IsShelf = shelves.IsShelf;
                            item.ShelvesStatus = shelves.ShelvesStatus;
                            item.Sort = shelves.SortNum;
                        }
                    }
                }
            }
            return list;
        }
        

        /// <summary>
        /// <para>描述：重置缓存 - 将需要进行cache reset的service提到外部并优先执行，因为他的返回结果会影响其它servic的cache</para> 
        /// <para>创建时间：2018-7-5</para>
        /// </summary>
        public void RemoveCacheList()
        {
            // Keys are built exactly as in the two cache readers, with the company code
            // lowercased; a change to either format must be made in both places.
            LuckCache.CacheInstance.Remove(string.Format("{0}:GoodsClass:All", _WorkContext.CompCode.ToLower()));
            LuckCache.CacheInstance.Remove(string.Format("{0}:GoodsClassShelves:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// <para>描述：返回缓存 - 私有方法，标记为private</para> 
        /// <para>创建时间：2018-7-5</para> 
        /// </summary>
        private List<GoodsClass> GetCacheList()
        {
            // On a miss, every class of the company is loaded, deleted ones included, and GetAll
            // filters them.
            return LuckCache.CacheInstance.Get(String.Format("{0}:GoodsClass:All", _WorkContext.CompCode.ToLower()),
                () =>
                {
                    return _GoodsClassRepository.Get(p => p.CompID == _WorkContext.CompID);
                }
               );
        }

        /// <summary>
        /// <para>描述：返回缓存 - 私有方法，标记为private</para> 
        /// <para>创建时间：2018-7-5</para> 
        /// </summary>
        private List<GoodsClassShelves> GetShelvesCacheList()
        {
          
            return LuckCache.CacheInstance.Get(String.Format("{0}:GoodsClassShelves:All", _WorkContext.CompCode.ToLower()),
                () =>
                {
                    // Loads all shelves rows of the company, with no shop or IsDelete filter;
                    // GetAll narrows them to the current shop.
                    return _GoodsClassShelvesRepository.Get(x=>x.CompID== _WorkContext.CompID);
                }
               );
        }
    }
}
