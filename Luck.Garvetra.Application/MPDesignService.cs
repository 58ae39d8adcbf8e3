/*
 * Backs the mall front-end designer: it lists goods classes, on-shelf goods with sales volume,
 * coupons, notices, group-buying and recharge activities, template classes and templates, and it
 * loads template JSON. Tenant data is read over the work context's read connection or through
 * repositories, filtered by the work context's CompID. Template catalogue rows live in a separate
 * manage-center database, and only UseMPTemplate writes there, to raise a use count. The raw-SQL
 * paged methods share one pattern: build a query body, wrap it with SQL_CALC_FOUND_ROWS and a
 * LIMIT, then read FOUND_ROWS() as the total. Template content is fetched over HTTP from the
 * ImageDomain app setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Domain;
using Dapper;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 商城前端 
    /// </summary>
    public class MPDesignService : ServiceBase
    {
        /// <summary>
        /// Dapper helper bound to the tenant read connection string taken from the work context.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// Helper on the manage-center read connection; GetMPTemplateClassList reads template
        /// classes through it.
        /// </summary>
        protected readonly ServerDapperHelper _ServerDapperHelper;

        /// <summary>
        /// Helper on the manage-center write connection; UseMPTemplate updates a template's UseNum
        /// through it.
        /// </summary>
        protected readonly ServerDapperHelper _ServerWriteDapperHelper;

        private readonly IGoodsClassRepository _GoodsClassRepository;

        /// <summary>
        /// Used by GetMPCouponPage to look up the names of goods that coupons point at.
        /// </summary>
        private readonly IGoodsInfoRepository _GoodsInfoRepository;

        /// <summary>
        /// Source of the coupon rows queried by GetMPCouponPage.
        /// </summary>
        private readonly IConponInfoRepository _ConponInfoRepository;

        /// <summary>
        /// Source of the notice rows queried by GetMPNoticePage.
        /// </summary>
        private readonly IMpNoticeRepository _MpNoticeRepository;

        /// <summary>
        /// Used by GetMPGroupbuyingPage to replace the goods price with the price of the activity's
        /// spec.
        /// </summary>
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;

        public MPDesignService(ChainWorkContext _WorkContext):base(_WorkContext)
        {
            // The manage-center helpers use fixed connection strings, so every company shares that
            // database, while the tenant helper follows the current work context.
            this._ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            this._ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
            this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            // Every repository gets both the write Context and the ReadContext of the inherited
            // _UnitOfWork, so they all share one unit of work.
            this._GoodsClassRepository = new GoodsClassRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpNoticeRepository = new MpNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        /// <summary>
        /// 获取 商品分类 (可根据商品类型显示可选的显示)
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MPGoodsClassSelectDto> GetMPGoodsClassList(string key="")
        {
            List<GoodsClass> goodsClasses = new List<GoodsClass>();
            CompService compService = new CompService();
            // The company record decides the scope: with CompSysType 2, classes are narrowed to
            // the current MShopID; otherwise every undeleted class that GetAll(false) returns is
            // kept.
            Luck.Server.DTO.CompInfo compInfo = compService.GetCompInfoByID(_WorkContext.CompID);
            if (compInfo != null && compInfo.CompSysType == 2)
            {
                goodsClasses = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.IsDelete==0 && p.ShopID==_WorkContext.MShopID).ToList();
            }
            else
            {
                goodsClasses = new GoodsClassService(_WorkContext).GetAll(false).Where(p => p.IsDelete == 0).ToList();
            }
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The key filter runs in memory with string.Contains, which is ordinal and
                // case-sensitive.
                goodsClasses=goodsClasses.Where(p=>p.ClassName.Contains(key)).ToList();
            }
            // Newest classes come first. ParentID is carried along so a caller can rebuild the
            // class tree from the flat list.
            return goodsClasses.OrderByDescending(p => p.CreateTime).Select(p => new MPGoodsClassSelectDto()
            {
                Id = p.Id,
                ClassName = p.ClassName,
                ParentID=p.ParentID
            }).ToList();
        }

        /// <summary>
        /// 获取 上架商品
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MPShelfGoodsSelectDto> GetMPShelfGoodsPage(int page,int rows,out int total, string key="")
        {
            StringBuilder sbSql = new StringBuilder();
            // SalesVolume starts as a constant 0 and is filled in from order details further down.
            // Images falls back to an empty string when a goods item has no shelf-info row.
            sbSql.Append(" select g.Id,g.GoodsName,g.GoodsCode,g.Price,g.Specials,g.MeasureUnit,IFNULL(gi.GoodImage1,'') Images,0 SalesVolume ");
            sbSql.Append(" from tbl_goods g LEFT JOIN mp_mall_shelves_goods sg ON g.CompID=sg.CompID and g.Id = sg.GoodsID ");
            sbSql.Append(" LEFT JOIN mp_mall_shelves_goods_info gi ON g.CompID=gi.CompID and g.Id = gi.GoodsID ");
            // Because sg.ShelvesStatus=1 sits in the WHERE clause, goods with no shelf row are
            // dropped even though the join is a LEFT JOIN, so only shelved goods of types 1 or 2
            // are returned.
            sbSql.AppendFormat(" WHERE g.IsDelete=0 AND g.IsGift=0 AND g.IsWeighable=0 AND g.GoodsType IN (1,2) AND sg.ShelvesStatus=1");
            sbSql.AppendFormat(" AND g.CompID='{0}'", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The key is bound as the @key parameter. It matches an exact GoodsCode or
                // NameCode, a substring of GoodsName, or a secondary code.
                sbSql.Append(" and (g.GoodsCode=@key or g.NameCode=@key or g.GoodsName like CONCAT('%',@key,'%') ");
                // A secondary code is matched through a subquery with "in", so one secondary code
                // may map to more than one goods row.
                sbSql.Append(" or g.Id in (select GoodsID from tbl_goods_secondarycode where SecondaryCode=@key))");
            }
            sbSql.Append(" ORDER BY g.Id DESC");
            // Offset is (page-1)*rows, with page 0 treated like page 1. For example, page 3 with
            // 20 rows gives LIMIT 40,20, and page 0 or 1 gives LIMIT 0,20.
            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS on the outer select makes the second statement's FOUND_ROWS()
            // return the full match count regardless of LIMIT. GetPaged runs both statements and
            // reports that count through total.
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var shelfGoods = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPShelfGoodsSelectDto>(sql, out total, new { key = key });
            if (shelfGoods != null && shelfGoods.Any())
            {
                string goodsIds = string.Empty;
                StringBuilder sbGoodsIds = new StringBuilder();
                // Builds a quoted, comma-separated id list for the IN clause. For example, ids 7
                // and 9 become '7','9', and the last item gets no trailing comma.
                for(int i = 0; i < shelfGoods.Count; i++)
                {
                    if(i == shelfGoods.Count-1)
                    {
                        sbGoodsIds.AppendFormat("'{0}'",shelfGoods.ElementAt(i).Id);
                    }
                    else
                    {
                        sbGoodsIds.AppendFormat("'{0}',", shelfGoods.ElementAt(i).Id);
                    }
                }
                goodsIds = sbGoodsIds.ToString();
                // Fetches one row per order detail, not pre-aggregated, for the page's goods. The
                // orders must have RevokeState 0, IsResting 1 and a status in the listed set.
                // Quantities are summed per goods in the loop below.
                string goodsSQL = string.Format("SELECT od.GoodsID,IFNULL(od.Number,0) Number FROM tbl_order_detail od LEFT JOIN tbl_order_log o ON od.CompID=o.CompID AND od.OrderCode=o.BillCode WHERE od.CompID={0} AND o.RevokeState=0 AND o.IsResting=1 AND o.Status in(1,2,3,4,8) and od.GoodsID in({1})", _WorkContext.CompID, goodsIds);
                var goodsSalesVolume = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<MPGoodsSalesVolumeDto>(goodsSQL);
                if (goodsSalesVolume != null)
                {
                    foreach (var item in shelfGoods)
                    {
                        // Goods with no matching detail rows get Sum over an empty sequence, which
                        // is 0, so their SalesVolume stays 0.
                        var fGS = goodsSalesVolume.Where(p => p.GoodsID == item.Id);
                        if (fGS != null)
                        {
                            item.SalesVolume = fGS.Sum(p => p.Number);
                        }
                    }
                }
            }
            return shelfGoods;
        }

        /// <summary>
        /// 查询 优惠券列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MPCouponSelectDto> GetMPCouponPage(int page, int rows, out int total, string key = "")
        {
            total = 0;
            //获取当前日期转换成可比较的数值
            long newdate = Luck.Common.Extensions.DateTimeExtension.ToShortValue(DateTime.Now);
            // Keeps undeleted coupons of the company that are flagged for WeChat display.
            // ValidType 1, 3 and 4 pass unconditionally; ValidType 2 passes only while
            // ValidEndTime is at or after newdate.
            var query = _ConponInfoRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID&&p.IsDelete==0&&p.IsAllowWechatShow==1
                && (p.ValidType == 1 || p.ValidType == 3 || p.ValidType == 4 || (p.ValidType == 2 && p.ValidEndTime >= newdate)));
            // This emptiness check runs before the key filter, so a key that matches nothing still
            // reaches the count below and yields total 0 and an empty page.
            if (query == null || !query.Any())
            {
                return new List<MPCouponSelectDto>();
            }
            if(!string.IsNullOrWhiteSpace(key))
            {
                query=query.Where(p=>p.Title.Contains(key));
            }
            // The total counts filtered coupons before paging, so it can exceed the rows returned.
            total = query.Count();
            
            // Newest coupons first. For example, page 2 with 10 rows skips 10 and takes the next
            // 10.
            var tList= query.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            // DiscountGoodsCode is compared against goods Id. All codes on the page are loaded in
            // one query rather than one lookup per coupon.
            var goodsIds=tList.Where(p=>p.DiscountGoodsCode!=null&&p.DiscountGoodsCode!="").Select(p=>p.DiscountGoodsCode).ToArray();
            var goodsInfos = _GoodsInfoRepository.Get(p=>p.CompID==_WorkContext.CompID&&goodsIds.Contains(p.Id), null, true);
            var nlist=new List<MPCouponSelectDto>();
            foreach(var item in tList)
            {
                MPCouponSelectDto mPCouponSelect = new MPCouponSelectDto();
                mPCouponSelect.Id = item.Id;
                mPCouponSelect.Title = item.Title;
                mPCouponSelect.Category = item.Category;
                mPCouponSelect.UseType = item.UseType;
                mPCouponSelect.WithUseAmount = item.WithUseAmount;
                mPCouponSelect.ValidDays = item.ValidDays;
                mPCouponSelect.DiscountWay = item.DiscountWay;
                // For Category 2 the stored value is multiplied by 10 before RemoveZero, so 0.85
                // becomes 8.5. Other categories pass through RemoveZero unchanged. The same rule
                // applies to the start and end values on the next two lines.
                mPCouponSelect.DiscountValue = item.Category == 2 ? (item.DiscountValue * 10).RemoveZero() : item.DiscountValue.RemoveZero();
                mPCouponSelect.DiscountStartValue = item.Category == 2 ? (item.DiscountStartValue * 10).RemoveZero() : item.DiscountStartValue.RemoveZero();
                mPCouponSelect.DiscountEndValue = item.Category == 2 ? (item.DiscountEndValue * 10).RemoveZero() : item.DiscountEndValue.RemoveZero();
                mPCouponSelect.DiscountGoodsCode = item.DiscountGoodsCode;
                mPCouponSelect.ValidType = item.ValidType;
                mPCouponSelect.ValidStartTime = item.ValidStartTime;
                mPCouponSelect.ValidEndTime = item.ValidEndTime;
                mPCouponSelect.ReceiveMode = item.ReceiveMode;
                mPCouponSelect.ReceiveCost = item.ReceiveCost;
                mPCouponSelect.DiscountGoodsName = "";
                if(!string.IsNullOrEmpty(item.DiscountGoodsCode))
                {
                    // If the referenced goods is not found for this company, DiscountGoodsName
                    // stays the empty string set above.
                    var fG=goodsInfos.Find(p=>p.Id==item.DiscountGoodsCode);
                    if(fG!=null)
                    {
                        mPCouponSelect.DiscountGoodsName=fG.GoodsName;
                    }
                }
                nlist.Add(mPCouponSelect);
            }
            return nlist;
        }

        /// <summary>
        /// 查询 公告列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MPNoticeSelectDto> GetMPNoticePage(int page, int rows, out int total, string key = "")
        {
            total = 0;
            // Only undeleted notices of the current company are considered.
            var query = _MpNoticeRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID&&p.IsDelete==0);
            if (query == null || !query.Any())
            {
                return new List<MPNoticeSelectDto>();
            }
            if (!string.IsNullOrWhiteSpace(key))
            {
                query = query.Where(p => p.Title.Contains(key));
            }
            // The total counts after the key filter but before paging.
            total = query.Count();

            // Pinned notices (IsTop descending) come first, and within each group the newest
            // CreateTime leads.
            var tList = query.OrderByDescending(p=>p.IsTop).ThenByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            var nlist = new List<MPNoticeSelectDto>();
            foreach (var item in tList)
            {
                MPNoticeSelectDto mPNoticeSelect = new MPNoticeSelectDto();
                mPNoticeSelect.Id = item.Id;
                mPNoticeSelect.Title = item.Title;
                mPNoticeSelect.NoticeImg = item.NoticeImg;
                mPNoticeSelect.Content = item.Content;
                mPNoticeSelect.NoticeTime = item.NoticeTime;
                nlist.Add(mPNoticeSelect);
            }
            return nlist;
        }

        /// <summary>
        /// 获取 拼团活动列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MPGroupbuyingSelectDto> GetMPGroupbuyingPage(int page, int rows, out int total, string key = "")
        {
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" SELECT gb.Id,gb.ActivityName,gb.SpecsID,gb.GoodsID,gs.Images GoodsImage,gs.Price GoodsPrice,gb.Price,gb.GroupNumber, ");
            // GroupSaleNumber is a correlated subquery. It sums detail quantities of not-revoked,
            // IsResting 1 orders of OrderType 17 for the activity's GoodsID, with IFNULL turning
            // no rows into 0. Because it matches by goods rather than by spec, activities on the
            // same goods report the same figure.
            sbSql.Append(" (SELECT IFNULL(SUM(od.Number),0)  from tbl_order_detail od LEFT JOIN tbl_order_log o ON od.CompID=o.CompID and od.OrderCode=o.BillCode ");
            sbSql.AppendFormat(" where od.CompID={0} AND o.IsResting=1 AND o.RevokeState=0 AND o.OrderType=17 AND od.GoodsID=gb.GoodsID) GroupSaleNumber  ", _WorkContext.CompID);
            // GoodsImage and GoodsPrice start from the goods row; GoodsPrice may be overwritten by
            // a spec price below.
            sbSql.Append(" from mp_groupbuying_setting gb LEFT JOIN tbl_goods gs on gb.GoodsID = gs.Id  ");
            // Keeps activities with State 1 that are undeleted, whose GroupEndTime (compared as
            // ToLongValue of now) has not passed, and whose GroupNumber is greater than 1.
            sbSql.AppendFormat(" where gb.CompID={0} and gb.State = 1 and gb.IsDelete=0 and gb.GroupEndTime>={1} and gb.GroupNumber>1 ", _WorkContext.CompID, DateTimeExtension.ToLongValue(DateTime.Now));
            if (!string.IsNullOrWhiteSpace(key))
            {
                sbSql.Append(" and gb.ActivityName like CONCAT('%',@key,'%') ");
            }
            sbSql.Append(" ORDER BY gb.CreateTime DESC");
            // Same offset rule as the shelf goods query: page 0 or 1 starts at row 0.
            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var groupbuyings = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGroupbuyingSelectDto>(sql, out total, new { key = key });
            if (groupbuyings == null || !groupbuyings.Any())
            {
                return new List<MPGroupbuyingSelectDto>();
            }
            // All spec ids on the page are loaded in one query. Where an activity names a spec
            // that is found, its price replaces the goods price in GoodsPrice. Otherwise the goods
            // price is kept.
            var ids= groupbuyings.Where(p => !string.IsNullOrEmpty(p.SpecsID)).Select(p => p.SpecsID).ToArray();
            var groupSpecs=_GoodsSpecsRepository.Get(p=>ids.Contains(p.Id)&&p.CompID==_WorkContext.CompID, null, true);
            foreach (var item in groupbuyings)
            {
                if(!string.IsNullOrWhiteSpace(item.SpecsID))
                {
                    var group=groupSpecs.FirstOrDefault(p=>p.Id==item.SpecsID);
                    if(group!=null)
                    { 
                        item.GoodsPrice=group.Price;
                    }
                }
            }
            return groupbuyings;
        }

        /// <summary>
        /// 获取 超级充值活动列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<MPRechargeSelectDto> GetMPRechargePage(int page, int rows, out int total, string key = "")
        {
            StringBuilder sbSql = new StringBuilder();
            // Only enabled, undeleted tbl_activity rows with ActType 2 belonging to the current
            // company are listed.
            sbSql.Append(" SELECT Id,ActName,LimitUsedAmount,IsGiveMoney,GiveMoney from tbl_activity where ActType=2 and IsEnable=1 and IsDelete=0 ");
            // ValidType 2, 3 and 4 pass unconditionally. ValidType 1 passes only while
            // ValidEndTime is at or after now, in ToLongValue form.
            sbSql.AppendFormat(" and CompID={0} and (ValidType in (2,3,4) or (ValidType=1 and ValidEndTime>={1})) ", _WorkContext.CompID, DateTimeExtension.ToLongValue(DateTime.Now));
            if (!string.IsNullOrWhiteSpace(key))
            {
                sbSql.Append(" and ActName like CONCAT('%',@key,'%') ");
            }
            sbSql.Append(" ORDER BY CreateTime DESC");
            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";
            total = 0;
            var recharges = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPRechargeSelectDto>(sql, out total, new { key = key });
            // A null or empty result is turned into a new empty list, so callers never receive
            // null.
            if (recharges == null || !recharges.Any())
            {
                return new List<MPRechargeSelectDto>();
            }
            return recharges;
        }

        /// <summary>
        /// 获取 模版分类 列表
        /// </summary>
        /// <returns></returns>
        public List<MPTemplateClassDto> GetMPTemplateClassList()
        {
            // Classes are shared across companies and ordered by Sort, highest first.
            string sql = string.Format(" select Id,ClassName from tbl_v8_single_mp_template_class order by Sort desc ");
            var list = this._ServerDapperHelper.Instance.Get<MPTemplateClassDto>(sql);
            if (list == null || !list.Any())
            {
                return new List<MPTemplateClassDto>();
            }
            return list;
        }

        /// <summary>
        /// 获取 模版 列表
        /// </summary>
        /// <returns></returns>
        public List<MPTemplateDto> GetMPTemplatePage(int page, int rows, out int total,string classId="")
        {
            // The "where 1=1" base lets the optional ClassID filter be appended with a plain "
            // and".
            string sql = string.Format(" select Id,Name,TemplateUrl,ImgUrl,UseNum,PreviewUrl from tbl_v8_single_mp_template where 1=1 ");
            if (!string.IsNullOrWhiteSpace(classId))
            {
                sql += " and ClassID=@classId ";
            }
            sql += " order by Sort desc ";
            total = 0;
            List<MPTemplateDto> list;
            // The connection is opened only for this query and disposed when the using block ends.
            using (var conn = new MySqlConnection(DBConnectionStrings.WelrelixManageCenterReadConnStr))
            {
                list = conn.Query<MPTemplateDto>(sql, new { classId = classId }).ToList();
            }
            if (list == null || !list.Any())
            {
                return new List<MPTemplateDto>();
            }
            // Paging happens in memory after all matching rows are loaded, and total is the full
            // count. For example, 20 rows with page 2 and 8 rows per page return items 9 to 16.
            // Page 0 gives a negative Skip, which LINQ to Objects treats as 0.
            total=list.Count();
            return list.Skip((page - 1) * rows).Take(rows).ToList();
        }

        /// <summary>
        /// 使用模版
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson UseMPTemplate(string Id)
        {
            // Looks up the template by Id, bound as a parameter, on the manage-center read
            // database.
            string sql = " select Id,Name,TemplateUrl,ImgUrl,UseNum from tbl_v8_single_mp_template where Id=@Id ";
            MPTemplateDto mPTemplate;
            using (var conn = new MySqlConnection(DBConnectionStrings.WelrelixManageCenterReadConnStr))
            {
                mPTemplate = conn.Query<MPTemplateDto>(sql, new { Id = Id }).FirstOrDefault();
            }
            // A missing row or an empty Id returns status 0 with code 009905.
            if (mPTemplate == null || string.IsNullOrWhiteSpace(mPTemplate.Id))
            {
                return new ToResultJson(0, "009905", "模板信息不存在");
            }
            // The count is set to the value just read plus one, and it is written before the
            // download, so it rises even when fetching the file fails afterwards.
            _ServerWriteDapperHelper.Instance.Update(string.Format(" update tbl_v8_single_mp_template set UseNum={0} where Id='{1}' ", mPTemplate.UseNum + 1, mPTemplate.Id), null);
            string sImageDomain = Configs.AppSettingsValue("ImageDomain", "");
            // The file URL is the ImageDomain setting and TemplateUrl joined by a slash.
            var webHttpResponseTemplateContent = HttpWebResponseUtility.CreateGetHttpResponse(string.Format("{0}/{1}", sImageDomain,mPTemplate.TemplateUrl), null, null, null);
            if (webHttpResponseTemplateContent.StatusCode == System.Net.HttpStatusCode.OK)
            {
                // The body is decoded as UTF-8 and returned as TemplateData alongside the
                // ImageDomain setting, with status 1 and code 000000.
                System.IO.StreamReader myStreamReader = new System.IO.StreamReader(webHttpResponseTemplateContent.GetResponseStream(), System.Text.Encoding.UTF8);
                var string_data = myStreamReader.ReadToEnd();
                myStreamReader.Close();
                var templateResult = new { TemplateData = string_data, ImageDomain = Configs.AppSettingsValue("ImageDomain", "") };
                return new ToResultJson(1, "000000", "操作成功", templateResult);
            }
            // A non-OK HTTP status gives the same 009905 result as a missing template row.
            return new ToResultJson(0, "009905", "模板信息不存在");
        }

        /// <summary>
        /// 根据模版Url获取json解析为实体数据
        /// </summary>
        /// <returns></returns>
        public string FindMPTemplateData()
        {
            // The cache key combines CompID, CompCode and MShopID. Its value becomes the ver query
            // string, so a new cached value produces a different URL.
            var version = LuckCache.CacheInstance.StringGet(string.Format("MPHomeTemplate:{0}_{1}_{2}", _WorkContext.CompID,_WorkContext.CompCode,_WorkContext.MShopID));
            string sImageDomain = Configs.AppSettingsValue("ImageDomain", "");
            // For example, CompCode "ABC", CompID 12, MShopID 3 and version 5 give
            // {ImageDomain}/templates/abc/12_3.json?ver=5, with CompCode lowercased.
            string templateUrl = string.Format("{0}/templates/{1}/{2}.json?ver={3}", sImageDomain, _WorkContext.CompCode.ToLower(),_WorkContext.CompID+"_"+_WorkContext.MShopID, version);
            try
            {
                var webHttpResponseTemplateContent = HttpWebResponseUtility.CreateGetHttpResponse(templateUrl, null, null, null);
                if (webHttpResponseTemplateContent.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    System.IO.StreamReader myStreamReader = new System.IO.StreamReader(webHttpResponseTemplateContent.GetResponseStream(), System.Text.Encoding.UTF8);
                    var string_data = myStreamReader.ReadToEnd();
                    myStreamReader.Close();
                    return string_data;
                }
                return "";
            }
            catch (Exception)
            {
                // Any exception from the request or the read returns an empty string, the same as
                // a non-OK status, so callers cannot tell a failure from a missing file.
                return "";
            }
        }

    }
}
