/*
 * Manages the shop records of the current company: it reads them through a per-company cache,
 * creates shops together with their operator account, role, shift record, default supplier, oil
 * goods and goods-class shelves, and edits, disables, deletes and extends shop expiry. It also
 * moves SMS quotas between the master shop and branch shops, calls a map geocoder, orders shops by
 * distance and makes WeChat QR code images. Write methods stage changes in repositories that share
 * one unit of work and call `_UnitOfWork.Commit` once. Only after a successful commit do they call
 * `RemoveCacheList`, so the next `GetAll` reloads from the database. When the master shop changes,
 * its coordinates and door photo are also copied into `tbl_v8_comp_mp_info` on the server database
 * with raw SQL, keyed by `CompID`.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.Domain.Entities.LuckServer.CompInfo;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace Luck.Garvetra.Application
{
    public class ShopInfoService : ServiceBase
    {
        /// <summary>
        /// Every repository below is built over the same `_UnitOfWork.Context`/`ReadContext` pair,
        /// so creates and updates staged through different repositories are saved together by a
        /// single `_UnitOfWork.Commit()`.
        /// </summary>
        private readonly IShopInfoRepository _ShopRepository;

        /// <summary>
        /// Receives one `ShopSmsChangeLog` row per quota movement, written next to the shop update
        /// it describes so both are saved by the same commit.
        /// </summary>
        private readonly IShopSmsChangeLogRepository _ShopSmsChangeLogRepository;

        /// <summary>
        /// Operator accounts (`Master`) created together with a shop in `Create` and `APICreate`.
        /// </summary>
        private readonly IMasterRepository _UserRepository;

        /// <summary>
        /// Used only by `APICreate`, which builds one default role per new shop.
        /// </summary>
        private readonly IMasterRoleRepository _UserRoleRepository;

        /// <summary>
        /// Receives the initial shift (turnover) record staged for each new operator account.
        /// </summary>
        protected readonly IUserShiftTurnoverStatisticsRepository _UserShiftTurnoverStatisticsRepository;

        protected readonly ISupplierInfoRepository _SupplierInfoRepository;

        private readonly IOilsGoodsRepository _OilsGoodsRepository;

        private readonly IOilsClassRepository _OilsClassRepository;

        private readonly IGoodsClassShelvesRepository _GoodsClassShelvesRepository;

        private readonly IMemCardRepository _MemCardRepository;

        /// <summary>
        /// 会员数据访问接口实例
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Opened on `_WorkContext.ConnectString`, while `_GarvetraDapperHelper` uses the read
        /// connection string; it is used only for the single-column write in
        /// `UpdateShopLastLoginTime`.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper;
        /// <summary>
        /// server实例
        /// </summary>
        protected readonly ServerDapperHelper _ServerDapperHelper;
        /// <summary>
        /// Write connection to the server database, used only for the `UPDATE tbl_v8_comp_mp_info`
        /// statements that copy master-shop coordinates and photo. These statements run on their
        /// own connection after `_UnitOfWork.Commit()` has already returned.
        /// </summary>
        protected readonly ServerDapperHelper _ServerWriteDapperHelper;

        /// <summary>
        /// The repositories take their contexts from the `_UnitOfWork` that `ServiceBase` sets up
        /// from the work context. The Dapper helpers instead open connections from connection
        /// strings, the shop database's strings from `_WorkContext` and the server's from
        /// `DBConnectionStrings`.
        /// </summary>
        public ShopInfoService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._ShopRepository = new ShopInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._ShopSmsChangeLogRepository = new ShopSmsChangeLogRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._UserRepository = new MasterRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._UserRoleRepository = new MasterRoleRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._UserShiftTurnoverStatisticsRepository = new UserShiftTurnoverStatisticsRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._SupplierInfoRepository = new SupplierInfoRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._OilsGoodsRepository = new OilsGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._OilsClassRepository = new OilsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MemCardRepository = new MemCardRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);

            // Both shop-database helpers target MySQL. Reads go through the read connection string
            // and writes through the main one.
            this._GarvetraDapperHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            this._GarvetraDapperWriteHelper = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
            this._ServerDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            this._ServerWriteDapperHelper = new ServerDapperHelper(Luck.Common.Core.DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
            this._GoodsClassShelvesRepository = new GoodsClassShelvesRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }


        #region 获取自己门店信息
        /// <summary>
        /// 获取自己门店信息
        /// </summary>
        /// <returns></returns>
        public ShopInfoBaseDto GetMyBaseInfo()
        {
            // `GetByID()` looks up the shop by `_WorkContext.ShopID` within `_WorkContext.CompID`,
            // so the result is the caller's own shop. Only display fields are copied into the DTO.
            var model = this.GetByID();
            return new ShopInfoBaseDto()
            {
                Id = model.Id,
                LinkMan = model.LinkMan,
                LinkMobile = model.LinkMobile,
                Remark = model.Remark,
                ShopName = model.ShopName,
                Address = model.Address,
                DoorPhoto = model.DoorPhoto,
                Lat = model.Lat,
                Lng = model.Lng
            };
        }
        #endregion

        #region 修改自己的门店
        /// <summary>
        /// 修改自己的门店
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public ToResultJson UpdateMyShopInfo(ShopInfoBaseDto model)
        {
            // The lookup must match the company, the id and `IsDelete == 0`, so a soft-deleted
            // shop counts as missing.
            var ori = _ShopRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == model.Id && p.IsDelete == 0);
            if (ori == null)
            {
                // A missing shop is reported with status 0 but the success code `000000`; callers
                // have to look at the status and message, not the code.
                return new ToResultJson(0, "000000", "门店不存在");
            }

            //保存一份原先的数据
            var oldori = ori.DeepCopyByReflect();

            ori.ShopName = model.ShopName;
            ori.Address = model.Address;
            ori.LinkMan = model.LinkMan;
            ori.LinkMobile = model.LinkMobile;
            ori.Remark = model.Remark;
            ori.Lng = model.Lng;
            ori.Lat = model.Lat;
            ori.DoorPhoto = model.DoorPhoto;
            // `Update` only stages the change. Nothing is saved until `Commit`, and the log, the
            // cache clearing and the server-side copy all wait for its result.
            this._ShopRepository.Update(ori);
            if (_UnitOfWork.Commit())
            {
                this.CreateLog(oldori, ori, (ActionsType.UPDATE), I18n.T("修改自己店铺信息", "zh_CN"));
                //清除缓存
                this.RemoveCacheList();
                try
                {
                    // Only the company's master shop (`MShopID`) is copied into the server-side
                    // table, which holds one row per `CompID`.
                    if (model.Id == _WorkContext.MShopID)
                    {
                        // The numbers are written into the SQL text with `ToString()`. For
                        // example, Lng 113.25 and Lat 23.1 give `longitude=113.25,latitude=23.1`.
                        var content = "longitude=" + model.Lng.ToString() + ",latitude=" + model.Lat.ToString();
                        if (!string.IsNullOrWhiteSpace(model.DoorPhoto))
                        {
                            // The image column is added only when a photo is given, so saving
                            // without a photo keeps the stored image. The anonymous object below
                            // always carries `CompImage`, but it binds only when the placeholder
                            // is in the statement.
                            content += ",CompImage=@CompImage";
                        }
                        string strSql = string.Format(@"UPDATE tbl_v8_comp_mp_info SET {0}  WHERE CompID={1}", content, _WorkContext.CompID);
                        // This write happens after the shop commit, so if it throws, the shop
                        // change is already saved and the exception reaches the caller.
                        _ServerWriteDapperHelper.Instance.Update(strSql, new { CompImage = model.DoorPhoto });
                    }
                }
                catch (Exception)
                {
                    throw;
                }

                return new ToResultJson(1, "000000");
            }
            else
            {
                // `009902` is the code returned here when the commit fails.
                return new ToResultJson(0, "009902");
            }
        }
        #endregion

        #region 根据条件获取所有门店基本信息集合
        /// <summary>
        /// 根据条件获取所有门店基本信息集合
        /// </summary>
        /// <returns></returns>
        public List<ShopBaseDto> BaseList()
        {
            // Uses the cached list without deleted shops. The order is whatever `GetList`
            // produced, which is by `CreateTime`.
            return this.GetAll(false).Select(x => new ShopBaseDto()
            {
                Id = x.Id,
                ShopName = x.ShopName,
                IsMasterShop = x.IsMasterShop,
                DoorPhoto = x.DoorPhoto

            }).ToList();

        }
        #endregion

        #region 根据购物车ID获取商户的门店集合
        /// <summary>
        /// 根据购物车ID获取商户的门店集合
        /// </summary>
        /// <returns></returns>
        public List<ShopBaseDto> BaseListAddress(PCOrderGoodsDtos goodsDtos)
        {

            /********* 校验商品库存开始 **********/
            var Goods = goodsDtos.GoodsList.Where(p => p.GoodsType == (int)GoodsType.General).ToList();

            // Keeps shops with `State == 1` that have not expired. An `ExpirationTime` of 0 means
            // no expiry; otherwise the stored long is compared with `DateTime.Now.ToLongValue()`,
            // so both must use the same numeric format.
            var shopList = this.GetAll(false).Where(x => x.State == 1 && (x.ExpirationTime == 0 || !(x.ExpirationTime < DateTime.Now.ToLongValue()))).Select(x => new ShopBaseDto()
            {
                Id = x.Id,
                ShopName = x.ShopName,
                IsMasterShop = x.IsMasterShop,
                DoorPhoto = x.DoorPhoto,
                Address = x.Address
            }).ToList();

            // With no usable shop there is nothing to check, and an empty list is returned.
            if (shopList.Count == 0)
            {
                return new List<ShopBaseDto>();
            }
            // If the cart has no general goods (for example only fuel items), no stock check is
            // done. Every usable shop, including the cart's own shop, is returned with
            // `isInventory` set to 0.
            if (!Goods.Any()) {  // 油站无库存效验
                shopList.ForEach(x => x.isInventory = 0);
                return shopList;
            }

            //去除当前门店
            shopList = shopList.Where(p => p.Id != goodsDtos.ShopId).ToList();

            // Goods without a spec are looked up by `GoodsID`, and goods with a spec by `SpecsID`.
            // An item with neither id takes part in neither filter.
            List<string> goodsIDList = Goods.Where(p => !string.IsNullOrEmpty(p.GoodsID) && string.IsNullOrEmpty(p.SpecsID)).Select(p => p.GoodsID).ToList();
            List<string> specsIDList = Goods.Where(p => !string.IsNullOrEmpty(p.SpecsID)).Select(p => p.SpecsID).ToList();
            // Only stock rows of this company with a positive `StockNum` are loaded. The goods
            // filters are appended below.
            string listSql = $@" SELECT ShopID, GoodsID, StockNum FROM tbl_goods_stock
                WHERE  CompID={_WorkContext.CompID}  AND StockNum > 0  ";
            if (goodsIDList.Any())
                listSql += $"AND GoodsID IN ({string.Join(",", goodsIDList.Select(id => "'" + global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(id) + "'"))})";
            if (specsIDList.Any())
                listSql += $"or SpecsId IN ({string.Join(",", specsIDList.Select(id => "'" + global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(id) + "'"))})";
            var stockList = _GarvetraDapperHelper.Instance.Get<GoodsStock>(listSql);

            // A shop passes only if every general cart item has a stock row for that shop and that
            // `GoodsID` whose `StockNum` is at least the item's `Number`. For example, an item
            // needing 3 against a row with 2 stops the check for that shop.
            foreach (var shopDto in shopList)
            {
                bool isIn = true;
                foreach (var goodsDto in Goods)
                {
                    var goodsStock = stockList.FirstOrDefault(p => p.ShopID == shopDto.Id
                                                  && p.GoodsID == goodsDto.GoodsID);
                    if (goodsStock == null || goodsStock.StockNum < goodsDto.Number)
                    {
                        isIn = false;
                        break;
                    }
                }

                if (isIn)
                {
                    // Shops that pass get `isInventory = 0`. Shops that fail keep the value the
                    // DTO already had.
                    shopList.Find(p => p.Id == shopDto.Id).isInventory = 0;
                }
            }

            return shopList;
        }
        #endregion

        #region 获取所有门店选择集合
        /// <summary>
        /// 获取所有门店选择集合
        /// </summary>
        /// <returns></returns>
        public List<ShopBaseDto> GetSlectShopList()
        {
            // The projection is deferred, so the shop filter below is applied before `ToList`
            // builds the list.
            var retList = this.GetAll(false).Select(x => new ShopBaseDto()
            {
                Id = x.Id,
                ShopName = x.ShopName
            });
            // A user logged in at a branch sees only their own shop. A user at the master shop
            // sees every non-deleted shop.
            if (_WorkContext.ShopID != _WorkContext.MShopID)
            {
                retList = retList.Where(p => p.Id == _WorkContext.ShopID);
            }
            return retList.ToList();
        }
        #endregion

        #region 根据ids获取门店基本信息集合
        /// <summary>
        /// 根据ids获取门店基本信息集合
        /// </summary>
        /// <returns></returns>
        public List<ShopBaseDto> BaseListById(string ids)
        {
            // The string is split on commas only, without trimming. For example, `"1, 2"` gives
            // `"1"` and `" 2"`, and the second does not match an id.
            var idList = ids.Split(',');
            return this.GetAll(false).Where(m => idList.Contains(m.Id)).Select(x => new ShopBaseDto()
            {
                Id = x.Id,
                ShopName = x.ShopName

            }).ToList();

        }
        #endregion

        #region 获取所有门店
        /// <summary>
        /// 获取所有门店
        /// </summary>
        /// <returns></returns>
        public List<ShopInfoDto> ShopList()
        {
            // Copies the full display fields of every non-deleted cached shop. SMS and device
            // fields are left out, unlike `PageList`.
            var lists = this.GetAll(false).AsEnumerable().Select(p => new ShopInfoDto
            {
                Id = p.Id,
                ShopName = p.ShopName,
                ShopProvince = p.ShopProvince,
                ShopCity = p.ShopCity,
                ShopArea = p.ShopArea,
                Address = p.Address,
                Lng = p.Lng,
                Lat = p.Lat,
                LinkMan = p.LinkMan,
                LinkMobile = p.LinkMobile,
                Remark = p.Remark,
                IsMasterShop = p.IsMasterShop,
                DoorPhoto = p.DoorPhoto,
                CreateTime = p.CreateTime
            }).ToList();
            return lists;
        }
        #endregion

        #region 分页获取门店
        /// <summary>
        /// 分页获取门店
        /// </summary>
        /// <returns></returns>
        public List<ShopInfoDto> PageList(int pageIndex, int pageSize, out int records, string shopName = null)
        {
            // Filtering and paging happen in memory on the cached list, not in SQL.
            var retList = this.GetAll(false).AsEnumerable();
            if (!string.IsNullOrEmpty(shopName))
            {
                // `string.Contains` here is case-sensitive and matches anywhere in the name.
                retList = retList.Where(p => p.ShopName.Contains(shopName));
            }
            // `records` is the filtered count before paging, so the caller can compute the number
            // of pages.
            records = retList.Count();
            // Pages start at 1 and are ordered newest first. For example, pageIndex 2 with
            // pageSize 10 skips 10 rows and takes the next 10.
            var lists = retList.OrderByDescending(p => p.CreateTime).Skip((pageIndex - 1) * pageSize).Take(pageSize).Select(p => new ShopInfoDto
            {
                Id = p.Id,
                ShopName = p.ShopName,
                ShopProvince = p.ShopProvince,
                ShopCity = p.ShopCity,
                ShopArea = p.ShopArea,
                Address = p.Address,
                Lng = p.Lng,
                Lat = p.Lat,
                LinkMan = p.LinkMan,
                LinkMobile = p.LinkMobile,
                MessageNumber = p.MessageNumber,
                Remark = p.Remark,
                IsMasterShop = p.IsMasterShop,
                DoorPhoto = p.DoorPhoto,
                CreateTime = p.CreateTime,
                PaySignKey = p.PaySignKey,//设备串口号
                PayTerminalID = p.PayTerminalID,//设备串口号
                EquipmentID = p.EquipmentID,//设备号
                BusinessLicenseName = p.BusinessLicenseName,
                IsVoiceReminder = p.IsVoiceReminder,//是否开启语音提示
            }).ToList();
            return lists;
        }
        #endregion

        #region 分页获取门店
        /// <summary>
        /// 分页获取门店
        /// </summary>
        /// <returns></returns>
        public List<ShopInfo> GetShopInfoListPage(int page, int rows, out int total)
        {
            // Queries the repository directly, without the cache. Deleted shops are included and
            // the order is oldest first.
            var lists = this._ShopRepository.GetAll().Where(p => p.CompID == this._WorkContext.CompID).OrderBy(o => o.CreateTime);
            // The total is counted before `Skip`/`Take`, so it covers all of the company's shops.
            total = lists.Count();
            return lists.Skip((page - 1) * rows).Take(rows).ToList();
        }
        #endregion

        #region 编辑门店短信签名
        /// <summary>
        /// 编辑门店短信签名
        /// </summary>
        /// <returns></returns>
        public ToResultJson EditShopSmsSign(string id, string SmsSignTxt)
        {
            var rusult = new ToResultJson(0, "");
            // The shop is found by company and id only, so a deleted shop can still be given a
            // signature.
            var shopInfo = this._ShopRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            shopInfo.SmsSign = SmsSignTxt;
            this._ShopRepository.Update(shopInfo);
            // The status is 1 only if the commit succeeded. The message and the cache clearing
            // below depend on it.
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;

            if (rusult.status == 1)
            {
                rusult.msg = I18n.T("设置成功", "zh_CN");
                this.RemoveCacheList();
            }
            else
            {
                rusult.msg = I18n.T("设置失败", "zh_CN");
            }
            // The log is written whether or not the commit succeeded, with the status as its
            // result flag.
            this.CreateLog("", shopInfo, ActionsType.UPDATE, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);
            return rusult;


        }
        #endregion

        #region 创建数据方法 创建门店+门店管理员
        /// <summary>
        /// 创建数据方法 创建门店+门店管理员
        /// </summary>
        /// <returns></returns>
        public ToResultJson Create(ShopAddInputDto inputDto)
        {
            // `rusult` starts as a failure (status 0) and is filled in after the commit.
            var rusult = new ToResultJson(0, "");
            // `GetShopList` reads non-deleted shops straight from the repository, so the limit and
            // name checks do not rely on a stale cache.
            var exshops = this.GetShopList();

            /* ======仅添加一条门店开始====== */
            //操作员只一个
            //短信发送还是可以成为多条

            var compInfo = new CompService().RefreshCompInfoByCode(_WorkContext.CompCode);

            /* ======仅添加一条门店开始====== */
            if (_WorkContext.IsStoreManagement == 0 && compInfo.ShopNum > 0 && exshops.Count >= compInfo.ShopNum) //_WorkContext.IsStoreManagement 是否门店管理员  0=不是
            {
                return new ToResultJson(0, "130108");//门店达到上限，不可以添加门店
            }
            /*====== 仅添加一条门店结束======*/

            if (exshops.Where(p => p.ShopName == inputDto.ShopName).Any())
            {
                return new ToResultJson(0, "130101");//门店已存在，不可以添加相同的门店
            }
            ShopInfo shopInfo = new ShopInfo();
            // `InjectFrom` copies every property whose name and type match from the input DTO. The
            // id and audit fields are set right after it.
            shopInfo.InjectFrom(inputDto);
            shopInfo.Id = IdWorker.Current.nextId(false);
            shopInfo.Create(this._WorkContext.User);
            // Staged only. An early return further down leaves this create uncommitted by this
            // call.
            this._ShopRepository.Create(shopInfo);


            //创建门店管理员用户信息
            if (!string.IsNullOrEmpty(inputDto.UserAccount))
            {
                // An operator account, its shift record and a default supplier are created only
                // when an account name is supplied.
                MasterService masService = new MasterService(_WorkContext);

                var exusers = masService.GetMasterList();

                /* ======仅添加一条门店开始====== */
                //操作员只一个
                //短信发送还是可以成为多条
                if (exusers.Count >= compInfo.UserNum)
                {
                    return new ToResultJson(0, "120107");//操作员达到上限，不可以添加操作员
                }
                // Account names must not repeat among the accounts `GetMasterList` returns.
                if (exusers.Where(p => p.UserAccount == inputDto.UserAccount).Any())
                {
                    return new ToResultJson(0, "120108");//账号已存在，不可以添加相同的账号
                }
                /*====== 仅添加一条门店结束======*/

                var userInfo = new Master();
                userInfo.Id = IdWorker.Current.nextId(false);
                userInfo.UserAccount = inputDto.UserAccount;
                userInfo.UserName = shopInfo.ShopName;
                // The password is stored as the `SecureHelper.MD5` digest of the input.
                userInfo.Password = SecureHelper.MD5(inputDto.Password);
                userInfo.RoleId = inputDto.RoleId;
                userInfo.ShopID = shopInfo.Id;
                userInfo.Mobile = shopInfo.LinkMobile;
                userInfo.Address = shopInfo.Address;
                userInfo.State = 1;
                userInfo.CanLogin = 1;
                userInfo.Create(this._WorkContext.User);
                this._UserRepository.Create(userInfo);

                //创建门店交班
                string PreferentialDetail = JsonConvert.SerializeObject(new PreferentialData());
                // Opens the first shift for the new operator with status 0. Its statistical and
                // turnover times both equal the account's creation time.
                var UserShiftTurnoverStatisticsInfo = new UserShiftTurnoverStatistics()
                {
                    Id = IdWorker.Current.nextId(false),
                    CompID = _WorkContext.CompID,
                    ShopID = shopInfo.Id,
                    OperatorUid = userInfo.Id,
                    StatisticalTime = userInfo.CreateTime,
                    TurnOverStatus = 0,
                    OpenCardDetail = string.Empty,
                    ConsumeDetail = string.Empty,
                    PreferentialDetail = PreferentialDetail,
                    TopUpDetail = string.Empty,
                    RechargeCountDetail = string.Empty,
                    RechargeCountPreferentialDetail = PreferentialDetail,
                    ReturnGoodsDetail = string.Empty,
                    TotalInComeDetail = string.Empty,
                    Remark = string.Empty,
                    TurnOverTime = userInfo.CreateTime
                };
                this._UserShiftTurnoverStatisticsRepository.Create(UserShiftTurnoverStatisticsInfo);


                //门店添加完毕初始化一条默认供货商，只有创建完门店和用户的情况下创建，因为要分配权限所以和用户绑定在一起了
                var supplierInfo = new SupplierInfo()
                {
                    Id = IdWorker.Current.nextId(false),
                    Name = string.Format("默认供货商（{0}）", shopInfo.ShopName),
                    CreateTime = shopInfo.CreateTime,
                    IsDelete = 0,
                    CreateUid = userInfo.Id,
                    CompID = shopInfo.CompID,
                    ShopID = shopInfo.Id
                };

                this._SupplierInfoRepository.Create(supplierInfo);
            }

            bool isAllOilGoods = false;
            // The oil module is detected by looking for the substring `oils.manager` in the
            // company's module JSON.
            if (_WorkContext.SoftModuleJson.IndexOf("oils.manager") > -1)
            {
                isAllOilGoods = true;
                // One shop-level `OilsGoods` row is made for each oil in the server catalog, with
                // prices at zero and discounts, activities and coupons enabled.
                var oilsList = new Server.Application.OilsService().GetOilGoodAll(false);
                foreach (var item in oilsList)
                {
                    OilsGoods info = new OilsGoods();
                    info.Id = IdWorker.Current.nextId(false);
                    info.ShopID = shopInfo.Id;
                    info.OilGoodID = item.Id;
                    info.ClassID = item.ClassID;
                    info.UnitPrice = 0;
                    // Oils of class `"3"` are measured in cubic metres; every other class uses the
                    // litre unit.
                    info.Unit = item.ClassID == "3" ? "m³" : "升";
                    info.PurchasePrice = 0;
                    info.State = 1;
                    info.IsEnjoyDiscount = 1;
                    info.IsEnjoyActivity = 1;
                    info.IsEnjoyCoupon = 1;
                    info.Create(_WorkContext.User);
                    _OilsGoodsRepository.Create(info);
                }
            }

            // A single commit saves the shop and everything staged above with it: account, shift,
            // supplier and oil goods.
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;

            if (!string.IsNullOrEmpty(inputDto.UserAccount))
            {
                // The message says whether a shop and a user, or only a shop, were added, and
                // includes the shop name and the acting operator.
                rusult.msg = $@"{I18n.T("门店和用户添加", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{shopInfo.ShopName},操作员:{_WorkContext.UserName}";
            }
            else
            {
                rusult.msg = $@"{I18n.T("门店添加", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{shopInfo.ShopName},操作员:{_WorkContext.UserName}";
            }


            if (rusult.status == 1)
            {
                // Both the shop cache and the operator cache are cleared, because both lists may
                // have changed.
                this.RemoveCacheList();
                new MasterService(_WorkContext).RemoveCacheList();
                rusult.data = shopInfo;

                if (isAllOilGoods)
                {
                    // The oil goods cache is cleared only when oil rows were actually added.
                    new OilsGoodsService(_WorkContext).RemoveCacheList();
                }
                try
                {
                    var content = "longitude=" + shopInfo.Lng.ToString() + ",latitude=" + shopInfo.Lat.ToString();
                    // The photo is added to the statement only for the master shop, and the update
                    // below also runs only for it.
                    if (!string.IsNullOrWhiteSpace(shopInfo.DoorPhoto) && shopInfo.Id == _WorkContext.MShopID)
                    {
                        content += ",CompImage=@CompImage";
                    }
                    string strSql = string.Format(@"UPDATE tbl_v8_comp_mp_info SET {0} WHERE CompID={1} ", content, _WorkContext.CompID);
                    if (shopInfo.Id == _WorkContext.MShopID)
                    {
                        _ServerWriteDapperHelper.Instance.Update(strSql, new { CompImage = shopInfo.DoorPhoto });
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }

            // The log is written for both success and failure. The new shop is passed as the first
            // object and the second is null.
            this.CreateLog(shopInfo, null, ActionsType.ADD, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);
            return rusult;
        }
        #endregion

        #region 生成随机字符串
        /// <summary>
        /// Builds a string of `digit` decimal characters with leading zeros kept. For example, 3
        /// can give `"042"`, and 0 gives an empty string.
        /// </summary>
        public string GetRandomNumbers(int digit = 5)
        {



            string str = "0123456789";

            string strRandomCode = "";

            // The generator is seeded from the current tick count cast to `int`.
            System.Random random = new Random((int)DateTime.Now.Ticks);

            for (int i = 0; i < digit; i++)
            {
                // `random.Next(10)` picks an index from 0 to 9 in the digit string.
                strRandomCode += str[random.Next(str.Length)].ToString();

            }

            return strRandomCode;
        }


        #endregion
        #region 创建数据方法 创建门店+门店管理员 API


        /// <summary>
        /// Works like `Create`, except there is no shop-count limit and the account name and role
        /// are generated instead of supplied. It also adds default goods-class shelves and returns
        /// the new user in `extend`.
        /// </summary>
        public ToResultJson APICreate(ShopManagerInputDto inputDto)
        {
            var rusult = new ToResultJson(0, "");
            var exshops = this.GetShopList();

            var compInfo = new CompService().RefreshCompInfoByCode(_WorkContext.CompCode);

            // Duplicate names among non-deleted shops are refused with `009992`.
            if (exshops.Where(p => p.ShopName == inputDto.ShopName).Any())
            {
                return new ToResultJson(0, "009992", "门店名称已存在");//门店已存在，不可以添加相同的门店
            }
            ShopInfo shopInfo = new ShopInfo();
            shopInfo.Id = IdWorker.Current.nextId(false);
            shopInfo.ShopName = inputDto.ShopName;
            shopInfo.Address = inputDto.Address;
            shopInfo.OperatorNum = inputDto.OperatorNum;
            shopInfo.ExpirationTime = inputDto.ExpirationTime;
            shopInfo.State = inputDto.State;
            shopInfo.Create(this._WorkContext.User);
            this._ShopRepository.Create(shopInfo);


            // Remains null unless a merchant shop number is given. It later decides the message
            // wording and whether `extend` is set.
            Master userInfo = null;
            //创建门店管理员用户信息
            if (!string.IsNullOrEmpty(inputDto.MerchantShopNum))
            {
                MasterService mem = new MasterService(_WorkContext);

                var exusers = mem.GetMasterList();

                /* ======仅添加一条门店开始====== */
                //操作员只一个
                //短信发送还是可以成为多条
                if (exusers.Count >= compInfo.UserNum)
                {
                    return new ToResultJson(0, "120107");//操作员达到上限，不可以添加操作员
                }
                // The merchant shop number must not repeat among existing operator accounts.
                if (exusers.Where(p => p.MerchantShopNum == inputDto.MerchantShopNum).Any())
                {
                    return new ToResultJson(0, "009992", "商户门店编号已存在");
                }
                /*====== 仅添加一条门店结束======*/

                //账号就取门店的拼音
                string userAccount = shopInfo.ShopName.GetChineseSpell().ToLower();
                if (userAccount.Length > 10)
                {
                    userAccount = userAccount.Substring(0, 10);
                }
                // Names are compared case-insensitively on the existing account side.
                bool isExit = exusers.Where(p => p.UserAccount.ToLower() == userAccount).Any();
                // While a name is taken, three random digits are appended to the base name and
                // tried again, so the result is the base plus one three-digit suffix. For example,
                // taken `shop` may become `shop317`.
                while (isExit)
                {
                    string randomNum = GetRandomNumbers(3);
                    string newUserAccount = userAccount + randomNum;
                    isExit = exusers.Where(p => p.UserAccount.ToLower() == newUserAccount).Any();
                    if (!isExit)
                    {
                        userAccount = newUserAccount;
                    }
                }

                userInfo = new Master();
                userInfo.Id = IdWorker.Current.nextId(false);
                userInfo.UserAccount = userAccount;
                userInfo.UserName = shopInfo.ShopName;
                // Every generated account gets the same fixed default password, stored as its MD5
                // digest.
                userInfo.Password = SecureHelper.MD5("123456");
                userInfo.ShopID = shopInfo.Id;
                userInfo.Mobile = shopInfo.LinkMobile;
                userInfo.Address = shopInfo.Address;
                userInfo.State = 1;
                userInfo.MerchantShopNum = inputDto.MerchantShopNum;
                userInfo.CanLogin = 1;
                userInfo.Create(this._WorkContext.User);

                // A per-shop default role is built. Its name is the shop name plus a fixed suffix.
                MasterRole roleInfo = new MasterRole();
                roleInfo.Id = IdWorker.Current.nextId(false);
                roleInfo.RoleName = shopInfo.ShopName + "默认角色";
                roleInfo.CreateTime = shopInfo.CreateTime;
                roleInfo.IsDelete = 0;
                roleInfo.CreateUid = userInfo.Id;
                roleInfo.ShopID = shopInfo.Id;
                roleInfo.CompID = shopInfo.CompID;
                // Each permission string starts as a single space. The module permissions below
                // are appended after that space.
                roleInfo.AppPermissions = " ";
                roleInfo.ClientPermissions = " ";
                roleInfo.PCPermissions = " ";

                // Loads the modules available to this company's system type, version, agent tag
                // and shop. Their permissions are given to the new role.
                var lists = new SoftModuleService().GetAllSystemVersionModules(_WorkContext.SystemType, _WorkContext.VersionType,
                    _WorkContext.CompID, _WorkContext.CompCode, _WorkContext.AgentTag, _WorkContext.ShopID);
                if (lists != null && lists.Any())
                {
                    foreach (var item in lists)
                    {
                        // `ClientType` 0 goes to PC permissions, 1 to client permissions and 3 to
                        // app permissions. Modules of any other type are skipped.
                        if (item.ClientType == 0)
                        {
                            roleInfo.PCPermissions += item.Permissions + ",";
                            if (item.ChildSoftModule != null && item.ChildSoftModule.Any())
                            {
                                // A module's own permission and those of its children are joined
                                // with commas. For example, module `a` with children `b` and `c`
                                // adds `a,b,c,`.
                                roleInfo.PCPermissions += item.ChildSoftModule.Select(p => p.Permissions).Join(",") + ",";
                            }
                        }
                        else if (item.ClientType == 1)
                        {
                            roleInfo.ClientPermissions += item.Permissions + ",";
                            if (item.ChildSoftModule != null && item.ChildSoftModule.Any())
                            {
                                roleInfo.ClientPermissions += item.ChildSoftModule.Select(p => p.Permissions).Join(",") + ",";
                            }
                        }
                        else if (item.ClientType == 3)
                        {
                            roleInfo.AppPermissions += item.Permissions + ",";
                            if (item.ChildSoftModule != null && item.ChildSoftModule.Any())
                            {
                                roleInfo.AppPermissions += item.ChildSoftModule.Select(p => p.Permissions).Join(",") + ",";
                            }
                        }
                    }
                    // One trailing comma is removed. Continuing the example, ` a,b,c,` becomes `
                    // a,b,c`, and the leading space stays.
                    if (!string.IsNullOrEmpty(roleInfo.PCPermissions) && roleInfo.PCPermissions[roleInfo.PCPermissions.Length - 1] == ',')
                    {
                        roleInfo.PCPermissions = roleInfo.PCPermissions.Substring(0, roleInfo.PCPermissions.Length - 1);
                    }
                    if (!string.IsNullOrEmpty(roleInfo.ClientPermissions) && roleInfo.ClientPermissions[roleInfo.ClientPermissions.Length - 1] == ',')
                    {
                        roleInfo.ClientPermissions = roleInfo.ClientPermissions.Substring(0, roleInfo.ClientPermissions.Length - 1);
                    }
                    if (!string.IsNullOrEmpty(roleInfo.AppPermissions) && roleInfo.AppPermissions[roleInfo.AppPermissions.Length - 1] == ',')
                    {
                        roleInfo.AppPermissions = roleInfo.AppPermissions.Substring(0, roleInfo.AppPermissions.Length - 1);
                    }
                }

                // The role is staged first so its id can be set as the user's `RoleId` before the
                // user is staged.
                this._UserRoleRepository.Create(roleInfo);
                userInfo.RoleId = roleInfo.Id;
                this._UserRepository.Create(userInfo);

                //创建门店交班
                string PreferentialDetail = JsonConvert.SerializeObject(new PreferentialData());
                var UserShiftTurnoverStatisticsInfo = new UserShiftTurnoverStatistics()
                {
                    Id = IdWorker.Current.nextId(false),
                    CompID = _WorkContext.CompID,
                    ShopID = shopInfo.Id,
                    OperatorUid = userInfo.Id,
                    StatisticalTime = userInfo.CreateTime,
                    TurnOverStatus = 0,
                    OpenCardDetail = string.Empty,
                    ConsumeDetail = string.Empty,
                    PreferentialDetail = PreferentialDetail,
                    TopUpDetail = string.Empty,
                    RechargeCountDetail = string.Empty,
                    RechargeCountPreferentialDetail = PreferentialDetail,
                    ReturnGoodsDetail = string.Empty,
                    TotalInComeDetail = string.Empty,
                    Remark = string.Empty,
                    TurnOverTime = userInfo.CreateTime
                };
                // This shift record and the supplier below follow the same pattern as in `Create`.
                this._UserShiftTurnoverStatisticsRepository.Create(UserShiftTurnoverStatisticsInfo);


                //门店添加完毕初始化一条默认供货商，只有创建完门店和用户的情况下创建，因为要分配权限所以和用户绑定在一起了
                var supplierInfo = new SupplierInfo()
                {
                    Id = IdWorker.Current.nextId(false),
                    Name = string.Format("默认供货商（{0}）", shopInfo.ShopName),
                    CreateTime = shopInfo.CreateTime,
                    IsDelete = 0,
                    CreateUid = userInfo.Id,
                    CompID = shopInfo.CompID,
                    ShopID = shopInfo.Id
                };

                this._SupplierInfoRepository.Create(supplierInfo);
            }

            bool isAllOilGoods = false;
            // Same oil-goods setup as in `Create`, driven by the `oils.manager` substring.
            if (_WorkContext.SoftModuleJson.IndexOf("oils.manager") > -1)
            {
                isAllOilGoods = true;
                var oilsList = new Server.Application.OilsService().GetOilGoodAll(false);
                foreach (var item in oilsList)
                {
                    OilsGoods info = new OilsGoods();
                    info.Id = IdWorker.Current.nextId(false);
                    info.ShopID = shopInfo.Id;
                    info.OilGoodID = item.Id;
                    info.ClassID = item.ClassID;
                    info.UnitPrice = 0;
                    info.Unit = item.ClassID == "3" ? "m³" : "升";
                    info.PurchasePrice = 0;
                    info.State = 1;
                    info.IsEnjoyDiscount = 1;
                    info.IsEnjoyActivity = 1;
                    info.IsEnjoyCoupon = 1;
                    info.Create(_WorkContext.User);
                    _OilsGoodsRepository.Create(info);
                }
            }

            // 初始化默认商品分类
            var gcService = new GoodsClassService(_WorkContext);
            var lstFirstGcList = gcService.GetAll(false);
            foreach (var firstGcInfo in lstFirstGcList)
            {
                GoodsClassShelves entity = new GoodsClassShelves();
                entity.Id = IdWorker.Current.nextId(false);
                // The company id comes from the reloaded company record. `IsDelete`, `CreateUid`,
                // `CreateTime` and the sort number are copied from the source class.
                entity.CompID = compInfo.ID;
                entity.ShopID = shopInfo.Id;
                entity.ClsId = firstGcInfo.Id;
                entity.IsDelete = firstGcInfo.IsDelete;
                entity.CreateUid = firstGcInfo.CreateUid;
                entity.CreateTime = firstGcInfo.CreateTime;
                entity.SortNum = firstGcInfo.Sort;
                entity.IsShelf = 1;
                entity.ShelvesStatus = 1;
                entity.IsOwnSetup = 0;
                _GoodsClassShelvesRepository.Create(entity);

            }

            // One commit saves the shop, the role, the account, the shift, the supplier, the oil
            // goods and the shelves together.
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            if (userInfo != null)
            {
                rusult.msg = $@"{I18n.T("门店和用户添加", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{shopInfo.ShopName},操作员:{_WorkContext.UserName}";
            }
            else
            {
                rusult.msg = $@"{I18n.T("门店添加", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{shopInfo.ShopName},操作员:{_WorkContext.UserName}";
            }


            if (rusult.status == 1)
            {
                this.RemoveCacheList();
                new MasterService(_WorkContext).RemoveCacheList();
                rusult.data = shopInfo;
                if (userInfo != null)
                {
                    // The generated account, including its name, is returned to the caller in
                    // `extend`.
                    rusult.extend = userInfo;
                }

                if (isAllOilGoods)
                {
                    new OilsGoodsService(_WorkContext).RemoveCacheList();
                }
                try
                {
                    var content = "longitude=" + shopInfo.Lng.ToString() + ",latitude=" + shopInfo.Lat.ToString();
                    if (!string.IsNullOrWhiteSpace(shopInfo.DoorPhoto) && shopInfo.Id == _WorkContext.MShopID)
                    {
                        content += ",CompImage=@CompImage";
                    }
                    string strSql = string.Format(@"UPDATE tbl_v8_comp_mp_info SET {0} WHERE CompID={1} ", content, _WorkContext.CompID);
                    if (shopInfo.Id == _WorkContext.MShopID)
                    {
                        _ServerWriteDapperHelper.Instance.Update(strSql, new { CompImage = shopInfo.DoorPhoto });
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }

            this.CreateLog(shopInfo, null, ActionsType.ADD, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);
            return rusult;
        }

        #endregion

        #region 创建数据方法 创建门店+门店管理员 API批量
        /// <summary>
        /// 创建数据方法 创建门店+门店管理员 API批量
        /// </summary>
        /// <returns></returns>
        public ToResultJson APIBatchCreate(BatchShopManagerInputDto inputDto)
        {
            // `GetAllShopListForPL` includes deleted shops. Their count sets the first generated
            // number, and their names count as taken.
            var rusult = new ToResultJson(0, "");
            var exshops = this.GetAllShopListForPL();

            var compInfo = new CompService().RefreshCompInfoByCode(_WorkContext.CompCode);

            bool isAllOilGoods = false;

            List<ShopInfo> lstShopInfo = new List<ShopInfo>();
            // `num` walks through candidate numbers and `end` moves up by one for each taken name,
            // so exactly `AddShopNum` shops are created. For example, with 5 existing shops,
            // AddShopNum 2 and shop 6's name already used, numbers 7 and 8 are created.
            int num = 1;
            int end = inputDto.AddShopNum;
            while (num <= end)
            {
                ShopInfo shopInfo = new ShopInfo();
                // Each name is a fixed prefix followed by the number (existing count + `num`).
                shopInfo.ShopName = $"门店{exshops.Count + num}";
                if (exshops.Where(p => p.ShopName == shopInfo.ShopName).Any())
                {
                    num++;
                    end++;
                    continue;
                }
                // Batch-created shops get 5 operators, and the state and expiry given in the
                // input. No account, role or supplier is created for them.
                shopInfo.OperatorNum = 5;
                shopInfo.State = inputDto.State;
                shopInfo.ExpirationTime = inputDto.ExpirationTime;
                shopInfo.Id = IdWorker.Current.nextId(false);
                shopInfo.Create(this._WorkContext.User);
                lstShopInfo.Add(shopInfo);
                num++;
                if (_WorkContext.SoftModuleJson.IndexOf("oils.manager") > -1)
                {
                    isAllOilGoods = true;
                    // The oil catalog is fetched again for each new shop. Unlike `Create`, the
                    // `IsEnjoy*` flags are not set here, so they keep the entity defaults.
                    var oilsList = new Server.Application.OilsService().GetOilGoodAll(false);
                    foreach (var item in oilsList)
                    {
                        OilsGoods info = new OilsGoods();
                        info.Id = IdWorker.Current.nextId(false);
                        info.ShopID = shopInfo.Id;
                        info.OilGoodID = item.Id;
                        info.ClassID = item.ClassID;
                        info.UnitPrice = 0;
                        info.Unit = item.ClassID == "3" ? "m³" : "升";
                        info.PurchasePrice = 0;
                        info.State = 1;
                        info.Create(_WorkContext.User);
                        _OilsGoodsRepository.Create(info);
                    }
                }

            }
            // All shops are staged in one list call. The shop list itself is not filled in before
            // the oil goods are staged, but they are saved by the same commit.
            _ShopRepository.Create(lstShopInfo);
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;

            rusult.msg = $@"{I18n.T("批量门店添加", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))}";


            if (rusult.status == 1)
            {
                this.RemoveCacheList();
                rusult.data = lstShopInfo;

                if (isAllOilGoods)
                {
                    new OilsGoodsService(_WorkContext).RemoveCacheList();
                }

                try
                {
                    // Only the first created shop is checked against `MShopID` for the server-side
                    // copy.
                    var content = "longitude=" + lstShopInfo[0].Lng.ToString() + ",latitude=" + lstShopInfo[0].Lat.ToString();
                    if (!string.IsNullOrWhiteSpace(lstShopInfo[0].DoorPhoto) && lstShopInfo[0].Id == _WorkContext.MShopID)
                    {
                        content += ",CompImage=@CompImage";
                    }
                    string strSql = string.Format(@"UPDATE tbl_v8_comp_mp_info SET {0} WHERE CompID={1} ", content, _WorkContext.CompID);
                    if (lstShopInfo[0].Id == _WorkContext.MShopID)
                    {
                        _ServerWriteDapperHelper.Instance.Update(strSql, new { CompImage = lstShopInfo[0].DoorPhoto });
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }

            // The whole list of new shops is logged as the added objects.
            this.CreateLog(lstShopInfo, null, ActionsType.ADD, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);
            return rusult;
        }

        #endregion

        #region 移除门店只是将状态标注为删除
        /// <summary>
        /// 移除门店只是将状态标注为删除
        /// </summary>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            var rusult = new ToResultJson(0, "");
            // The shop is found by company and id.
            var exdata = this._ShopRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            // The region title describes this as marking the shop deleted rather than removing the
            // row. `Remove` is given the current user.
            exdata.Remove(this._WorkContext.User);
            this._ShopRepository.Update(exdata);
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            rusult.msg = $@"{I18n.T("门店删除", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{exdata.ShopName},操作员:{_WorkContext.UserName}";
            // The log is written before the cache is cleared and whatever the commit result. The
            // shop goes in the second (new-state) slot.
            this.CreateLog(null, exdata, ActionsType.DELETE, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);

            if (rusult.status == 1)
            {
                this.RemoveCacheList();
            }

            return rusult;
        }


        /// <summary>
        /// 批量修改门店过期时间
        /// </summary>
        /// <returns></returns>
        public ToResultJson UpdateShopList(List<ShopDelayTime> inputDto)
        {
            var rusult = new ToResultJson(0, "");

            // All listed shops are loaded in one query that matches by id only. Ids not found are
            // skipped quietly in the loop.
            var ids = inputDto.Select(x => x.ShopID).ToList();
            var retList = this._ShopRepository.Get(x => ids.Contains(x.Id)).ToList();

            // `now` uses the same long format as `ExpirationTime`, so the two can be compared
            // directly.
            var now = DateTime.Now.ToLongValue();

            foreach (var item in inputDto)
            {
                var ret = retList.Find(x => x.Id == item.ShopID);
                if (ret != null)
                {
                    // A `DelayTime` of 0 makes the shop never expire.
                    if (item.DelayTime == 0)
                    {
                        ret.ExpirationTime = 0;
                    }
                    else
                    {
                        // A shop that is still valid is extended from its current expiry. An
                        // expired shop is extended from today.
                        if (ret.ExpirationTime > now)
                        {
                            // The Insert chain reads `ExpirationTime` as a 14-digit
                            // `yyyyMMddHHmmss` value and turns it into `yyyy-MM-dd HH:mm:ss` for
                            // parsing. It then adds `DelayTime` years and keeps the time of day.
                            ret.ExpirationTime = DateTime.Parse(ret.ExpirationTime.ToString().Insert(4,"-").Insert(7, "-").Insert(10, " ").Insert(13, ":").Insert(16, ":")).AddYears(item.DelayTime).ToLongValue();
                        }
                        else
                        {
                            // For expired shops the new expiry is the end of the day (23:59:59),
                            // `DelayTime` years from now.
                            ret.ExpirationTime = DateTime.Parse(DateTime.Now.AddYears(item.DelayTime).ToString("yyyy-MM-dd 23:59:59")).ToLongValue();
                        }
                    }

                    this._ShopRepository.Update(ret);
                }
            }

            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            rusult.msg = $@"{I18n.T("批量门店修改", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},操作员:{_WorkContext.UserName}";

            if (rusult.status == 1)
            {
                this.RemoveCacheList();
            }

            // Only the summary message is logged, with no entities.
            this.CreateLog(null, null, ActionsType.UPDATE, I18n.T("批量修改门店", "zh_CN"), rusult.msg, (byte)rusult.status);

            return rusult;
        }

        #endregion

        #region 门店信息修改
        /// <summary>
        /// 门店信息修改
        /// </summary>
        /// <returns></returns>
        public ToResultJson Update(ShopUpdateDto inputDto)
        {
            var rusult = new ToResultJson(0, "");

            // If no shop matches, `exdata` is null and the deep copy on the next line throws.
            var exdata = this._ShopRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);

            var exdataold = exdata.DeepCopyByReflect();

            // Every property of the DTO whose name and type match is copied onto the entity. DTO
            // fields left unset overwrite the stored values too.
            exdata.InjectFrom(inputDto);

            exdata.Modify(this._WorkContext.User);
            this._ShopRepository.Update(exdata);
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            // The message uses the name from before the edit, taken from the copy.
            rusult.msg = $@"{I18n.T("门店修改", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{exdataold.ShopName},操作员:{_WorkContext.UserName}";
            if (rusult.status == 1)
            {
                this.RemoveCacheList();
                try
                {
                    // Only edits to the master shop are copied to the server-side table. The photo
                    // placeholder is added only when a photo is present, as in `UpdateMyShopInfo`.
                    if (exdata.Id == _WorkContext.MShopID)
                    {
                        var content = "longitude=" + exdata.Lng.ToString() + ",latitude=" + exdata.Lat.ToString();
                        if (!string.IsNullOrWhiteSpace(exdata.DoorPhoto))
                        {
                            content += ",CompImage=@CompImage";
                        }
                        string strSql = string.Format(@"UPDATE tbl_v8_comp_mp_info SET {0} WHERE CompID={1} ", content, _WorkContext.CompID);
                        _ServerWriteDapperHelper.Instance.Update(strSql, new { CompImage = exdata.DoorPhoto });
                    }
                }
                catch (Exception)
                {
                    throw;
                }

            }
            this.CreateLog(exdataold, exdata, ActionsType.UPDATE, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);
            return rusult;
        }


        /// <summary>
        /// Unlike `Delete`, this calls the repository's `Delete` on the entities found by id. The
        /// lookup has no company filter.
        /// </summary>
        public ToResultJson DeleteShop(List<ShopDelayTime> sList)
        {
            var rusult = new ToResultJson(0, "");

            List<ShopInfo> lstShopInfo = new List<ShopInfo>();
            foreach (var dto in sList)
            {
                var exdata = this._ShopRepository.Find(p => p.Id == dto.ShopID);
                lstShopInfo.Add(exdata);
            }

            _ShopRepository.Delete(lstShopInfo);
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            // Shop names in the message come from the input items, not from the loaded entities.
            rusult.msg = $@"{I18n.T("门店删除", "zh_CN")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{string.Join(",", sList.Select(p => p.ShopName))},操作员:{_WorkContext.UserName}";

            if (rusult.status == 1)
            {
                this.RemoveCacheList();
            }
            this.CreateLog(null, lstShopInfo, ActionsType.DELETE, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);

            return rusult;
        }

        /// <summary>
        /// 批量门店操作
        /// </summary>
        /// <param name="sList"></param>
        /// <returns></returns>
        public ToResultJson BatchUpdateCompShop(List<BatchOpenStorShopInfoDto> sList)
        {
            // Each listed shop is opened or closed by id, with no company filter.
            var rusult = new ToResultJson(0, "");

            List<ShopInfo> lstShopInfo = new List<ShopInfo>();
            foreach (var dto in sList)
            {
                var exdata = this._ShopRepository.Find(p => p.Id == dto.ShopID);
                exdata.State = dto.State;
                // A state of 1 clears `IsDelete`, and any other state sets it. Closing a shop
                // therefore also hides it from every list that drops deleted shops.
                exdata.IsDelete = exdata.State == 1 ? 0 : 1;
                exdata.Modify(this._WorkContext.User);
                this._ShopRepository.Update(exdata);
                lstShopInfo.Add(exdata);
            }
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            // The open or close wording is chosen from the first input item's state only, so the
            // list is expected to carry one state for all items.
            rusult.msg = $@"批量门店{(sList[0].State == 1 ? "开启" : "关闭")}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{string.Join(",", sList.Select(p => p.ShopName))},操作员:{_WorkContext.UserName}";

            if (rusult.status == 1)
            {
                this.RemoveCacheList();
            }
            // This is logged as a DELETE action even when shops are being opened.
            this.CreateLog(null, lstShopInfo, ActionsType.DELETE, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);

            return rusult;
        }

        /// <summary>
        /// 修改所有门店过期时间，供充值时用，传0时可永久使用（暂时仅对所哟店铺起作用）
        /// </summary>
        /// <param name="expTime"></param>
        /// <returns></returns>
        public ToResultJson UpdateAllExpTime(int expTime)
        {
            var rusult = new ToResultJson(0, "");
            // Only active, non-deleted shops that have an expiry (`ExpirationTime > 0`) are
            // changed, so shops that never expire stay that way.
            var exdata = this._ShopRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.State == 1 && p.ExpirationTime > 0);
            foreach (var entity in exdata)
            {
                // An `expTime` of 0 sets the expiry to 0, which means the shop never expires.
                if (expTime == 0)
                {
                    entity.ExpirationTime = expTime;
                }
                else
                {
                    var rightNow = DateTime.Now;
                    //若现有的过期时间大于等于今天，则在之前的时间加n天
                    if (entity.ExpirationTime.ToDateTimeByLong().ToShortValue() >= rightNow.ToShortValue())
                    {
                        // Adds `expTime` days to the existing expiry and keeps its time of day.
                        entity.ExpirationTime = entity.ExpirationTime.ToDateTimeByLong().AddDays(expTime).ToLongValue();
                    }
                    else
                    {
                        // An expired shop gets now plus `expTime - 1` days, so today counts as the
                        // first day. For example, 30 gives now plus 29 days.
                        entity.ExpirationTime = DateTime.Now.AddDays(expTime - 1).ToLongValue();
                    }
                }
                this._ShopRepository.Update(entity);
            }
            rusult.status = _UnitOfWork.Commit() ? 1 : 0;
            rusult.msg = $@"{"门店授权变更"}{(rusult.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))}";

            if (rusult.status == 1)
            {
                this.RemoveCacheList();
            }
            // The updated entities are logged as the first object.
            this.CreateLog(exdata, null, ActionsType.UPDATE, I18n.T("门店管理", "zh_CN"), rusult.msg, (byte)rusult.status);

            return rusult;
        }


        #endregion

        #region 创建门店和门店管理员
        /// <summary>
        /// 创建门店和门店管理员
        /// </summary>
        /// <param name="model">门店实体</param>
        /// <param name="master">角色创建实体</param>
        /// <returns></returns>
        public ToClientJson CreateShopAndUser(ShopInfo model, Master master)
        {
            // The caller builds both entities. Only ids and audit fields are set here, with no
            // duplicate or limit checks, and no shift, supplier or oil rows are created.
            var toClientjson = new ToClientJson(0, "");

            model.Id = IdWorker.Current.nextId(false);
            model.Create(this._WorkContext.User);

            this._ShopRepository.Create(model);

            master.Id = IdWorker.Current.nextId(false);
            master.Create(this._WorkContext.User);
            this._UserRepository.Create(master);

            toClientjson.status = _UnitOfWork.Commit() ? 1 : 0;
            toClientjson.msg = $@"{I18n.T("门店和用户添加", "zh_CN")}{(toClientjson.status == 1 ? I18n.T("成功", "zh_CN") : I18n.T("失败", "zh_CN"))},分店:{model.ShopName},操作员:{_WorkContext.UserName}";
            // Both entities are logged together as one anonymous object before the cache is
            // cleared.
            this.CreateLog(null, new { shop = model, user = master }, ActionsType.ADD, I18n.T("门店及用户管理", "zh_CN"), toClientjson.msg, (byte)toClientjson.status);



            if (toClientjson.status == 1)
            {
                this.RemoveCacheList();
            }



            return toClientjson;
        }
        #endregion

        #region 通过ID获取数据
        /// <summary>
        /// 通过ID获取数据
        /// </summary>
        /// <returns></returns>
        public ShopInfoDto GetInfoById(string id)
        {
            // The lookup is restricted to the current company.
            var dtoInfo = this.GetByID(id);
            var retInfo = new ShopInfoDto();
            // An empty DTO, not null, is returned when nothing is found or the id is blank.
            if (dtoInfo != null && !string.IsNullOrWhiteSpace(dtoInfo.Id))
            {
                retInfo.InjectFrom(dtoInfo);
            }

            return retInfo;
        }

        /// <summary>
        /// 获取门店基本信息
        /// </summary>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public ShopInfoBaseDto GetShopBaseInfo(string shopId)
        {
            // Unlike `GetInfoById`, no null check is made. A missing shop throws when its fields
            // are read.
            var WetXinOpenJson = this.GetByID(shopId);
            return new ShopInfoBaseDto()
            {
                Id = WetXinOpenJson.Id,
                LinkMan = WetXinOpenJson.LinkMan,
                LinkMobile = WetXinOpenJson.LinkMobile,
                Remark = WetXinOpenJson.Remark,
                ShopName = WetXinOpenJson.ShopName,
                Address = WetXinOpenJson.Address,
                DoorPhoto = WetXinOpenJson.DoorPhoto,
                Lat = WetXinOpenJson.Lat,
                Lng = WetXinOpenJson.Lng
            };
        }

        /// <summary>
        /// 通过CompID获取总店数据
        /// </summary>
        /// <returns></returns>
        public ShopInfoDto FindMShopByCompID()
        {
            // Same empty-DTO rule as `GetInfoById`, applied to the company's master shop.
            var dtoInfo = this.GetMShopByCompID();
            var retInfo = new ShopInfoDto();
            if (dtoInfo != null && !string.IsNullOrWhiteSpace(dtoInfo.Id))
            {
                retInfo.InjectFrom(dtoInfo);
            }

            return retInfo;
        }



        /// <summary>
        /// Returns the non-deleted member cards created in a period chosen by `type`. 0 means
        /// today, 1 the last 7 days and 2 the last 30 days, each including today. Card `0000` is
        /// left out.
        /// </summary>
        public List<MemCard> GetCardNum(int type)
        {
            MemCardService memCard = new MemCardService(_WorkContext);
            SysArgumentService sysArgument = new SysArgumentService(_WorkContext);
            // Integer division and multiplication by 1,000,000 set the last six digits (`HHmmss`)
            // to zero, giving midnight of that day.
            long btime = (DateTime.Now.ToLongValue()) / 1000000 * 1000000;
            long etime = (DateTime.Now.ToLongValue()) / 1000000 * 1000000;
            // For any other `type`, both bounds stay at midnight today, so only cards created at
            // exactly that moment match.
            switch (type)
            {
                case 0:
                    btime = (DateTime.Now.ToLongValue()) / 1000000 * 1000000;
                    // The end bound is midnight tomorrow, and the query below includes it (`<=`).
                    etime = (DateTime.Now.AddDays(1).ToLongValue()) / 1000000 * 1000000;
                    break;
                case 1:
                    // -6 days plus today makes a 7-day window. In the next case -29 makes a 30-day
                    // window.
                    btime = (DateTime.Now.AddDays(-6).ToLongValue()) / 1000000 * 1000000;
                    etime = (DateTime.Now.AddDays(1).ToLongValue()) / 1000000 * 1000000;
                    break;
                case 2:
                    btime = (DateTime.Now.AddDays(-29).ToLongValue()) / 1000000 * 1000000;
                    etime = (DateTime.Now.AddDays(1).ToLongValue()) / 1000000 * 1000000;
                    break;

            }

            List<MemCard> cardLists = this._MemCardRepository.Get(m => m.CompID == this._WorkContext.CompID && m.IsDelete == 0 && m.CardID != "0000" && m.CreateTime >= btime && m.CreateTime <= etime);

            // A user logged in at a branch sees only cards issued by their own shop.
            if (this._WorkContext.ShopID != this._WorkContext.MShopID)
            {
                cardLists = cardLists.Where(m => m.ShopID == this._WorkContext.ShopID).ToList();
            }
            return cardLists;
        }

        /// <summary>
        /// 坐标获取地址
        /// </summary>
        /// <param name="lat">纬度</param>
        /// <param name="lng">经度</param>
        /// <returns></returns>
        public string GetAddressByPoint(string lat, string lng)
        {
            // Reverse geocoding: sends `lat,lng` in that order to the map geocoder and returns the
            // raw response body. It returns an empty string if the status is not 200.
            string rtnStr = string.Empty;

            string key = "YOUR_MAP_API_KEY";
            HttpWebResponse response = Luck.Common.Utility.HttpWebResponseUtility.CreateGetHttpResponse($"http://apis.map.qq.com/ws/geocoder/v1?key={key}&location=" + (lat + "," + lng));
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The body is read as UTF-8 and passed back without parsing.
                rtnStr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }

            return rtnStr;
        }

        /// <summary>
        /// 地址获取坐标
        /// </summary>
        /// <param name="addr">地址</param>
        /// <param name="range">经纬度，反回原始拼接字符串</param>
        /// <returns></returns>
        public string GetPointByAddr(string addr, string range)
        {
            string rtnStr = string.Empty;

            string key = "YOUR_MAP_API_KEY";
            // Forward geocoding: the address is URL-encoded and the raw response body is returned,
            // or an empty string for a non-200 status.
            HttpWebResponse response = Luck.Common.Utility.HttpWebResponseUtility.CreateGetHttpResponse($"https://apis.map.qq.com/ws/geocoder/v1/?address={HttpUtility.UrlEncode(addr)}&key={key}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                rtnStr = new System.IO.StreamReader(response.GetResponseStream(), Encoding.UTF8).ReadToEnd();
            }
            return rtnStr;
        }


        /// <summary>
        /// 企业微信获取分店信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<ShopInfoQyDto> ShopListForQy(QyWechatSearchDto inputDto)
        {
            int total = 0;
            StringBuilder cdn = new StringBuilder();
            // The company id is written into the SQL as a quoted literal.
            cdn.AppendFormat(" AND a.CompID='{0}' ", _WorkContext.CompID);
            // Anyone who is not an admin is limited to the shop they are logged in at.
            if (inputDto.Role != (int)EnumEmployeeRole.Admin)
            {
                cdn.AppendFormat(" AND a.Id='{0}' ", _WorkContext.ShopID);
            }

            // `staffCount` counts non-deleted staff rows of each shop. The second statement,
            // `FOUND_ROWS()`, gives the paged helper its total, and since there is no LIMIT this
            // equals the rows returned.
            string strSql = $@"select a.Id,a.ShopName,a.ShopProvince,a.ShopCity,a.ShopArea,a.Address,a.LinkMan,a.LinkMobile,a.IsMasterShop,
                                (select count(1) from tbl_staff b where b.ShopID=a.Id and b.IsDelete=0) staffCount
                                from tbl_shop a where a.isdelete=0 {cdn.ToString()};SELECT FOUND_ROWS() as total;";
            return _GarvetraDapperHelper.Instance.GetPaged<ShopInfoQyDto>(strSql, out total);

        }

        public ToResultJson GetShopMemImg(string Id)
        {
            var entity = GetByID(Id);
            try
            {
                if (entity != null && !string.IsNullOrEmpty(entity.Id))
                {
                    // A new QR code is made when none is stored, or when the stored one belongs to
                    // a different WeChat app than the one now authorized.
                    if (string.IsNullOrEmpty(entity.Qrcode) || _WorkContext.AuthorizerAppID != entity.WeChatAppID)
                    {
                        // The WeChat helper returns the content string for the code. An empty
                        // result is reported as error `009901`.
                        string codeUrl = WxApiHelper.CreateWxQrCode(entity.CompID, entity.Id, _WorkContext.AuthType);
                        if (!string.IsNullOrEmpty(codeUrl))
                        {
                            QRCodeGenerator qRCodeGenerator = new QRCodeGenerator();
                            // Error correction level Q is used, and the text is not forced to
                            // UTF-8.
                            QRCodeData qrCode = qRCodeGenerator.CreateQrCode(codeUrl, QRCodeGenerator.ECCLevel.Q, false);
                            QRCode code = new QRCode(qrCode);

                            // Each QR module is drawn 15 pixels wide.
                            Bitmap bp1 = code.GetGraphic(15);
                            MemoryStream ms = new MemoryStream();
                            bp1.Save(ms, ImageFormat.Jpeg);
                            // The JPEG in the stream is copied into a byte array of exactly the
                            // stream's length.
                            byte[] bytes = new byte[ms.Length];
                            ms.Position = 0;
                            ms.Read(bytes, 0, (int)ms.Length);
                            ms.Close();
                            // Object storage is sent the Base64 image under the name
                            // `{CompID}_{ShopId}.jpg` in the QR folder. The path it returns is
                            // stored on the shop.
                            entity.Qrcode = LuckObjectStorage.ObjectStorageInstance.GetFolderUrl((int)EnumObjectFolder.Qrcode, entity.CompID, entity.CompID.ToString() + "_" + entity.Id + ".jpg", Convert.ToBase64String(bytes));

                            // The app id is saved with the code so a later change of authorized
                            // app triggers a new code.
                            entity.WeChatAppID = _WorkContext.AuthorizerAppID;
                            this._ShopRepository.Update(entity);
                            this._UnitOfWork.Commit();
                        }
                        else
                        {
                            return new ToResultJson()
                            {
                                status = 0,
                                code = "009901",
                                msg = "获取二维码失败"
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, then the method still returns success. The data then
                // holds whatever `Qrcode` already held.
                LoggerHelper.Error("获取门店会员二维码" + this._WorkContext.CompCode + "：" + ex.Message, ex);
                LoggerHelper.Error("获取门店会员二维码" + this._WorkContext.CompCode + "：shopId=" + Id);
            }
            return new ToResultJson()
            {
                status = 1,
                code = "000000",
                msg = "操作成功",
                data = Configs.AppSettingsValue("ImageDomain", "") + entity?.Qrcode
            };
        }

        public ToResultJson GetShopOrderImg(string orderId)
        {
            // Makes a QR code for an order in the same way, but returns the JPEG as a Base64
            // string instead of storing it. An empty content string gives status 1 with empty
            // data.
            string codeUrl = WxApiHelper.CreateWxQrCodeOrder(this._WorkContext.CompID, orderId, _WorkContext.AuthType);
            string imgStr = string.Empty;
            if (!string.IsNullOrEmpty(codeUrl))
            {
                QRCodeGenerator qRCodeGenerator = new QRCodeGenerator();
                QRCodeData qrCode = qRCodeGenerator.CreateQrCode(codeUrl, QRCodeGenerator.ECCLevel.Q, false);
                QRCode code = new QRCode(qrCode);

                Bitmap bp1 = code.GetGraphic(15);
                MemoryStream ms = new MemoryStream();
                bp1.Save(ms, ImageFormat.Jpeg);
                byte[] bytes = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(bytes, 0, (int)ms.Length);
                ms.Close();
                imgStr = Convert.ToBase64String(bytes);
            }
            return new ToResultJson()
            {
                status = 1,
                code = "000000",
                msg = "操作成功",
                data = imgStr
            };
        }

        /// <summary>
        /// 多门店情况获取门店分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="lng"></param>
        /// <param name="lat"></param>
        /// <param name="key"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxShopDistanceDto> GetWxShopListPage(int page, int rows, string lng, string lat, string key, out int total)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" select Id,ShopName,ShopProvince,ShopCity,ShopArea,Address,Lng,Lat,LinkMan,LinkMobile,DoorPhoto, ");
            // `getDistance` is a function called inside the SQL. It gets the caller's point and
            // each shop's coordinates as bound parameters.
            sb.AppendFormat(" getDistance(@Lng,@Lat,Lng,Lat) as idx from tbl_shop  where CompID={0} and IsDelete=0 ", this._WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The keyword is bound as `%key%`, so the name may contain it anywhere.
                sb.Append(" and ShopName like @Key ");
            }
            // Sorting by distance and then by `Id` keeps the order fixed between pages when
            // distances are equal.
            sb.Append(" order by getDistance(@Lng,@Lat,Lng,Lat),Id ");

            // Page 0 is treated as page 1. For example, page 3 with 10 rows gives `LIMIT 20,10`.
            string limitStr = $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            // `SQL_CALC_FOUND_ROWS` on the outer select lets `FOUND_ROWS()` return the unpaged
            // total into `total`.
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<WxShopDistanceDto>(sql, out total, new { Lng = lng, Lat = lat, Key = "%" + key + "%" });
        }
        /// <summary>
        /// 初始化油枪（只需要第一次调用，在升级上面一版本客户使用）
        /// </summary>
        /// <returns></returns>
        public ToResultJson InitShopOli()
        {
            // Fills in oil classes and shop oil goods that are missing for this company, so
            // running it again adds only what is still missing.
            var rslut = new ToResultJson(0, "");
            // Existing shops, goods and classes are loaded once and the missing rows are found by
            // comparing against these lists.
            var shopLsit = _ShopRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0);
            var goodsList = _OilsGoodsRepository.Get(p => p.CompID == _WorkContext.CompID);
            var classList = _OilsClassRepository.Get(p => p.CompID == _WorkContext.CompID);
            bool isAllOilGoods = false;
            if (_WorkContext.SoftModuleJson.IndexOf("oils.manager") > -1)
            {
                isAllOilGoods = true;
                var oilsList = new Server.Application.OilsService().GetOilGoodAll(false);
                // The system class list on the server database is the source for missing company
                // class rows.
                var systemClass = _ServerDapperHelper.Instance.Get<OilsClassInfo>("SELECT * FROM sys_oils_class");

                long ctime = DateTime.Now.ToLongValue();

                foreach (var oilsClass in systemClass)
                {
                    // A class is added only if the company has no class row with that `ClassID`.
                    if (!classList.Any(p => p.ClassID == oilsClass.Id))
                    {
                        var info = new OilsClass();
                        info.Id = IdWorker.Current.nextId(false);
                        info.ClassID = oilsClass.Id;
                        info.LimitLevelWay = 1;
                        info.LimitLevel = string.Empty;
                        // The class creator is set to the master shop id.
                        info.CreateUid = _WorkContext.MShopID;
                        info.CreateTime = ctime;
                        info.CompID = _WorkContext.CompID;
                        _OilsClassRepository.Create(info);
                    }
                }


                foreach (var shop in shopLsit)
                {
                    foreach (var item in oilsList)
                    {
                        // A goods row is added for a shop only when none exists for the same shop
                        // and `OilGoodID`.
                        if (!goodsList.Any(p => p.ShopID == shop.Id && p.OilGoodID == item.Id))
                        {
                            OilsGoods info = new OilsGoods();
                            info.Id = IdWorker.Current.nextId(false);
                            info.ShopID = shop.Id;
                            info.OilGoodID = item.Id;
                            info.ClassID = item.ClassID;
                            info.UnitPrice = 0;
                            info.Unit = item.ClassID == "3" ? "m³" : "升";
                            info.PurchasePrice = 0;
                            info.State = 1;
                            info.IsEnjoyDiscount = 1;
                            info.IsEnjoyActivity = 1;
                            info.IsEnjoyCoupon = 1;
                            info.Create(_WorkContext.User);
                            _OilsGoodsRepository.Create(info);
                        }
                    }
                }
            }
            else
            {
                // Without the oil module nothing is changed, and success is returned straight
                // away.
                return new ToResultJson(1, "000000");
            }

            rslut.status = _UnitOfWork.Commit() ? 1 : 0;

            if (rslut.status == 1)
            {
                if (isAllOilGoods)
                {
                    new OilsGoodsService(_WorkContext).RemoveCacheList();
                }
                return new ToResultJson(1, "000000");
            }
            else
            {
                // A failed commit returns status 0 with code `009902`.
                rslut.code = "009902";
            }
            return rslut;
        }

        /// <summary>
        /// 安装包和同步后变更备份参数
        /// </summary>
        /// <returns></returns>
        public ToResultJson SwitchingPlatform()
        {
            var rslut = new ToResultJson();
            // `GetList` reads every shop directly from the repository. Deleted shops are then
            // dropped.
            var shopLsit = this.GetList().Where(p => p.IsDelete == 0).ToList(); ;//所有门店
            long ExpirationTime = 0;//过期时间
            foreach (var item in shopLsit)
            {
                // For the agent tag checked here, the master shop gets the company's user count as
                // its operator number and branches get 0. Every shop is enabled, and all share the
                // company expiry, which is 0 when the company `State` is 2.
                if (_WorkContext.AgentTag == "luck")
                {
                    if (item.IsMasterShop == 1)
                    {
                        item.OperatorNum = _WorkContext.CompUserNum;
                    }
                    else
                    {
                        item.OperatorNum = 0;
                    }
                    item.State = 1;
                    item.ExpirationTime = _WorkContext.State == 2 ? 0 : _WorkContext.ExpiryAt;
                }
                else
                {
                    // For any other agent, the master shop's expiry is kept to return to the
                    // caller. Then every shop's operator number and expiry are reset to 0.
                    if (item.IsMasterShop == 1)
                    {
                        ExpirationTime = item.ExpirationTime;
                    }
                    item.OperatorNum = 0;
                    item.ExpirationTime = 0;
                }
                this._ShopRepository.Update(item);
            }
            rslut.status = _UnitOfWork.Commit() ? 1 : 0;
            // The caller gets the saved master-shop expiry (0 if there is no master shop or under
            // the first agent branch) and the number of shops handled.
            rslut.data = new { ExpirationTime = ExpirationTime, ShopNum = shopLsit.Count() };

            //清除缓存
            this.RemoveCacheList();

            return rslut;
        }


        #endregion
        #region 获取所有门店

        /// <summary>
        /// 获取所有门店数据-根据短信充值排序
        /// </summary>
        /// <returns></returns>
        public List<ShopInfo> GetAllShopListForPL()
        {
            // Includes deleted shops and is ordered by `CreateTime`, with no cache.
            return this._ShopRepository.Get(p => p.CompID == _WorkContext.CompID, o => o.OrderBy(p => p.CreateTime));
        }

        /// <summary>
        /// 获取所有门店数据
        /// </summary>
        /// <returns></returns>
        public List<ShopInfo> GetShopList()
        {
            // Non-deleted shops only, read directly from the repository, oldest first.
            return this._ShopRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0, o => o.OrderBy(p => p.CreateTime));
        }

        /// <summary>
        /// 获取当前企业总店缓存数据
        /// </summary>
        /// <returns></returns>
        public ShopInfo GetCacheMShopByCompID()
        {
            // Forwards to `GetMShopByCompID`, which queries the repository; no cache is used on
            // this path.
            return GetMShopByCompID();
        }

        /// <summary>
        /// 通过主键获取某个门店
        /// </summary>
        /// <returns></returns>
        public ShopInfo GetByID()
        {
            // Uses the shop and company of the current work context.
            return this._ShopRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == _WorkContext.ShopID);
        }

        public ShopShortDto GetShortByID(string id)
        {
            // If no shop matches, `dtoInfo` is null and building the DTO throws.
            var dtoInfo = this._ShopRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id);
            return new ShopShortDto()
            {
                Id = dtoInfo.Id,
                ShopName = dtoInfo.ShopName,
                ShopProvince = dtoInfo.ShopProvince,
                ShopCity = dtoInfo.ShopCity,
                ShopArea = dtoInfo.ShopArea,
                Address = dtoInfo.Address,
                LinkMobile = dtoInfo.LinkMobile,
                DoorPhoto = dtoInfo.DoorPhoto
            };
        }

        /// <summary>
        /// 通过主键获取某个门店
        /// </summary>
        /// <returns></returns>
        public ShopInfo GetByID(string id)
        {
            return this._ShopRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == id);
        }

        /// <summary>
        /// 通过主键获取某个门店-无缓存
        /// </summary>
        /// <returns></returns>
        public ShopInfo GetByIDNoCache(string id)
        {
            // Matches by id alone, with no company filter, and does not skip deleted shops.
            return this._ShopRepository.Find(p => p.Id == id);
        }

        /// <summary>
        /// 通过主键总门店-无缓存
        /// </summary>
        /// <returns></returns>
        public ShopInfo GetByIDNoCache()
        {
            // Returns the company's master shop (`IsMasterShop == 1`), deleted or not.
            return this._ShopRepository.Single(p => p.IsMasterShop == 1 && p.CompID == _WorkContext.CompID);
        }

        /// <summary>
        /// 获取所有门店
        /// </summary>
        /// <returns></returns>
        public List<ShopInfo> GetAll(bool includeDelete = false)
        {
            // The cache key is the lower-case company code plus `:Shop:All`, for example
            // `abc:Shop:All`. On a miss it is filled from `GetList`, which includes deleted shops.
            var lists = LuckCache.CacheInstance.Get(string.Format("{0}:Shop:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetList();
            });
            //异常情况清除缓存
            if (!lists.Any())
            {
                LoggerHelper.Info($"缓存获取门店信息为空集合：企业{_WorkContext.CompCode}【{_WorkContext.CompID}】");
                this.RemoveCacheList();
                lists = GetList();
            }
            // The deleted-shop filter runs on every call, so the cache always keeps the full list.
            if (includeDelete)
            {
                return lists;

            }
            else
            {
                return lists.Where(p => p.IsDelete == 0).ToList();
            }

        }

        /// <summary>
        /// 根据门店名称获取一定数量的门店
        /// </summary>
        /// <returns></returns>
        public List<ShopInfo> GetContainsName(string name)
        {
            // A null or empty name returns every non-deleted shop.
            if (string.IsNullOrEmpty(name))
            {
                return GetAll();
            }
            return GetAll().Where(p => p.ShopName.Contains(name)).ToList();
        }

        /// <summary>
        /// 根据门店名称获取门店数据，包含已删除的
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ShopInfo> GetContainsNameAll(string name)
        {
            // Same as `GetContainsName` but includes deleted shops.
            if (string.IsNullOrEmpty(name))
            {
                return GetAll(true);
            }
            return GetAll(true).Where(p => p.ShopName.Contains(name)).ToList();
        }

        /// <summary>
        /// 获取所有门店数据，包含废弃的
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ShopInfo> GetAllContainsName(string name)
        {
            // Same body as `GetContainsNameAll`.
            if (string.IsNullOrEmpty(name))
            {
                return GetAll(true);
            }
            return GetAll(true).Where(p => p.ShopName.Contains(name)).ToList();
        }

        /// <summary>
        /// 清除Shop缓存
        /// </summary>
        public void RemoveCacheList()
        {
            // Removes the key that `GetAll` and `GetAllIncludeClose` both read. Every write method
            // calls this after a successful commit.
            LuckCache.CacheInstance.Remove(string.Format("{0}:Shop:All", _WorkContext.CompCode.ToLower()));
        }

        /// <summary>
        /// 根据名称分页返回门店
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="name"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<ShopInfo> GetByPaged(int page, int rows, string name, out int total)
        {
            // Filtered in memory. The total is taken before paging, and pages start at 1.
            var list = GetContainsName(name);
            total = list.Count;
            return list.Skip((page - 1) * rows).Take(rows).ToList();
        }

        public List<ShopInfo> GetByPagedAll(int page, int rows, string name, out int total)
        {
            var list = GetContainsNameAll(name);
            total = list.Count;
            return list.Skip((page - 1) * rows).Take(rows).ToList();
        }

        public List<ShopInfo> GetAllByPaged(int page, int rows, string name, out int total)
        {
            var list = GetAllContainsName(name);
            total = list.Count;
            return list.Skip((page - 1) * rows).Take(rows).ToList();
        }

        public List<ShopSortByMap> GetShopListByPaged(int page, int rows, string name, string memX, string memY, out int total)
        {
            // Every matching shop is counted and measured before paging, so the distance order
            // covers all pages.
            var list = GetContainsName(name);
            total = list.Count;
            var retList = list.Select(model => new ShopSortByMap()
            {
                Id = model.Id,
                ShopName = model.ShopName,
                ShopProvince = model.ShopProvince,
                ShopCity = model.ShopCity,
                ShopArea = model.ShopArea,
                Address = model.Address,
                LinkMobile = model.LinkMobile,
                DoorPhoto = model.DoorPhoto,
                Lng = model.Lng,
                Lat = model.Lat,
                LinkMan = model.LinkMan,
                Remark = model.Remark
            }).ToList();
            // Coordinates that fail to parse become 0, which turns distance sorting off.
            double.TryParse(memX, out double x);
            double.TryParse(memY, out double y);
            // Both coordinates must be non-zero. Otherwise `idx` keeps its default, and the stable
            // `OrderBy` keeps the order that `GetContainsName` gave.
            if (x != 0 && y != 0)
            {
                foreach (var model in retList)
                {
                    // `memX` and the shop's `Lng` go in the first coordinate position, and `memY`
                    // and `Lat` in the second. `idx` is the sort key and `Distance` the display
                    // text.
                    model.idx = getDistanceNone(x, y, Convert.ToDouble(model.Lng), Convert.ToDouble(model.Lat));
                    model.Distance = getDistance(x, y, Convert.ToDouble(model.Lng), Convert.ToDouble(model.Lat));
                }
            }
            return retList.OrderBy(m => m.idx).Skip((page - 1) * rows).Take(rows).ToList();
        }

        //获取坐标距离
        public string getDistance(double lat1, double lng1, double lat2, double lng2)
        {
            string distance = "";
            // `getDistanceNone` returns kilometres times 10,000, so dividing by 10,000 gives
            // kilometres.
            double dis = getDistanceNone(lat1, lng1, lat2, lng2) / 10000;
            if (dis < 1.0)
            {
                // Distances under 1 km are shown in whole metres. For example, 0.3456 km becomes
                // `346m`.
                dis = Math.Round(dis * 1000);
                distance = dis.ToString() + "m";
            }
            else
            {
                // Otherwise kilometres are rounded to two decimals. For example, 2.347 becomes
                // `2.35km`.
                dis = Math.Round(dis, 2);
                distance = dis.ToString() + "km";
            }
            return distance;
        }
        //获取坐标距离
        public double getDistanceNone(double lat1, double lng1, double lat2, double lng2)
        {
            // Haversine great-circle distance with an Earth radius of 6378.137 km.
            double r = 6378.137;
            double radLat1 = rad(lat1);
            double radLat2 = rad(lat2);
            double a = radLat1 - radLat2;
            double b = rad(lng1) - rad(lng2);
            // The distance in km is multiplied by 10,000 and rounded to a whole number, which
            // keeps a resolution of 0.1 m.
            return Math.Round(2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2))) * r * 10000);
        }
        public double rad(double d)
        {
            // Degrees to radians, using pi written to 13 decimal places.
            return d * 3.1415926535898 / 180.0;
        }
        /// <summary>
        /// 同步总店与分店的短信可用数量
        /// 总店的剩余可用短信数为总数减去分店可用数
        /// 课扣除短信优先扣除总店，其次再扩展
        /// </summary>
        /// <param name="currentSms">变动数</param>
        public bool SynchroMessageNumberByShop(int currentSms, int sendNumber = 0)
        {
            // The master shop's count is derived: the company total (`currentSms`) minus the sum
            // held by non-deleted branch shops.
            int totalSms = GetTotalSMSExceptMShop();
            var mShop = this._ShopRepository.Find(p => p.CompID == this._WorkContext.CompID && p.IsMasterShop == 1 && p.IsDelete == 0);
            // Returns false if there is no non-deleted master shop.
            if (mShop == null)
            {
                return false;
            }
            // If master plus branches already equals the company total, nothing is written.
            if (mShop.MessageNumber + totalSms == currentSms)
            {
                return true;
            }
            else
            {
                // A sent count greater than zero is logged as a change of `sendNumber`, ending at
                // the master's stored count and starting `sendNumber` below it.
                if (sendNumber > 0)
                {
                    var sslog = new ShopSmsChangeLog()
                    {
                        Id = IdWorker.Current.nextId(false),
                        OptionType = 2,
                        StartSMS = mShop.MessageNumber - sendNumber,
                        ChangeNum = sendNumber,
                        ShopID = mShop.Id,
                        ShopName = mShop.ShopName,
                        EndSMS = mShop.MessageNumber
                    };
                    sslog.Create(_WorkContext.User);
                    _ShopSmsChangeLogRepository.Create(sslog);
                }
                //剩余数量 = 变化数量 - 除总店外的门店数量
                mShop.MessageNumber = currentSms - totalSms;
                mShop.Modify(_WorkContext.User);
                this._ShopRepository.Update(mShop);
                // The cache is cleared only if the commit succeeds. A failed commit returns false.
                if (this._UnitOfWork.Commit())
                {
                    this.RemoveCacheList();
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 扣除门店短信条数情况
        /// </summary>
        /// <param name="sendNumber"></param>
        /// <param name="shopId"></param>
        public bool SubtractSmsNumberByShop(int sendNumber, string shopId)
        {
            // The shop is found by company and id. If none is found, the log initializer throws.
            var shopInfo = this._ShopRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == shopId);
            var sslog = new ShopSmsChangeLog()
            {
                Id = IdWorker.Current.nextId(false),
                OptionType = 2,
                StartSMS = shopInfo.MessageNumber,
                ChangeNum = 0 - sendNumber,
                ShopID = shopInfo.Id,
                ShopName = shopInfo.ShopName,
                EndSMS = (shopInfo.MessageNumber -= sendNumber),
            };
            sslog.Create(_WorkContext.User);
            _ShopSmsChangeLogRepository.Create(sslog);
            shopInfo.Modify(_WorkContext.User);
            this._ShopRepository.Update(shopInfo);
            // The log row and the shop update are saved by one commit, and the cache is cleared
            // only on success.
            var flag = this._UnitOfWork.Commit();
            if (flag)
            {
                this.RemoveCacheList();
            }
            return flag;
        }

        /// <summary>
        /// 门店短信数量(总店与其他门店)
        /// </summary>
        /// <param name="model">变动数</param>
        public ToClientJson SmsNumberByShop(ShopSmsChangeLog model)
        {
            ToClientJson toClientjson = new ToClientJson(0, "");
            // The master shop is looked up by company and flag, deleted or not. The branch is
            // looked up by the id in `model`.
            var mShop = this._ShopRepository.Find(p => p.CompID == this._WorkContext.CompID && p.IsMasterShop == 1);
            var sShop = this._ShopRepository.Find(m => m.CompID == _WorkContext.CompID && m.Id.Equals(model.ShopID));
            if (mShop != null && sShop != null)
            {
                var mslog = new ShopSmsChangeLog()
                {
                    Id = IdWorker.Current.nextId(false),
                    StartSMS = mShop.MessageNumber,
                    ChangeNum = model.ChangeNum,
                    ShopID = mShop.Id,
                    ShopName = mShop.ShopName,
                    Remark = model.Remark + " " + $@"总店短信数量{(model.OptionType == 2 ? I18n.T("充值", "zh_CN") : I18n.T("扣除", "zh_CN"))}变动,分店:{mShop.ShopName},操作员:{_WorkContext.UserName}"
                };
                // `OptionType` 1 moves `ChangeNum` from the master shop to the branch. The
                // master's log row gets type 2 and a negative change.
                if (model.OptionType == 1)
                {
                    mslog.OptionType = 2;
                    mslog.ChangeNum = mslog.ChangeNum * -1;
                    mShop.MessageNumber -= model.ChangeNum;
                }
                else if (model.OptionType == 2)
                {
                    mslog.OptionType = 1;
                    mShop.MessageNumber += model.ChangeNum;
                }
                else { return new ToClientJson(0, I18n.T("操作类型有误", "zh_CN")); }

                // Only the master is checked for going below zero, and only when giving to a
                // branch. For example, master 50 giving 100 is refused.
                if (model.OptionType == 1 && mShop.MessageNumber < 0)
                {
                    return new ToClientJson(0, I18n.T("总店可分配数量不足", "zh_CN"));
                }

                // The end count is set after the change, so the log row shows the before and after
                // values.
                mslog.EndSMS = mShop.MessageNumber;
                mslog.Create(_WorkContext.User);
                _ShopSmsChangeLogRepository.Create(mslog);
                mShop.Modify(_WorkContext.User);

                var sslog = new ShopSmsChangeLog()
                {
                    Id = IdWorker.Current.nextId(false),
                    OptionType = (model.OptionType == 1 ? 1 : 2),
                    StartSMS = sShop.MessageNumber,
                    ChangeNum = model.ChangeNum,
                    ShopID = sShop.Id,
                    ShopName = sShop.ShopName,
                    Remark = model.Remark + " " + $@"分店短信数量{(model.OptionType == 1 ? I18n.T("充值", "zh_CN") : I18n.T("扣除", "zh_CN"))}变动,分店:{model.ShopName},操作员:{_WorkContext.UserName}"
                };
                // The branch moves the opposite way to the master. For example, master 500 and
                // branch 20 with type 1 and 100 end as 400 and 120.
                if (model.OptionType == 1)
                {
                    sShop.MessageNumber += model.ChangeNum;
                }
                else if (model.OptionType == 2)
                {
                    sShop.MessageNumber -= model.ChangeNum;
                }
                else { return new ToClientJson(0, I18n.T("操作类型有误", "zh_CN")); }

                sslog.EndSMS = sShop.MessageNumber;
                sslog.Create(_WorkContext.User);
                _ShopSmsChangeLogRepository.Create(sslog);
                sShop.Modify(_WorkContext.User);
            }
            else { return new ToClientJson(0, I18n.T("未找到门店", "zh_CN")); }

            // Both shops are staged and saved by one commit, together with the two log rows.
            this._ShopRepository.Update(mShop);
            this._ShopRepository.Update(sShop);
            toClientjson.status = _UnitOfWork.Commit() ? 1 : 0;
            toClientjson.msg = toClientjson.status == 1 ? I18n.T("操作成功", "zh_CN") : I18n.T("操作失败", "zh_CN");

            if (toClientjson.status == 1)
            {
                this.RemoveCacheList();
            }

            // Logged without a message or entities, only the status.
            this.CreateLog(null, null, ActionsType.ADD, I18n.T("短信数量变动", "zh_CN"), "", (byte)toClientjson.status);

            return toClientjson;
        }

        /// <summary>
        /// 获取总店
        /// </summary>
        /// <returns></returns>
        private ShopInfo GetMShopByCompID()
        {
            // Master shop of the company, found by the `IsMasterShop == 1` flag.
            return this._ShopRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsMasterShop == 1);
        }

        /// <summary>
        /// 所有门店
        /// </summary>
        /// <returns></returns>
        private List<ShopInfo> GetList()
        {
            // All shops of the company, deleted ones included, oldest first. This is what fills
            // the cache entry.
            return this._ShopRepository.Get(p => p.CompID == _WorkContext.CompID, o => o.OrderBy(p => p.CreateTime));
        }

        /// <summary>
        /// 计算除总店外，分店可用短信数量综合
        /// </summary>
        /// <returns></returns>
        private int GetTotalSMSExceptMShop()
        {
            int totalNum = 0;
            // Only non-deleted branch shops count. The total is 0 when there are none.
            var shops = this._ShopRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsMasterShop == 0 && p.IsDelete == 0);
            if (shops != null && shops.Any())
            {
                totalNum = shops.Sum(p => p.MessageNumber);
            }
            return totalNum;
        }
        #endregion

        /// <summary>
        /// 所有门店（含停用）
        /// </summary>
        /// <returns></returns>
        public List<ShopInfo> GetAllIncludeClose(bool includeDelete = false)
        {
            // Reads the same cache key as `GetAll`. Both fill functions run the same query, so the
            // entry holds the same list whichever method fills it.
            var lists = LuckCache.CacheInstance.Get(string.Format("{0}:Shop:All", _WorkContext.CompCode.ToLower()), () =>
            {
                return GetShopListIncludeClose();
            });
            //异常情况清除缓存
            if (!lists.Any())
            {
                // On an empty list the entry is removed and the data reloaded through `GetList`
                // for this call only.
                LoggerHelper.Info($"缓存获取门店信息为空集合：企业{_WorkContext.CompCode}【{_WorkContext.CompID}】");
                this.RemoveCacheList();
                lists = GetList();
            }
            if (includeDelete)
            {
                return lists;
            }
            else
            {
                return lists.Where(p => p.IsDelete == 0).ToList();
            }
        }

        /// <summary>
        /// 所有门店（含停用）
        /// </summary>
        /// <returns></returns>
        private List<ShopInfo> GetShopListIncludeClose()
        {
            // Same query as `GetList`: every shop of the company, oldest first.
            return this._ShopRepository.Get(p => p.CompID == _WorkContext.CompID, o => o.OrderBy(p => p.CreateTime));
        }

        #region 商家端获取门店分页数据，按直线距离排序
        /// <summary>
        /// 商家端获取门店分页数据，按直线距离排序
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行数</param>
        /// <param name="lng">经度</param>
        /// <param name="lat">纬度</param>
        /// <param name="total">总行数</param>
        /// <returns></returns>
        public List<WxShopDistanceDto> GetShopPageBySeat(int page, int rows, string lng, string lat, out int total)
        {
            total = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append(" select s.Id,s.IsMasterShop,s.ShopName,s.ShopProvince,s.ShopCity,s.ShopArea,s.Address,s.Lng,s.Lat,s.LinkMan,s.LinkMobile,s.DoorPhoto, ");


            // When both coordinates are the literal `"0"`, every shop gets `idx` 99999 and the
            // order is master shop first.
            if (lng == "0" && lat == "0")
            {
                sb.AppendFormat(" (case when s.Address = '' then 99999 when s.Address is NULL then 99999 else 99999 end) as idx ");
            }
            else
            {
                // A shop with an empty or null address gets 99999, which puts it after every
                // measured shop. Other shops get the distance from the `getDistance` SQL function.
                sb.Append(" (case when s.Address = '' then 99999 when s.Address is NULL then 99999 else getDistance(@Lng,@Lat,s.Lng,s.Lat) end) as idx ");
            }

            sb.AppendFormat(" from tbl_shop s where s.IsDelete=0 and s.CompID={0}", this._WorkContext.CompID);

            if (lng == "0" && lat == "0")
            {
                sb.AppendFormat(" order by s.IsMasterShop desc");
            }
            else
            {
                // Shops are sorted by distance, and equal distances put the master shop first.
                sb.AppendFormat(" order by idx,s.IsMasterShop desc ");
            }

            // Page 0 is treated as page 1, the same as in `GetWxShopListPage`.
            string limitStr = $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)},{rows}  ";
            string sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sb.ToString() + ") tbl " + limitStr + " ; SELECT FOUND_ROWS() as total;";


            var retList = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<WxShopDistanceDto>(sql, out total, new { Lng = lng, Lat = lat });

            //如果店铺没有坐标信息，实际距离按99999计算，放在最后
            if (retList != null)
            {
                // Shops whose stored coordinate is 0 have `idx` set to 99999 in the returned rows.
                // The SQL order and page have already been fixed by then.
                foreach (var item in retList)
                {
                    if (item.Lng == 0 || item.Lat == 0)
                    {
                        item.idx = 99999;
                    }
                }
            }

            return retList;
        }
        #endregion

        /// <summary>
        /// 记录收银机登录时间 
        /// </summary>
        /// <param name="clientsn">收银机SN</param>
        /// <param name="workContext">工作上下文实体，兼容appservice和店铺管理的用法</param>
        public void AddClientSNLoginLog(string clientsn, ChainWorkContext workContext)
        {
            try
            {
                // The connection comes from the service's own work context, while the ids and
                // codes written come from the `workContext` parameter.
                MySqlDapperRepository _MyDapperRepository = new MySqlDapperRepository(_WorkContext.ConnectString);
                // Gets the newest log row for this SN, company, company code and shop. The SN is
                // escaped; the codes and shop id are inserted as they are.
                ClientSNLoginLog clientLoginLog = _MyDapperRepository.Single<ClientSNLoginLog>($"select * from tbl_clientsn_login_log where clientSn='{(global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(clientsn ?? string.Empty))}' and compId={workContext.CompID} and compCode='{workContext.CompCode}' and shopId='{workContext.ShopID}' order by createTime desc limit 1");
                // A row is written only when none exists yet, so each SN gets one row per shop,
                // made at its first login.
                if (clientLoginLog == null || string.IsNullOrEmpty(clientLoginLog.id))
                {
                    clientLoginLog = new ClientSNLoginLog()
                    {
                        id = IdWorker.Current.nextId(false),
                        compId = workContext.CompID,
                        compCode = workContext.CompCode,
                        shopId = workContext.ShopID,
                        clientSn = clientsn,
                        createTime = DateTime.Now.ToLongValue()
                    };
                    if (_MyDapperRepository.Add<ClientSNLoginLog>(clientLoginLog, "tbl_clientsn_login_log", clientLoginLog.id) <= 0)
                    {
                        // A failed insert (zero or fewer rows affected) is logged with the entity
                        // as JSON.
                        LoggerHelper.Error("添加收银机SN登录记录失败：实体：" + JsonConvert.SerializeObject(clientLoginLog));
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and not rethrown, so a login never fails because of this
                // record.
                LoggerHelper.Error("添加收银机SN登录记录失败：SN：" + clientsn + "，CompCode：" + workContext.CompCode + "。错误信息：" + ex.Message);
            }
        }

        /// <summary>
        /// 更新门店最后一次登录时间
        /// </summary>
        /// <param name="shopID"></param>
        /// <returns></returns>
        public int UpdateShopLastLoginTime(string shopID)
        {
            // The shop is found within the current company. An unknown id returns 0.
            ShopInfo shopInfo = this.GetByID(shopID);
            if (shopInfo != null)
            {
                shopInfo.LastLoginTime = DateTime.Now.ToLongValue();
                // Only the `LastLoginTime` column of the row with this id is written, through the
                // write connection. The shop cache is not cleared, so cached copies keep the
                // previous time.
                return _GarvetraDapperWriteHelper.Instance.Update<ShopInfo>(shopInfo, "tbl_shop", $"Id='{shopInfo.Id}'", "LastLoginTime");
            }
            return 0;
        }
    }
}
