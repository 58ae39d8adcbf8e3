using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 快速扣次 (by member id): one time of the goods taken off the member's count card, as an
        /// order of its own type (DeductFixedCount) with one count-card line and nothing paid; the
        /// staff named gets the line's commission.
        /// </summary>
        public ToResultJson SaveDeductFixedCountOrder(DeductFixedCountBillDto inputDto)
        {
            var staffs = new List<OrderStaffCommissionDto>();
            if (!string.IsNullOrWhiteSpace(inputDto.StaffId))
            {
                staffs.Add(new OrderStaffCommissionDto { StaffId = inputDto.StaffId });
            }
            return SaveCountCardDeduct(inputDto.MemID, inputDto.GoodsID, staffs, inputDto.Source, inputDto.APIVersionNumber);
        }

        /// <summary>
        /// 快速扣次 (by card number): as SaveDeductFixedCountOrder, for the member whose card number
        /// is given; with the security password on, the member's password must match.
        /// </summary>
        public ToResultJson SaveSpeedCountOrder(SpeedCountDto inputDto)
        {
            string memberId;
            var checkedCard = ConsumeOrderCheckMemberByCardID(inputDto.CardID, out memberId);
            if (checkedCard.status != 1)
            {
                return checkedCard;
            }
            if (SysArguments.IsEnableSecurityPwd == 1)
            {
                var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memberId);
                if (SecureHelper.MD5(inputDto.MemberPwd ?? "") != member.PassWord)
                {
                    return new ToResultJson(0, "300045");
                }
            }
            return SaveCountCardDeduct(memberId, inputDto.GoodsID, inputDto.Staffs, inputDto.Source, inputDto.APIVersionNumber);
        }

        /// <summary>
        /// The member (not the guest card) whose card number this is; memberId is left empty for
        /// an empty or unknown number.
        /// </summary>
        public ToResultJson ConsumeOrderCheckMemberByCardID(string cardId, out string memberId)
        {
            memberId = "";
            if (string.IsNullOrWhiteSpace(cardId))
            {
                return new ToResultJson(0, "300001");
            }
            var card = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == cardId && p.CardID != "0000");
            if (card == null)
            {
                return new ToResultJson(0, "300001");
            }
            memberId = card.Id;
            return new ToResultJson(1, "000000");
        }

        /// <summary>
        /// The count card a deduction of this goods uses: one of the member's cards of the goods still
        /// in date with a time left (or unlimited), the one that runs out first.
        /// </summary>
        private MemberCountCard FindDeductCountCard(string memId, string goodsId, long today)
        {
            return _MemberCountCardRepository.Get(p => p.CompID == _WorkContext.CompID && p.MemID == memId && p.GoodsID == goodsId && p.IsDelete == 0
                    && (p.PassDate == 0 || p.PassDate >= today) && (p.IsLimit != 1 || p.Number >= 1))
                .ToList()
                .OrderBy(p => p.PassDate == 0 ? long.MaxValue : p.PassDate)
                .ThenBy(p => p.IsLimit == 1 ? p.Number : decimal.MaxValue)
                .FirstOrDefault();
        }

        private ToResultJson SaveCountCardDeduct(string memId, string goodsId, List<OrderStaffCommissionDto> staffs, int source, int apiVersion)
        {
            if (string.IsNullOrWhiteSpace(memId))
            {
                return new ToResultJson(0, "300001");
            }
            var card = string.IsNullOrWhiteSpace(goodsId) ? null : FindDeductCountCard(memId, goodsId, DateTime.Now.ToLongValue() / 1000000);
            if (card == null)
            {
                return new ToResultJson(0, "300046");
            }
            var bill = new ConsumeBillBaseDto { Payments = new List<OrderPaymentDto>(), Staffs = staffs ?? new List<OrderStaffCommissionDto>() };
            ConsumeSave s;
            var refused = BeginConsumeSave(new ConsumeOrderInputDto { MemID = memId, Source = source }, bill, null, null,
                (int)OrderTypeEnum.DeductFixedCount, BillTypeEnum.OrderLog, 0, out s);
            if (refused != null)
            {
                return refused;
            }
            var countCardUseIds = new List<string>();
            try
            {
                var line = new ConsumeOrderDetailInputDto
                {
                    GoodsID = card.GoodsID,
                    GoodsCode = card.GoodsCode,
                    GoodsName = card.GoodsName,
                    GoodsType = (int)OrderDetailGoodsTypeEnum.CountCard,
                    MemberCountCardID = card.Id,
                    Number = 1
                };
                refused = AddConsumeDetails(s, new List<ConsumeOrderDetailInputDto> { line }, ref countCardUseIds)
                    ?? PayConsumeOrder(s);
                return refused ?? EndConsumeSave(s, apiVersion, null);
            }
            finally
            {
                foreach (var id in countCardUseIds)
                {
                    LuckCache.CacheInstance.StringDeleteNE(string.Format("MemberCountCardID:{0}:{1}", _WorkContext.CompCode, id));
                }
            }
        }

        /// <summary>
        /// 计次卡抵扣记录: the count deductions (DeductFixedCount orders), newest first (or by the
        /// field asked), by card number, mobile or name and time; total gets the count.
        /// </summary>
        public List<DeductFixedCountOrderOutputDto> GetDeductFixedCountOrderByPaged(int page, int rows, DeductFixedCountFilterDto filter, ref int total, string sort, bool isAsc)
        {
            filter = filter ?? new DeductFixedCountFilterDto();
            return GetDeductFixedOrders((int)OrderTypeEnum.DeductFixedCount, filter.CardCode, filter.OptMinTime, filter.OptMaxTime, null, page, rows, sort, isAsc, out total);
        }

        /// <summary>
        /// 计次计时消费/储值消费记录: today's fixed deductions of this shop of the given order type
        /// (DeductTypeEnum: 4 fixed money, 5 fixed count), newest first.
        /// </summary>
        public List<DeductFixedCountOrderOutputDto> GetDeductFixedList(int deductType)
        {
            int total;
            long today = DateTime.Now.ToLongValue() / 1000000 * 1000000;
            return GetDeductFixedOrders(deductType, null, today, 0, _WorkContext.ShopID, 1, 100, "CreateTime", false, out total);
        }

        private List<DeductFixedCountOrderOutputDto> GetDeductFixedOrders(int orderType, string cardCode, long minTime, long maxTime, string shopId,
            int page, int rows, string sort, bool isAsc, out int total)
        {
            var where = new StringBuilder(" WHERE a.CompID=@CompID AND a.IsResting=1 AND a.OrderType=@OrderType");
            var args = new DynamicParameters();
            args.Add("CompID", _WorkContext.CompID);
            args.Add("OrderType", orderType);
            if (!string.IsNullOrWhiteSpace(cardCode)) { where.Append(" AND (b.CardID=@CardCode OR b.Mobile=@CardCode OR b.CardName=@CardCode)"); args.Add("CardCode", cardCode.Trim()); }
            if (minTime > 0) { where.Append(" AND a.CreateTime>=@OptMin"); args.Add("OptMin", minTime); }
            if (maxTime > 0) { where.Append(" AND a.CreateTime<=@OptMax"); args.Add("OptMax", maxTime); }
            if (!string.IsNullOrWhiteSpace(shopId)) { where.Append(" AND a.ShopID=@ShopID"); args.Add("ShopID", shopId); }
            var sortable = new[] { "CreateTime", "TotalMoney", "DiscountMoney", "BillCode" };
            var orderBy = (sortable.Contains(sort) ? sort : "CreateTime") + (isAsc ? " ASC" : " DESC");
            args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            args.Add("Rows", rows);
            string from = @" FROM tbl_order_log a
                LEFT JOIN tbl_member_card b ON a.MemID=b.Id AND a.CompID=b.CompID
                LEFT JOIN tbl_user c ON a.CreateUid=c.Id AND a.CompID=c.CompID
                LEFT JOIN tbl_shop s ON a.ShopID=s.Id AND a.CompID=s.CompID" + where;
            string sql = @"SELECT a.Id,a.Id OrderID,a.BillCode,a.OrderType,a.MemID,a.TotalMoney,a.DiscountMoney,a.TotalPoint,a.Remark,a.CreateTime,a.RevokeState,
                a.DiscountMoney-a.ActivityAmount-a.CouponAmount-a.ZeroAmount-a.SingleAmount ActualPayAmount,
                b.CardID,b.CardName,b.Mobile,b.Avatar,b.PlateNumber,c.UserName,s.ShopName,
                (SELECT GROUP_CONCAT(d.GoodsName) FROM tbl_order_detail d WHERE d.CompID=a.CompID AND d.OrderID=a.Id) GoodsName"
                + from + " ORDER BY a." + orderBy + " LIMIT @Skip,@Rows; SELECT COUNT(1)" + from + ";";
            return _GarvetraDapperHelper.Instance.GetPaged<DeductFixedCountOrderOutputDto>(sql, out total, args);
        }
    }
}
