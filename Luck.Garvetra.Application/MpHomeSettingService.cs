/*
 * Serves and edits a company's mini-program home page: the one MpHomeSetting row per company
 * (coupon display mode, manual closed flag, goods per row) plus the notices, recharge activities,
 * group-buy activities and goods linked to it, and the company's business-hours row. Entity
 * changes go through repositories built on _UnitOfWork and are saved by _UnitOfWork.Commit(),
 * while list queries run as raw MySQL through _GarvetraDapperHelper on the read connection and
 * cleanup DELETEs run through _GarvetraWriteDapperHelper on the write connection. Queries and
 * writes filter on _WorkContext.CompID. GetMpHomeSettingInfo builds the storefront view by calling
 * FindIsClosedByBusinessHours, GetNoticeShow, GetGroupShow and GetGoodShow. The admin methods add
 * or remove link rows, with limits of 3 recharge activities, 3 group buys and 9 goods, and
 * FindMPMallBusinessHoursInfo creates default rows that SaveMPMallBusinessHoursInfo later
 * requires.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Dapper;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.Application;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 小程序首页设置业务类
    /// </summary>
    public class MpHomeSettingService : ServiceBase
    {
        private readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;
        private readonly IMpHomeSettingRepository _IMpHomeSettingRepository;
        private readonly IMpHomeSettingGoodRepository _IMpHomeSettingGoodRepository;
        private readonly IMpHomeSettingGroupRepository _IMpHomeSettingGroupRepository;
        private readonly IMpHomeSettingRechargeRepository _IMpHomeSettingRechargeRepository;
        private readonly IMpHomeSettingNoticeRepository _IMpHomeSettingNoticeRepository;
        private readonly IMpNoticeRepository _MpNoticeRepository;
        protected readonly IGoodsStockRepository _GoodsStockRepository;
        /// <summary>
        /// Used by the group-buy methods to replace a good's list price with the price of the spec
        /// a group-buy setting names.
        /// </summary>
        protected readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IMPMallBusinessHoursRepository _MPMallBusinessHoursRepository;//营业时间设置

        //原始表
        private GarvetraDapperHelper _GarvetraDapperHelper;
        //读写表
        private GarvetraDapperHelper _GarvetraWriteDapperHelper;

        public MpHomeSettingService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // All repositories share _UnitOfWork's Context and ReadContext, and the methods below
            // save what they queue through any of them with a single _UnitOfWork.Commit().
            _MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingRepository = new MpHomeSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingGoodRepository = new MpHomeSettingGoodRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingGroupRepository = new MpHomeSettingGroupRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingRechargeRepository = new MpHomeSettingRechargeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _IMpHomeSettingNoticeRepository = new MpHomeSettingNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpNoticeRepository = new MpNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MPMallBusinessHoursRepository = new MPMallBusinessHoursRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The helper on ReadConnectString runs the SELECT statements; the one on ConnectString
            // runs only the cleanup DELETE statements, which take effect without going through
            // _UnitOfWork.Commit().
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraWriteDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }

        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles every backslash and every single quote so a value can sit inside a '...'
            // literal in the MySQL strings built below; for example O'Neil\ becomes O''Neil\\.
            // Null comes back as null.
            return value == null ? null : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        #region 新版小程序

        /// <summary>
        /// 获取首页设置信息
        /// </summary>
        public MpHomeSettingDto GetMpHomeSettingInfo(string MemID)
        {
            // With no setting row for the company, the method returns an empty MpHomeSettingDto
            // and none of the lists below are loaded.
            var entity = _IMpHomeSettingRepository.Single(p => p.CompID == _WorkContext.CompID, true);
            var output = new MpHomeSettingDto();
            if (entity != null)
            {
                // Copies the entity's matching properties onto the DTO with ValueInjecter, so
                // IsCoupon, GoodRowNumber and IsClosed come straight from the stored row.
                output.InjectFrom(entity);

                // A stored closed flag other than 0 wins outright; only when the shop is not
                // manually closed does the business-hours schedule decide, so a stored 0 can
                // become 1 outside opening hours.
                if (output.IsClosed==0) {
                    //是否在营业时间内
                    var isclose = FindIsClosedByBusinessHours();
                    output.IsClosed = isclose;
                }

                List<MpNoticeTitleDto> noticeList = new List<MpNoticeTitleDto>();
                noticeList = this.GetNoticeShow();
                output.NoticeList = noticeList;

                List<ActivityOutputDto> ActivityList = new List<ActivityOutputDto>();
                // Ids of activities linked to the home page; they only filter the list below, so
                // names and amounts come from ActivityService rather than from the link table.
                string[] homeSettingRecIds = _IMpHomeSettingRechargeRepository.Get(p => p.CompID == _WorkContext.CompID).Select(p => p.ActivityID).ToArray();
                ActivityFilterDto ActNameFilter = new ActivityFilterDto
                {
                    ActType = 2,//充送活动
                    IsEnable = 1,
                    MemID = MemID,
                    AccountType = 0,
                };
                ActivityService actservice = new ActivityService(_WorkContext);
                // Loads the enabled activities of the type marked above for this member, then
                // keeps those whose Id is linked; the result keeps the order of
                // BindActivityListSelect, not of the link rows.
                var allSelectActivityList = actservice.BindActivityListSelect(ActNameFilter);
                ActivityList = allSelectActivityList.Where(p => homeSettingRecIds.Contains(p.Id)).ToList();
                output.ActivityList = ActivityList;

                List<HomeSettingGroupShowDto> GroupList = new List<HomeSettingGroupShowDto>();

                GroupList = GetGroupShow();
                output.GroupList = GroupList;

                List<HomeSettingGoodShowDto> GoodList = new List<HomeSettingGoodShowDto>();
                GoodList = this.GetGoodShow();
                output.GoodList = GoodList;
            }

            return output;
        }

        /// <summary>
        ///获取小程序示显示的公告
        /// </summary>
        /// <returns></returns>
        public List<MpNoticeTitleDto> GetNoticeShow()
        {
            // Returns Id and Title of non-deleted notices linked to the company, with IsTop ones
            // first, then by latest ModifyTime and then NoticeTime.
            string sql = string.Format("SELECT  Id,Title from mp_notice WHERE Id in(SELECT NoticeID from mp_home_setting_notice where CompID={0}) and IsDelete = 0 ORDER BY IsTop DESC,ModifyTime DESC,NoticeTime DESC", _WorkContext.CompID);
            return _GarvetraDapperHelper.Instance.Get<MpNoticeTitleDto>(sql).ToList();
        }

        /// <summary>
        ///获取设置的商品
        /// </summary>
        /// <returns></returns>
        public List<HomeSettingGoodShowDto> GetGoodShow()
        {
            StringBuilder sb=new StringBuilder();

            // Base query: the company's non-deleted goods that are linked to the home page, with
            // the first shelf image as Images and Price copied into MembershipPrice; the LEFT JOIN
            // keeps goods that lack a shelf-info row, which then have null Images.
            sb.AppendFormat("SELECT a.Id,a.GoodsName,a.MeasureUnit,a.Price,a.Price AS MembershipPrice,b.GoodImage1 AS Images,a.GoodsClass,a.IsDiscount,a.Specials,a.MinDiscount FROM tbl_goods a LEFT JOIN mp_mall_shelves_goods_info b ON a.Id=b.GoodsID AND a.CompID=b.CompID " + 
                " WHERE a.CompID={0} AND a.Id in(SELECT GoodsID FROM mp_home_setting_good where CompID={0}) and a.IsDelete = 0 ", _WorkContext.CompID);
            //多时间段上下架
            var SysArgumentsDto = new SysArgumentService(_WorkContext).GetCacheByCompID();
            // Only ids that GetOnShelfGoodsIds reports, from the company's cached system
            // arguments, may appear; when it yields null or nothing, the method returns an empty
            // list without querying.
            var OnShelfGoodsIds = new GoodsInfoService(_WorkContext).GetOnShelfGoodsIds(SysArgumentsDto);
            if (OnShelfGoodsIds != null && OnShelfGoodsIds.Any())
            {
                // Example: ids A and B are joined into A','B and wrapped as in('A','B').
                sb.AppendFormat(" and a.Id in('{0}') ", OnShelfGoodsIds.Join("','"));
            }
            else
            {
                return new List<HomeSettingGoodShowDto>();
            }

            //商品分类过滤
            List<string> classIds=new GoodsClassService(_WorkContext).GetAll().Where(p=>p.ShelvesStatus==1).Select(p=>p.Id).ToList();
            if (classIds != null && classIds.Any())
            {
                var classIdsStr = classIds.Join("','");
                sb.AppendFormat("  AND a.GoodsClass in ('{0}') ", classIdsStr);
            }
            return _GarvetraDapperHelper.Instance.Get<HomeSettingGoodShowDto>(sb.ToString()).ToList();
        }
        
        /// <summary>
        ///获取设置的拼团活动
        /// </summary>
        /// <returns></returns>
        public List<HomeSettingGroupShowDto> GetGroupShow()
        {
            // Lists the company's linked group-buy settings with State 1 whose good has a shelf
            // row with ShelvesStatus 1; testing ShelvesStatus in WHERE drops settings with no
            // shelf row despite the LEFT JOIN. GroupSaleNumber sums order-line quantities for the
            // same GoodsID in orders with OrderType 17, IsResting 1 and RevokeState 0, so it is
            // counted per good, not per setting.
            string sql = string.Format("SELECT g.Id,ActivityName,g.GoodsID,gs.Images GoodsImage,g.SpecsID" +
                ",gs.Price GoodsPrice,g.Price,GroupNumber,State,GroupStartTime,GroupEndTime,(SELECT IFNULL(SUM(od.Number),0)  from tbl_order_detail od LEFT JOIN tbl_order_log o ON od.CompID=o.CompID and od.OrderCode=o.BillCode " +
                " where od.CompID={0} AND o.IsResting=1 AND o.RevokeState=0 AND o.OrderType=17 AND od.GoodsID=g.GoodsID\r\n)GroupSaleNumber from mp_groupbuying_setting g LEFT JOIN tbl_goods gs on g.GoodsID = gs.Id and g.CompID = gs.CompID" +
                " LEFT JOIN mp_mall_shelves_goods mg ON g.GoodsID = mg.GoodsID and g.CompID = mg.CompID" +
                " WHERE g.CompID={0} AND g.Id in(SELECT GroupActivityID FROM mp_home_setting_group where CompID={0}) and State in (1) AND mg.ShelvesStatus = 1", _WorkContext.CompID);

            var dataList= _GarvetraDapperHelper.Instance.Get<HomeSettingGroupShowDto>(sql).ToList();
            if (dataList != null && dataList.Any())
            {
                //有规格的去规格中取价格
                string[] ids = dataList.Where(p => !string.IsNullOrEmpty(p.SpecsID)).Select(p => p.SpecsID).ToArray();
                var specsList = _GoodsSpecsRepository.Get(p => ids.Contains(p.Id));
                foreach (var item in dataList)
                {
                    // GoodsPrice starts as the good's list price and becomes the spec's price when
                    // a matching spec is found; items whose spec is missing keep the list price,
                    // and Price stays the group price.
                    if (!string.IsNullOrWhiteSpace(item.SpecsID))
                    {
                        var entity = specsList.FirstOrDefault(p => p.Id == item.SpecsID && p.CompID == _WorkContext.CompID);
                        if (entity != null)
                        {
                            item.GoodsPrice = entity.Price;
                        }
                    }
                }
            }
            return dataList;
        }

        /// <summary>
        /// 小程序分页查询
        /// </summary>
        /// <returns></returns>
        public List<HomeSettingGroupShowDto> GetGroupListPage(int page, int rows, out int total)
        {
            // The out parameter is given a value first; GetPaged overwrites it with the row count.
            total = 0;

            // Derived table t: the company's State 1 group-buy settings whose good is on shelf;
            // here GroupSaleNumber sums GoodsNumber from State 1 rows of mp_groupbuying_log for
            // this setting Id, unlike GetGroupShow, which counts order lines per good.
            string sql = string.Format(@"(SELECT g.Id,g.ActivityName,g.SpecsID,g.GoodsID,gs.Images GoodsImage,gs.Price GoodsPrice,g.Price,g.GroupNumber,g.State,g.GroupStartTime,g.GroupEndTime,(SELECT IFNULL(SUM(GoodsNumber), 0) FROM mp_groupbuying_log WHERE CompID ={0} AND State = 1 AND GroupSettingID = g.Id ) GroupSaleNumber from mp_groupbuying_setting g LEFT JOIN tbl_goods gs on g.GoodsID = gs.Id and g.CompID=gs.CompID LEFT JOIN mp_mall_shelves_goods mg ON g.GoodsID = mg.GoodsID and mg.CompID=g.CompID WHERE g.CompID={0} and g.State = 1 AND mg.ShelvesStatus = 1)t", _WorkContext.CompID, DateTime.Now.ToLongValue());
            // Pages t with the extra condition GroupNumber > 1, so one-person groups never appear,
            // and fills total.
            var dataList = _GarvetraDapperHelper.Instance.GetPaged<HomeSettingGroupShowDto>(page, rows, sql, " GroupNumber > 1 ", out total);
            if (dataList != null && dataList.Any())
            {
                //有规格的去规格中取价格
                string[] ids = dataList.Where(p => !string.IsNullOrEmpty(p.SpecsID)).Select(p => p.SpecsID).ToArray();
                var specsList = _GoodsSpecsRepository.Get(p  => ids.Contains(p.Id));
                foreach (var item in dataList)
                {
                    if (!string.IsNullOrWhiteSpace(item.SpecsID))
                    {
                        var entity = specsList.FirstOrDefault(p => p.Id == item.SpecsID && p.CompID == _WorkContext.CompID);
                        if (entity != null)
                        {
                            item.GoodsPrice = entity.Price;
                        }
                    }
                }
            }

            return dataList;
        }

        /// <summary>
        ///获取指定拼团信息
        /// </summary>
        /// <returns></returns>
        public GroupActivityInfoDto GetGroupActivityInfo(string groupId)
        {
            var info = new GroupActivityInfoDto();
            // Loads one setting by Id with its good's name, code, type, remark, list price and
            // status, up to five shelf images and shelf status; the INNER JOIN on tbl_goods yields
            // no row when the good row is gone. GroupSaleNumber sums GoodsNumber over State 1 log
            // rows of this setting, and groupId is escaped before embedding.
            string sql = string.Format(@" SELECT a.Id,a.GoodsID,a.SpecsID,a.ActivityName,g.Price GoodsPrice,g.Images GoodsImage,g.Remark GoodsRemark,a.Price,a.GroupNumber,a.GroupStartTime,a.GroupEndTime,a.State,a.GroupEffectiveTime,a.BuyNumber,a.IsAssemble,(
    SELECT IFNULL(SUM(GoodsNumber), 0) FROM mp_groupbuying_log WHERE CompID ={0} AND State = 1 AND GroupSettingID = a.Id )GroupSaleNumber ,
 c.GoodImage1 Image1,c.GoodImage2 Image2,c.GoodImage3 Image3,c.GoodImage4 Image4,c.GoodImage5 Image5,g.GoodsType,g.GoodsCode,g.GoodsName,d.ShelvesStatus FROM mp_groupbuying_setting a LEFT  JOIN mp_groupbuying_setting_goods b ON a.CompID=b.CompID AND a.Id=b.GroupID AND a.GoodsID=b.GoodsID  LEFT JOIN mp_mall_shelves_goods_info c ON a.CompID=c.CompID AND a.GoodsID=c.GoodsID LEFT JOIN mp_mall_shelves_goods d ON a.CompID = d.CompID 
AND a.GoodsID = d.GoodsID INNER JOIN tbl_goods g ON a.GoodsID=g.Id AND a.CompID=g.CompID where a.CompID={0} AND a.Id='{1}'", _WorkContext.CompID, EscapeSql(groupId));
            info = _GarvetraDapperHelper.Instance.Single<GroupActivityInfoDto>(sql);
            // When the setting names a spec, the spec's price replaces GoodsPrice; Price, the
            // group price, is left as loaded.
            if (!string.IsNullOrWhiteSpace(info.SpecsID))
            {
                var entity = _GoodsSpecsRepository.Single(p => p.Id == info.SpecsID && p.CompID == _WorkContext.CompID);
                if (entity!=null)
                {
                    info.GoodsPrice = entity.Price;
                }
            }
            return info;
        }

        /// <summary>
        ///获取指定拼团的待成团记录
        /// </summary>
        /// <returns></returns>
        public List<GroupLogShowDto> GetGroupLogByActivity(string groupActId, string goodsId,string appid,string openId)
        {
            // Lists open groups for the given setting and good: GroupState 0 and still short of
            // members (GroupNumber > MemberNumber), one row per leader (IsTroupe 1), with the
            // leader's avatar and card name reached through the wx_member of the given AppID. The
            // AppID and IsDelete tests in WHERE drop groups whose leader has no such member, and
            // groups led by openId itself are excluded.
            string sql = string.Format(@"SELECT b.GroupID,a.GroupNumber,a.GroupEffectiveTime,a.CreateTime, m.Avatar,m.CardName,a.MemberNumber FROM mp_groupbuying_grouplog a INNER JOIN mp_groupbuying_log b ON a.CompID=b.CompID AND a.Id=b.GroupID LEFT JOIN
 wx_member c ON b.TroupeOpenID=c.OpenID AND b.CompID=c.CompID LEFT  JOIN tbl_member_card m ON c.MemID=m.Id and c.CompID=m.CompID   WHERE a.GroupSettingID='{0}' AND a.GoodsID='{1}' AND a.GroupState=0 AND b.IsTroupe=1 AND c.AppID='{2}' AND m.IsDelete=0 AND a.CompID={3} and a.GroupNumber>a.MemberNumber and b.TroupeOpenID!='{4}'",
                EscapeSql(groupActId), EscapeSql(goodsId), EscapeSql(appid), _WorkContext.CompID, EscapeSql(openId));
            return _GarvetraDapperHelper.Instance.Get<GroupLogShowDto>(sql).ToList();
        }
        #endregion

        #region 小程序首页发布
        /// <summary>
        /// 获取首页设置
        /// </summary>
        public MpHomeSettingDto GetAllHomeSetting()
        {
            var output = new MpHomeSettingDto();
            // Takes the first setting row of the company; with none, the else branch creates and
            // commits one with defaults.
            var entity = _IMpHomeSettingRepository.Get(p => p.CompID == _WorkContext.CompID).FirstOrDefault();
            if (entity != null)
            {
                output.InjectFrom(entity);
                output.NoticeList = new List<MpNoticeTitleDto>();
                // The h.Id IS NOT NULL test makes this LEFT JOIN behave as an inner one, so only
                // linked, non-deleted notices are listed, and with no ordering, unlike
                // GetNoticeShow.
                string nSql = @"SELECT n.Id,n.Title FROM mp_notice n LEFT JOIN mp_home_setting_notice h ON n.Id = h.NoticeID WHERE h.Id IS NOT NULL AND n.IsDelete=0 AND h.CompID=" + _WorkContext.CompID;
                var nlist = _GarvetraDapperHelper.Instance.Get<MpNoticeTitleDto>(nSql).ToList();
                if (nlist != null && nlist.Count > 0)
                {
                    output.NoticeList = nlist;
                }
                //设置的三个充值活动
                output.ActivityList = new List<ActivityOutputDto>();
                // Lists linked activities only while they are enabled, non-deleted and of ActType
                // 2; links to activities disabled or deleted later just drop out here and stay
                // stored until CreateHomeRecharge's cleanup runs.
                string aSql = @"SELECT a.Id,a.ActName,a.LimitUsedAmount,a.GiveMoney FROM tbl_activity a LEFT JOIN mp_home_setting_recharge r ON a.Id = r.ActivityID WHERE a.ActType = 2 AND r.Id IS NOT NULL AND a.IsEnable=1 AND  IsDelete=0 AND r.CompID=" + _WorkContext.CompID;
                List<ActivityOutputDto> alist = _GarvetraDapperHelper.Instance.Get<ActivityOutputDto>(aSql).ToList();
                if (alist != null && alist.Count > 0)
                {
                    output.ActivityList = alist;
                }

                //设置的3个拼团活动
                output.GroupList = new List<HomeSettingGroupShowDto>();
                // g.id is the link row's Id, which DeleteHomeGroup expects, and GroupActivityID is
                // the setting Id; State is not filtered, so linked settings of any state appear.
                string gSql = @"SELECT g.id,s.ActivityName,s.ActivityImage,s.GroupNumber,s.TotalGroupNumber,s.Price,s.GoodsPrice,s.Id GroupActivityID FROM  mp_groupbuying_setting s LEFT JOIN mp_home_setting_group g ON s.Id = g.GroupActivityID WHERE  s.IsDelete=0  AND g.Id IS NOT NULL AND g.CompID=" + _WorkContext.CompID;
                List<HomeSettingGroupShowDto> glist = _GarvetraDapperHelper.Instance.Get<HomeSettingGroupShowDto>(gSql).ToList();
                if (glist != null && glist.Count > 0)
                {
                    output.GroupList = glist;
                }

                output.GoodList = new List<HomeSettingGoodShowDto>();
                // Linked goods still on shelf, not deleted, not gifts, not weighable and of
                // GoodsType 1 or 2; SettingId is the link Id that DeleteHomeGoods and DeleteGood
                // take, Id is the goods Id, and the INNER JOIN drops goods with no shelf row.
                string g2Sql = @"SELECT a.Id SettingId,a.GoodsID Id,d.GoodsName,c.GoodImage1 Images,d.Price,d.Specials, a.CompID FROM mp_home_setting_good a INNER JOIN mp_mall_shelves_goods b ON a.GoodsID = b.GoodsID AND a.CompID = b.CompID LEFT JOIN  mp_mall_shelves_goods_info c ON a.GoodsID = c.GoodsID AND a.CompID = c.CompID LEFT JOIN tbl_goods d ON a.GoodsID = d.Id AND a.CompID = d.CompID WHERE a.CompID = " + _WorkContext.CompID + @" AND d.IsDelete = 0 AND d.IsGift = 0 AND d.IsWeighable = 0 AND d.GoodsType IN (1, 2) AND b.ShelvesStatus = 1 ";
                List<HomeSettingGoodShowDto> g2list = _GarvetraDapperHelper.Instance.Get<HomeSettingGoodShowDto>(g2Sql).ToList();
                if (g2list != null && g2list.Count > 0)
                {
                    output.GoodList = g2list;
                }
            }
            else
            {
                // Default row: coupon display 0 (closed per ChangeConpon's parameter doc), flash
                // sale off, three goods per row and not closed; it is committed immediately so
                // later edits, which only update an existing row, find it.
                entity = new MpHomeSetting();
                entity.Id= IdWorker.Current.nextId();
                entity.IsCoupon = 0;
                entity.IsFlashSale = 0;
                entity.GoodRowNumber = 3;
                entity.IsClosed=0;
                entity.Create(_WorkContext.User);
                _IMpHomeSettingRepository.Create(entity);
                _UnitOfWork.Commit();
                output.InjectFrom(entity);
            }

            //判断拼团权限
            output.ShowGroup = 1;
            if (!_WorkContext.RolePermissions.Contains("marketing.center.multgroup"))
            {
                // Parses the JSON list in _WorkContext.ValueService on each call and takes the
                // first entry for the multi-person group-buy service that is either IsPermanent 2
                // or 3 for the current ShopID, or IsPermanent 0 or 1 for any shop.
                var fun = JsonConvert.DeserializeObject<List<WelrelixValueServiceLog>>(_WorkContext.ValueService).Find(x => x.ServiceName == "小程序商城多人拼团" && ((x.ShopID == _WorkContext.ShopID && (x.IsPermanent == 2 || x.IsPermanent == 3)) || (x.IsPermanent == 0 || x.IsPermanent == 1)));
                // Hides group buys when no entry matches, or when an IsPermanent 0 or 3 entry's
                // PassDate, taken at 23:59:59 of that day, is already past; for example a PassDate
                // on some day still shows group buys until 23:59:59 that day. Entries with 1 or 2
                // never expire here.
                if (fun == null || ((fun.IsPermanent == 0 || fun.IsPermanent == 3) && DateTime.Parse(fun.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now))
                {
                    output.ShowGroup = 0;
                }
            }

            return output;
        }

        /// <summary>
        /// 操作优惠券显示
        /// </summary>
        /// <param name="IsCoupon">0:关闭 1:弹窗 2:悬浮</param>
        /// <returns></returns>
        public ToResultJson ChangeConpon(byte IsCoupon)
        {
            ToResultJson result = new ToResultJson();
            // SingleOrDefault throws if the company has more than one setting row; with none,
            // nothing is updated, yet Commit still runs and its result alone decides the reply.
            var entity = _IMpHomeSettingRepository.Get(m => m.CompID == _WorkContext.CompID).SingleOrDefault();
            if (entity != null)
            {
                entity.IsCoupon = IsCoupon;
                _IMpHomeSettingRepository.Update(entity);
            }
            // status only selects the reply; "000000" is returned when the commit succeeds.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 是否休息
        /// </summary>
        /// <param name="isClosed">0:营业 1:休息</param>
        /// <returns></returns>
        public ToResultJson ChangeIsClosed(byte isClosed)
        {
            ToResultJson result = new ToResultJson();
            // Unlike ChangeConpon and ChangeGoodRowNumber, a missing row is created here, holding
            // only Id, the Create stamps and IsClosed, with other fields left as constructed.
            var entity = _IMpHomeSettingRepository.Get(m => m.CompID == _WorkContext.CompID).SingleOrDefault();
            if (entity != null)
            {
                entity.IsClosed = isClosed;
                _IMpHomeSettingRepository.Update(entity);
            }
            else {

                entity = new MpHomeSetting();
                entity.Id = IdWorker.Current.nextId();
                entity.Create(_WorkContext.User);
                entity.IsClosed = isClosed;
                _IMpHomeSettingRepository.Create(entity);
            }
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 首页发布删除
        /// </summary>
        public ToResultJson DeleteGood(string Id)
        {
            ToResultJson result = new ToResultJson();
            // Takes the link Id, not the goods Id; an unknown Id still commits and can report
            // success, whereas DeleteHomeGoods returns "250001" and writes a log.
            var entity = _IMpHomeSettingGoodRepository.Get(m => m.CompID == _WorkContext.CompID && m.Id == Id).SingleOrDefault();
            if (entity != null)
            {
                _IMpHomeSettingGoodRepository.Delete(entity);
            }
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 修改每行显示数量
        /// </summary>
        /// <param name="GoodRowNumber">每行显示数量</param>
        /// <returns></returns>
        public ToResultJson ChangeGoodRowNumber(int GoodRowNumber)
        {
            ToResultJson result = new ToResultJson();
            // The value is stored as given, with no range check; with no setting row nothing
            // changes.
            var entity = _IMpHomeSettingRepository.Get(m => m.CompID == _WorkContext.CompID).SingleOrDefault();
            if (entity != null)
            {
                entity.GoodRowNumber = GoodRowNumber;
                _IMpHomeSettingRepository.Update(entity);
            }
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 获取可用优惠券列表
        /// </summary>
        public List<MpCouponDto> GetMyUseCouponList(string memID)
        {
            // Coupons of memID that are unused (state 0), not transferred and issued from a
            // non-deleted coupon of this company and the current ShopID, still valid when
            // ValidType is 1 or EndTime is not before today's yyyyMMdd number; c.* adds every
            // coupon column, and memID is escaped.
            string sql = string.Format(@"SELECT s.`Id` AS ConponSendId , s.State ,s.Quota AS SendQuota ,s.StartTime,s.EndTime,s.ConponCode,c.* FROM  tbl_conpon_send_log s Inner JOIN tbl_conpon c ON s.`ConponID` = c.`Id` and s.CompID={0} WHERE s.state = 0 AND c.IsDelete =0 AND c.CompID = {0} AND c.ShopID = '{1}' AND s.`MemID` ='{2}' AND (c.ValidType=1 OR s.EndTime >={3}) and s.IsTransferred = 0", _WorkContext.CompID, _WorkContext.ShopID, EscapeSql(memID), DateTime.Now.ToShortValue());
            return _GarvetraDapperHelper.Instance.Get<MpCouponDto>(sql);
        }


        /// <summary>
        /// 首页发布充值活动分页列表
        /// </summary>
        /// <param name="page">当前页码</param>
        /// <param name="rows">每页显示数量</param>
        /// <param name="total">总条数</param>
        /// <param name="key">是否筛选已创建</param>
        /// <returns></returns>
        public List<HomeSettingRechargeDto> GetRechargeListByPage(int page, int rows, out int total, string key)
        {
            StringBuilder sql = new StringBuilder();
            // Left-joins each enabled, non-deleted ActType 2 activity of the company to its link
            // row, so r.Id is null for activities not yet linked.
            sql.AppendFormat(@"SELECT r.Id,a.ActName,a.LimitUsedAmount,a.GiveMoney,a.Id ActivityID FROM tbl_activity a LEFT JOIN mp_home_setting_recharge r ON a.Id = r.ActivityID and a.CompID={0} WHERE a.ActType = 2 AND a.IsDelete=0 ", _WorkContext.CompID);
            sql.Append(@" AND a.IsEnable=1 ");

            sql.AppendFormat(" AND a.CompID={0}", _WorkContext.CompID);

            // Any non-blank key keeps only linked activities; its text itself is never used.
            if (!string.IsNullOrWhiteSpace(key))
            {
                sql.Append(" AND r.Id IS NOT NULL");
            }
            // In MySQL, DESC places null values last, so linked activities come first when the
            // full list is shown.
            sql.Append(" ORDER BY r.Id DESC");
            // Offset: page 0 and page 1 both give 0, and page 3 with 10 rows gives LIMIT 20,10.
            string limitSql = string.Format(@" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // SQL_CALC_FOUND_ROWS followed by SELECT FOUND_ROWS() yields, as a second result, the
            // count ignoring LIMIT, which GetPaged puts into total.
            string countSql = @"SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql.ToString() + ") tbl " + limitSql + @" ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // Runs on a new MySqlDapperRepository over the read connection rather than
            // _GarvetraDapperHelper.
            return new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<HomeSettingRechargeDto>(countSql, out total).ToList();

        }

        /// <summary>
        /// 首页发布创建充值活动
        /// </summary>
        public ToResultJson CreateHomeRecharge(string ActivityID)
        {
            //先删除活动无效的（因为原小程序无法删除活动，要物理删除此商品）
            string deleteSql = string.Format(@"DELETE FROM mp_home_setting_recharge WHERE CompID={0} AND ActivityID IN (SELECT Id FROM tbl_activity WHERE CompID={0} AND (IsDelete=1 OR IsEnable=0))", _WorkContext.CompID);
            // Links to deleted or disabled activities are removed before counting, so they do not
            // use up the limit; this DELETE takes effect even when validation below rejects the
            // request.
            _GarvetraWriteDapperHelper.Instance.Delete(deleteSql);
            //清除活动缓存
            (new ActivityService(_WorkContext)).RemoveCacheList();
            //最多设置3条
            int count = _IMpHomeSettingRechargeRepository.GetAll().Where(m => m.CompID == _WorkContext.CompID).Count();
            if (count + 1 > 3)
            {
                return new ToResultJson(0, "009902", "最多可设置3条");
            }
            //验证是否已存在
            if (_IMpHomeSettingRechargeRepository.Contains(m => m.CompID == _WorkContext.CompID && m.ActivityID == ActivityID))
            {
                return new ToResultJson(0, "009902", "已存在此活动");
            }
            ToResultJson result = new ToResultJson();
            Domain.Entities.MpHomeSettingRecharge HomeSetting = new Domain.Entities.MpHomeSettingRecharge();
            HomeSetting.Id = IdWorker.Current.nextId();
            HomeSetting.ActivityID = ActivityID;
            HomeSetting.CompID = _WorkContext.CompID;
            _IMpHomeSettingRechargeRepository.Create(HomeSetting);

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The log records the new link together with the commit status, whether the commit
            // succeeded or not.
            CreateLog(null, HomeSetting, ActionsType.Create, I18n.T("首页充值活动"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 首页发布删除首页发布充值活动
        /// </summary>
        public ToResultJson DeleteHomeRecharge(string id)
        {
            ToResultJson result = new ToResultJson();
            // An unknown or foreign Id returns "250001" without committing or logging.
            var setting = _IMpHomeSettingRechargeRepository.Get(p => p.Id == id && p.CompID == _WorkContext.CompID).SingleOrDefault();
            if (setting == null)
            {
                return new ToResultJson(0, "250001");
            }

            _IMpHomeSettingRechargeRepository.Delete(setting);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, setting, ActionsType.Delete, I18n.T("首页充值活动"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 首页发布拼团列表
        /// </summary>
        /// <param name="page">当前页码</param>
        /// <param name="rows">每页显示数量</param>
        /// <param name="total">总条数</param>
        /// <param name="key">是否筛选已创建</param>
        /// <returns></returns>
        public List<HomeSettingGroupDto> GetGroupListByPage(int page, int rows, out int total, string key)
        {
            //先删除无效拼团
            string deleteSql = string.Format(@"DELETE FROM mp_home_setting_group WHERE GroupActivityID IN(SELECT Id FROM mp_groupbuying_setting WHERE IsDelete=1 AND CompID='{0}') AND CompID='{0}'",_WorkContext.CompID);
            _GarvetraWriteDapperHelper.Instance.Delete(deleteSql);
          
            StringBuilder sql = new StringBuilder();
            // Each non-deleted setting of the company with its link row if linked; ActivityImage
            // is the good's Images, and g.id is null for unlinked settings.
            sql.AppendFormat(@"SELECT g.id,s.ActivityName,o.Images ActivityImage,s.GroupNumber,s.TotalGroupNumber,s.Price,s.GoodsPrice,s.Id GroupActivityID,s.State FROM mp_groupbuying_setting s LEFT JOIN mp_home_setting_group g ON s.Id = g.GroupActivityID and g.CompID={0} LEFT JOIN tbl_goods o ON s.GoodsID=o.Id and o.CompID={0} WHERE 1=1 ", _WorkContext.CompID);

            sql.AppendFormat(" AND s.CompID={0}", _WorkContext.CompID);
            sql.Append(" AND s.IsDelete=0 ");
            // Any non-blank key keeps only linked settings; the ORDER BY below lists linked ones
            // first because null Ids sort last in DESC.
            if (!string.IsNullOrWhiteSpace(key))
            {
                sql.Append(" AND g.Id IS NOT NULL");
            }
            sql.Append(" ORDER BY g.Id  DESC");
            // Same offset rule as GetRechargeListByPage: page 0 and 1 both start at row 0.
            string limitSql = string.Format(@"  LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            string countSql = @"SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql.ToString() + ") tbl " + limitSql + @" ; SELECT FOUND_ROWS() as total;";
            total = 0;
            return new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<HomeSettingGroupDto>(countSql, out total).ToList();

        }

        /// <summary>
        /// 首页发布创建推荐拼团活动
        /// </summary>
        public ToResultJson CreateHomeGroup(string GroupActivityID)
        {
            //先删除无效的拼团
            string deleteSql = string.Format(@"DELETE FROM mp_home_setting_group WHERE CompID={0} AND GroupActivityID IN (SELECT Id FROM mp_groupbuying_setting WHERE CompID={0} AND IsDelete=1 )", _WorkContext.CompID);
            // Only links to deleted settings are cleared here; settings in other states still
            // count toward the limit.
            _GarvetraWriteDapperHelper.Instance.Delete(deleteSql);
            //最多设置3条
            int count = _IMpHomeSettingGroupRepository.GetAll().Where(m => m.CompID == _WorkContext.CompID).Count();
            // With 3 links already stored, 3 + 1 exceeds the limit and the request is rejected
            // before any insert.
            if (count + 1 > 3)
            {
                return new ToResultJson(0, "009902", "最多可设置3条");
            }
            //验证是否已存在
            if (_IMpHomeSettingGroupRepository.Contains(m => m.CompID == _WorkContext.CompID && m.GroupActivityID == GroupActivityID))
            {
                return new ToResultJson(0, "009902", "已存在此拼团");
            }
            ToResultJson result = new ToResultJson();
            Domain.Entities.MpHomeSettingGroup HomeSetting = new Domain.Entities.MpHomeSettingGroup();
            HomeSetting.Id = IdWorker.Current.nextId();
            HomeSetting.GroupActivityID = GroupActivityID;
            HomeSetting.CompID = _WorkContext.CompID;
            _IMpHomeSettingGroupRepository.Create(HomeSetting);

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, HomeSetting, ActionsType.Create, I18n.T("首页拼团"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 首页发布删除首页发布推荐拼团
        /// </summary>
        public ToResultJson DeleteHomeGroup(string id)
        {
            ToResultJson result = new ToResultJson();
            var setting = _IMpHomeSettingGroupRepository.Get(p => p.Id == id && p.CompID == _WorkContext.CompID).SingleOrDefault();
            if (setting == null)
            {
                return new ToResultJson(0, "250001");
            }

            // The link is removed and the removed entity is logged with the commit status.
            _IMpHomeSettingGroupRepository.Delete(setting);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, setting, ActionsType.Delete, I18n.T("首页拼团"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }


        /// <summary>
        /// 首页发布推荐商品分页列表
        /// </summary>
        /// <param name="page">当前页码</param>
        /// <param name="rows">每页显示数量</param>
        /// <param name="total">总条数</param>
        /// <param name="key">商品编码或名称模糊搜索</param>
        /// <returns></returns>
        public List<HomeSettingGoodShowDto> GetGoodsListByPage(int page, int rows, out int total, string key)
        {
            StringBuilder sql = new StringBuilder();
            // Candidate goods for linking: on shelf, not deleted, not gifts, not weighable,
            // GoodsType 1 or 2, and not yet linked (hg.Id IS NULL), so SettingId is always null in
            // the results.
            sql.AppendFormat(@"SELECT g.Id,g.GoodsName,gi.GoodImage1 Images,g.Price,g.Specials,hg.Id SettingId,sg.Id ShelvesId FROM tbl_goods g LEFT JOIN mp_mall_shelves_goods sg ON g.Id = sg.GoodsID and g.CompID = sg.CompID LEFT JOIN mp_mall_shelves_goods_info gi ON g.Id = gi.GoodsID and g.CompID = gi.CompID LEFT JOIN mp_home_setting_good hg ON g.Id = hg.GoodsID and g.CompID = hg.CompID WHERE g.IsDelete=0 AND g.IsGift=0 AND g.IsWeighable=0 AND g.GoodsType IN (1,2) AND sg.ShelvesStatus=1");
            sql.AppendFormat(" AND g.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                // Matches an exact goods code or any name containing key; the text is escaped, yet
                // % and _ inside key still act as LIKE wildcards.
                sql.AppendFormat(" AND (g.GoodsCode='{0}' OR g.GoodsName LIKE '%{0}%')", EscapeSql(key));
            }
            sql.Append(" AND hg.Id is NULL ");
            sql.Append(" ORDER BY g.Id DESC");
            string limitSql = string.Format(@" LIMIT {0},{1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            string countSql = @"SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql.ToString() + ") tbl " + limitSql + @" ; SELECT FOUND_ROWS() as total;";
            total = 0;
            return new Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<HomeSettingGoodShowDto>(countSql, out total).ToList();

        }

        /// <summary>
        /// 首页发布创建推荐商品
        /// </summary>
        public ToResultJson CreateHomeGoods(string GoodsIds)
        {
            //先删除无效的推荐的商品（已删除或已下架的）
            string deleteSql = string.Format(@"DELETE FROM mp_home_setting_good WHERE CompID={0} AND (GoodsID IN (SELECT Id FROM tbl_goods WHERE CompID={0} AND IsDelete=1) or GoodsID IN (SELECT GoodsID FROM mp_mall_shelves_goods WHERE CompID={0} AND ShelvesStatus = 0))", _WorkContext.CompID);
            // Removes links to goods that are deleted or whose shelf row has ShelvesStatus 0
            // before counting; this DELETE takes effect even if the request is then rejected.
            _GarvetraWriteDapperHelper.Instance.Delete(deleteSql);
            //最多设置9条
            int count = _IMpHomeSettingGoodRepository.GetAll().Where(m => m.CompID == _WorkContext.CompID).Count();
            // GoodsIds is comma separated, and the limit counts every piece, including ones
            // already linked; with 7 links stored, "a,b,c" gives 10 > 9 and is rejected even if a
            // is already linked.
            string[] ids = GoodsIds.Split(',');
            if (count + ids.Length > 9)
            {
                return new ToResultJson(0, "009902", "最多可设置9条");
            }

            ToResultJson result = new ToResultJson();

            // Loaded once from stored rows only, so ids already linked are skipped silently, while
            // an id repeated within GoodsIds gets one new row per occurrence.
            var existGoods = _IMpHomeSettingGoodRepository.Get(m => m.CompID == _WorkContext.CompID && ids.Contains(m.GoodsID));

            if (ids != null && ids.Length > 0)
            {
                foreach (var item in ids)
                {
                    if (!existGoods.Any(m => m.GoodsID == item))
                    {
                        Domain.Entities.MpHomeSettingGood HomeSetting = new Domain.Entities.MpHomeSettingGood();
                        HomeSetting.Id = IdWorker.Current.nextId();
                        HomeSetting.GoodsID = item;
                        HomeSetting.CompID = _WorkContext.CompID;
                        _IMpHomeSettingGoodRepository.Create(HomeSetting);
                    }
                }
            }

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // Logged without entity values, since several rows may be created in one call.
            CreateLog(null, null, ActionsType.Create, I18n.T("推荐商品"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 首页发布删除首页发布推荐商品
        /// </summary>
        public ToResultJson DeleteHomeGoods(string id)
        {
            ToResultJson result = new ToResultJson();
            // An unknown or foreign link Id returns "250001" without committing or logging.
            var setting = _IMpHomeSettingGoodRepository.Get(p => p.Id == id && p.CompID == _WorkContext.CompID).SingleOrDefault();
            if (setting == null)
            {
                return new ToResultJson(0, "250001");
            }

            _IMpHomeSettingGoodRepository.Delete(setting);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, setting, ActionsType.Delete, I18n.T("推荐商品"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }
        /// <summary>
        ///小程序商城发布营业状态
        /// </summary>
        public byte FindIsClosedByBusinessHours()
        {
            // Returns 0 for open and 1 for closed: no business-hours row means open, a blank
            // BusinessValidDate means closed, a weekday not listed means closed, and equal start
            // and end mean open all day.
            byte v_status = 0;

            var model = _MPMallBusinessHoursRepository.Single(p => p.CompID == _WorkContext.CompID, true);
            if (model != null)
            {
                if (!string.IsNullOrWhiteSpace(model.BusinessValidDate))
                {
                    var now = DateTime.Now;
                    var weekDay = (int)now.DayOfWeek;
                    // BusinessValidDate is a comma list of DayOfWeek numbers with Sunday as 0, for
                    // example "1,2,3,4,5,6,0" as FindMPMallBusinessHoursInfo creates it; entries
                    // are compared as exact strings, so a space around a number stops it from
                    // matching.
                    var weekList = model.BusinessValidDate.Split(',').ToList();
                    if (weekList.Any(p => p == weekDay.ToString()))
                    {
                        // "09:30" becomes "0930"; compared as integers below, a start larger than
                        // the end, such as 2200 and 0200, marks hours that cross midnight.
                        var start = model.BusinessStartTime.Replace(":", "").Replace(" ", "");
                        var end = model.BusinessEndTime.Replace(":", "").Replace(" ", "");
                        if (start == end)
                        {
                            // Equal times, including the default 00:00 to 00:00, mean open for the
                            // whole day.
                            v_status = 0;
                        }
                        else
                        {
                            #region 兼容营业时间跨天,不跨天两种情况
                            // Each bound below is built as yyyyMMdd + HHmm + "00", giving the same
                            // 14-digit form as times, so plain numeric comparison orders moments
                            // correctly.
                            long times = now.ToLongValue();
                            long yesterday = (now.AddDays(-1)).ToShortValue();//日期  20150515
                            long aday = (now).ToShortValue();
                            long tomarrow = (now.AddDays(1)).ToShortValue();//日期   20150515
                            // Both windows are needed: for 22:00 to 02:00, at 01:00 on the 16th
                            // the first window (15th 220000 to 16th 020000) holds, at 23:00 on the
                            // 16th the second one (16th 220000 to 17th 020000) holds, and at 12:00
                            // neither does, giving 1.
                            if (Convert.ToInt32(start) > Convert.ToInt32(end))
                            {
                                //比如营业时间为:12:00--3:00
                                long start1 = Int64.Parse(yesterday.ToString() + start + "00");          //昨天的开始时间  20150515120000
                                long end1 = Int64.Parse(aday.ToString() + end + "00");                   //今天的结束时间  20150515030000
                                long start2 = Int64.Parse(aday.ToString() + start + "00");             //今天的开始时间     20150515120000
                                long end2 = Int64.Parse(tomarrow.ToString() + end + "00");             //明天的结束时间     20150515030000
                                if ((start1 <= times && end1 >= times) || (start2 <= times && end2 >= times))
                                {
                                    //营业:
                                    //1、昨天开始时间<时间戳<今天结束时间  
                                    //2、今天的开始时间<时间戳<明天的结束时间
                                    v_status = 0;
                                }
                                else
                                {
                                    v_status = 1;
                                }

                            }
                            else
                            {
                                // Same-day window with both ends inclusive; for 09:00 to 18:00, at
                                // 18:00:00 the shop is open, and at 18:00:30 times is 180030 past
                                // end 180000 and the result is 1.
                                long start1 = Int64.Parse(aday.ToString() + start + "00");           //今天的开始时间     20150515120000
                                long end1 = Int64.Parse(aday.ToString() + end + "00");           //今天的结束时间     20150515120000
                                if (start1 <= times && end1 >= times)//start<=NOW<=end
                                {
                                    v_status = 0;
                                }
                                else
                                {
                                    v_status = 1;
                                }


                            }
                            #endregion


                        }
                    }
                    else
                    {
                        v_status = 1;
                    }
                }
                else
                {
                    v_status = 1;
                }
            }
            else
            {
                //如果不存在,永远为正常营业
                v_status = 0;
            }
            return v_status;
        }
        /// <summary>
        /// 小程序商城营业时间
        /// </summary>
        /// <returns></returns>
        public ToResultJson FindMPMallBusinessHoursInfo()
        {
            // Makes sure both the setting row and the business-hours row exist, creating defaults,
            // and commits once only when something was created.
            bool IsCommit = false;
            var homeSetting = _IMpHomeSettingRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (homeSetting == null)
            {
                homeSetting = new MpHomeSetting();
                homeSetting.Id = IdWorker.Current.nextId();
                homeSetting.Create(_WorkContext.User);
                homeSetting.IsClosed = 0;
                _IMpHomeSettingRepository.Create(homeSetting);
                IsCommit = true;
            }
            var model = _MPMallBusinessHoursRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (model == null)
            {
                // Defaults: every weekday, 00:00 to 00:00, which FindIsClosedByBusinessHours
                // treats as open all day.
                model = new MPMallBusinessHours()
                {
                    Id = IdWorker.Current.nextId().ToLong(),
                    BusinessValidDate = "1,2,3,4,5,6,0",
                    BusinessStartTime = "00:00",
                    BusinessEndTime = "00:00",
                    CreateUid = _WorkContext.UID,
                    CreateTime = DateTime.Now.ToLongValue(),
                    ShopID = _WorkContext.MShopID,
                    CompID = _WorkContext.CompID,
                };
                _MPMallBusinessHoursRepository.Create(model);
                IsCommit = true;
            }

            // A failed commit returns "009902" before any data is sent back; when nothing was
            // created, no commit runs.
            if (IsCommit && !_UnitOfWork.Commit())
            {
                return new ToResultJson(0, "009902");
            }

            // IsClosed comes from the home setting row, so the manual flag and the schedule are
            // edited together on one screen.
            var outPut = new MPMallBusinessHoursDto()
            {
                Id = model.Id.ToString(),
                BusinessValidDate = model.BusinessValidDate,
                BusinessStartTime = model.BusinessStartTime,
                BusinessEndTime = model.BusinessEndTime,
                IsClosed=homeSetting.IsClosed
            };

            return new ToResultJson(1, "000000", "", outPut);
        }
        /// <summary>
        /// 小程序商城营业时间
        /// </summary>
        /// <returns></returns>
        public ToResultJson SaveMPMallBusinessHoursInfo(MPMallBusinessHoursDto dto)
        {

            // Both rows must already exist, normally created by FindMPMallBusinessHoursInfo;
            // otherwise "009905" is returned and nothing is written.
            var homeSetting = _IMpHomeSettingRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (homeSetting == null)
            {
                return new ToResultJson(0, "009905", "设置信息不存在，请刷新后重试");
            }
            var model = _MPMallBusinessHoursRepository.Find(p => p.CompID == _WorkContext.CompID);
            if (model == null)
            {
                return new ToResultJson(0, "009905", "设置信息不存在，请刷新后重试");
            }

            var now = DateTime.Now.ToLongValue();

            // Snapshots are taken before changing anything so the log can hold before and after
            // values of both rows.
            var old = homeSetting.DeepCopyByReflect();
            homeSetting.IsClosed = dto.IsClosed;
            homeSetting.ModifyTime = now;
            homeSetting.ModifyUid = _WorkContext.UID;
            _IMpHomeSettingRepository.Update(homeSetting);

            var oldBusiness = model.DeepCopyByReflect();
            // Days and times are stored as sent; FindIsClosedByBusinessHours expects a comma list
            // of DayOfWeek numbers and HH:mm times.
            model.BusinessValidDate = dto.BusinessValidDate;
            model.BusinessStartTime = dto.BusinessStartTime;
            model.BusinessEndTime = dto.BusinessEndTime;
            model.ModifyTime = now;
            model.ModifyUid = _WorkContext.UID;
            _MPMallBusinessHoursRepository.Update(model);

            ToResultJson result = new ToResultJson();
            // Both updates are saved by this one commit.
            result.status = _UnitOfWork.Commit() ? 1 : 0;

            // Old and new pairs of both rows are bundled and logged with the commit status,
            // whatever it is.
            BaseModelToT<MpHomeSetting, MPMallBusinessHours> oldM = new BaseModelToT<MpHomeSetting, MPMallBusinessHours>(old, oldBusiness);
            BaseModelToT<MpHomeSetting, MPMallBusinessHours> newM = new BaseModelToT<MpHomeSetting, MPMallBusinessHours>(homeSetting, model);

            CreateLog(oldM, newM, ActionsType.Update, I18n.T("保存小程序营业时间设置"), "", (byte)result.status);
            if (result.status == 1) return new ToResultJson(1, "000000");
            else return new ToResultJson(0, "009902");
        }
        #endregion
    }
}
