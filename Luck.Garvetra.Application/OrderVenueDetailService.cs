/*
 * Gathers, for one in-use venue, its open booking detail, the member tied to it and the goods
 * ordered against each related detail row, and returns them as one result.
 * GetVenueMemberAndGoodsInfo drives the flow. It looks the venue up in the cached venue list and
 * calls GetOrderVenueDetailID for the detail whose EndTime is 0. It then calls
 * GetOrderVenueDetailList for every row linked to that detail and runs one goods query per row.
 * Raw SQL goes through Dapper helpers built in the constructor, and string inputs pass through
 * EscapeSql before they are formatted into the text.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Server.Application;
using Luck.Server.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Garvetra.Domain.IRepository;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Luck.Common.Extensions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 所属模块:订单领域服务
    /// 功能描述:OrderVenueDetail服务类
    /// </summary>
    public class OrderVenueDetailService : ServiceBase
    {
        private  readonly IOrderVenueDetailRepository _OrderVenueDetailRepository;

        #region 构造函数
        /// <summary>
        /// Runs on the work context's read connection string; _GarvetraDapperWriteHelper below runs
        /// on the main ConnectString, and GetOrderVenueDetailList queries through that one instead.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        private GarvetraDapperHelper _GarvetraDapperWriteHelper;
        public OrderVenueDetailService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _OrderVenueDetailRepository   = new OrderVenueDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper            = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraDapperWriteHelper       = new GarvetraDapperHelper(Luck.Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }
        #endregion

        /// <summary>
        /// Escapes a string with MySqlHelper.EscapeString so it can be placed inside a quoted SQL
        /// literal; a null input comes back as null and is then formatted as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        #region 获取指定Id场地信息
        public OrderVenueDetailIDDto GetOrderVenueDetailID(string Id)
        {
            // Only a detail for the current company whose EndTime is still 0 counts, so a finished
            // booking on the same venue is not returned.
            OrderVenueDetail orderVenueDetail = _OrderVenueDetailRepository.Find(p => p.CompID == _WorkContext.CompID &&  p.VenueID== Id && p.EndTime == 0);

            OrderVenueDetailIDDto  result = null;

            // With no match the method returns null, which GetVenueMemberAndGoodsInfo treats the
            // same as a record with a blank Id.
            if (orderVenueDetail!=null)
            {
                result = new OrderVenueDetailIDDto
                {
                    Id = orderVenueDetail.Id,
                    MemID= orderVenueDetail.MemID,
                };
            }

            return result;
        }
        #endregion


        #region 获取场地正在预定的场地信息
        public List<OrderVenueDetailPartDto> GetOrderVenueDetailList(string Id)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append(@" select ovd.Id,ovd.MemID,ovd.MainID,ovd.StartTime,ovd.EndTime,v.Id VenueID,v.VenueName,vtr.Price,vtr.Specials,");
            sql.Append("  v.VenueStatus,ovd.ChargesType,ovd.HaveTime,ovd.IsPay,ovd.OtherMainID,ovd.CostPrice,ovd.CostMemPrice,ovd.BillingTime,ovd.OrderVenueId,ovd.IsOverTime  ");
            sql.Append(@" from tbl_order_venue_detail ovd LEFT JOIN tbl_venue v on ovd.VenueID=v.Id and ovd.CompID=v.CompID ");
            sql.Append(" LEFT JOIN tbl_venue_time_rule vtr on v.RuleID=vtr.Id and v.CompID=vtr.CompID ");
            // The one Id is compared against three columns, so rows that point to it as MainID,
            // OtherMainID or OrderVenueId are all returned. For example, Id "A1" matches a row
            // with MainID "A1" and also a row whose OtherMainID is "A1".
            sql.AppendFormat("  where ovd.CompID={0}  AND  (ovd.MainID='{1}' OR ovd.OtherMainID='{1}' OR ovd.OrderVenueId='{1}')", _WorkContext.CompID, EscapeSql(Id));

            // Uses the write-connection helper, unlike the member and goods queries, which use the
            // read helper.
            return _GarvetraDapperWriteHelper.Instance.Get<OrderVenueDetailPartDto>(sql.ToString()).ToList();
        }
        #endregion


        #region 查询账户会员信息和商品信息
        public ToResultJson GetVenueMemberAndGoodsInfo(string Id)
        {
            // The venue comes from VenueInfoService's cache, not the database, and rows with
            // IsDelete set are skipped.
            VenueInfo venueInfo = new VenueInfoService(_WorkContext).GetCacheList().Find(p => p.Id == Id && p.IsDelete == 0);

            if (venueInfo == null || string.IsNullOrWhiteSpace(venueInfo.Id))
            {
                // The three early exits each return status 0 with their own code, in this order:
                // venue not found, venue status not inUse, no open detail on the venue.
                return new ToResultJson(0, "260202");
            }

            if (venueInfo.VenueStatus != (int)VenueTypeEnum.inUse)
            {
                return new ToResultJson(0, "260207");
            }

            OrderVenueDetailIDDto orderVenueDetailIDDto = GetOrderVenueDetailID(venueInfo.Id);

            if (orderVenueDetailIDDto == null || string.IsNullOrWhiteSpace(orderVenueDetailIDDto.Id))
            {
                return new ToResultJson(0, "260208");
            }

            // Starts as an empty DTO rather than null, so a booking without a member still returns
            // a member object in the result.
            MemberQuickOutDto memberQuickOutDto = new MemberQuickOutDto();

            if (!string.IsNullOrWhiteSpace(orderVenueDetailIDDto.MemID))
            {
                StringBuilder memberSQL = new StringBuilder();
                memberSQL.Append(@" select mc.Id,mc.CardID,mc.CardName,mc.Mobile,ma.Money,ma.Point,ml.Id as LevelID,ml.LevelName,IFNULL(mc.Avatar,'') as Avatar,ma.RemainingCount,ml.DiscountPercent,ml.ClassDiscountRules,ml.PointPercent,mc.State  ");
                memberSQL.Append(@" from tbl_member_card mc LEFT JOIN tbl_member_account ma on mc.Id=ma.MemID and mc.CompID=ma.CompID ");
                memberSQL.Append(" INNER JOIN tbl_member_level ml on mc.LevelID=ml.Id and mc.CompID=ml.CompID ");
                // Besides matching the member Id, the query drops deleted cards, cards whose
                // CardID is '0000' and cards with an empty LevelID; the INNER JOIN also drops
                // cards whose level row is missing.
                memberSQL.AppendFormat("  where mc.IsDelete=0 and mc.CardID <> '0000' and mc.LevelID != '' and mc.CompID={0} and mc.Id='{1}'  ", _WorkContext.CompID, EscapeSql(orderVenueDetailIDDto.MemID));

                memberQuickOutDto = _GarvetraDapperHelper.Instance.Single<MemberQuickOutDto>(memberSQL.ToString());
            }

            // The open detail's own Id is the key, so the list holds that detail and every row
            // linked to it through one of the three id columns.
            List<OrderVenueDetailPartDto> orderVenueDetailPartList = GetOrderVenueDetailList(orderVenueDetailIDDto.Id);

            foreach (var item in orderVenueDetailPartList)
            {
                StringBuilder orderDetailSQL = new StringBuilder();
                orderDetailSQL.Append(@" select g.Id,g.GoodsType,g.GoodsCode,g.GoodsName,g.Price,g.Specials,g.Images,g.IsPoint,g.PointType,g.MinDiscount,g.IsDiscount ");
                orderDetailSQL.Append(" from tbl_goods g LEFT JOIN tbl_order_detail od ON od.GoodsID=g.Id and od.CompID=g.CompID ");
                // One query runs per detail row. Because the WHERE clause tests
                // od.IndustryObjectID, only goods that have an order detail row for this item are
                // kept, despite the LEFT JOIN.
                orderDetailSQL.AppendFormat("  where g.CompID={0} and g.IsDelete=0 and od.IndustryObjectID='{1}' ", _WorkContext.CompID, EscapeSql(item.Id));

                item.VenueGoodsList = _GarvetraDapperHelper.Instance.Get<VenueGoodsDto>(orderDetailSQL.ToString()).ToList();
            }

            // The anonymous object's property names, memberQuickOutDto and
            // orderVenueDetailPartList, become the keys of the data payload when serialized.
            return new ToResultJson
            {
                status = 1,
                data = new { memberQuickOutDto, orderVenueDetailPartList }
            };
        }

        #endregion
    }
}
