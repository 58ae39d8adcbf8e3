/*
 * Creates, lists, shows, revokes and reprints points-for-gift orders. RedeemGift checks the
 * member, the account, every line and the points total, and only then hands the detail lines, the
 * stock changes, the points deduction and the order to the repositories. It commits all of them
 * once through the unit of work, and notifications run only after that commit succeeds.
 * RevokeRedeemOrder reverses one order through the bill code that its points log and stock logs
 * share, and commits the same way. The list, detail and reprint reads are all scoped to the
 * company and to the RedeemGift order type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 礼品兑换: gifts (goods) taken for the member's points. The redeem order is a sales order of
    /// type RedeemGift whose amounts are points: each line is priced at its goods' exchange points
    /// (DiscountPrice), the order's TotalMoney and DiscountMoney are the points taken.
    /// </summary>
    public partial class OrderLogService
    {
        /// <summary>
        /// 提交兑换礼品单: the member (not the guest card, not locked, not expired; its password
        /// when the company asks for one) gives the exchange points of each gift line; a physical
        /// gift leaves the shop's stock (short stock refused unless negative stock is allowed).
        /// Points short of the total are refused. The answer is the order's ticket (or its summary
        /// for a client of API version 1 or more); extend holds the bill code.
        /// </summary>
        public ToResultJson RedeemGift(RedeemGiftBillDto inputDto)
        {
            // A missing DTO, order or line list, or an empty one, is refused with the same code
            // used later for a non-positive quantity.
            if (inputDto == null || inputDto.Order == null || inputDto.Details == null || !inputDto.Details.Any())
            {
                return new ToResultJson(0, "300049");
            }
            var memId = inputDto.Order.MemID;
            // A blank member id skips the lookup entirely. Deleted cards are not found, so they
            // get the same "no member" answer as an unknown id.
            var member = string.IsNullOrWhiteSpace(memId) ? null : _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == memId);
            if (member == null)
            {
                return new ToResultJson(0, "300001");
            }
            if (member.CardID == "0000")
            {
                return new ToResultJson(0, "300039");
            }
            if (member.State == 1)
            {
                return new ToResultJson(0, "300031");
            }
            long now = DateTime.Now.ToLongValue();
            // PassDate 0 means no expiry. Otherwise it is compared with now after its last six
            // digits are dropped by dividing by 1000000.
            if (member.PassDate != 0 && member.PassDate < now / 1000000)
            {
                return new ToResultJson(0, "300137");
            }
            // The MD5 of the given password, or of "" when it is null, must equal the stored
            // PassWord. This is checked only when the company setting is 1.
            if (SysArguments.IsEnableSecurityPwd == 1 && SecureHelper.MD5(inputDto.Order.MemberPwd ?? "") != member.PassWord)
            {
                return new ToResultJson(0, "300045");
            }
            var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (account == null)
            {
                return new ToResultJson(0, "300002");
            }

            var model = new OrderLog
            {
                Id = IdWorker.Current.nextId(),
                CompID = _WorkContext.CompID,
                ShopID = _WorkContext.ShopID,
                MemID = member.Id,
                OrderType = (int)OrderTypeEnum.RedeemGift,
                IsResting = OrderLog.IsRestingEnum.无,
                Status = (int)OrderStatusEnum.Completed,
                LogisticsWay = inputDto.Order.LogisticsWay == 0 ? 1 : inputDto.Order.LogisticsWay,
                Source = inputDto.Order.Source,
                OpenID = inputDto.Order.OpenID,
                Remark = inputDto.Order.Remark,
                PlateNumber = member.PlateNumber
            };
            model.Create(_WorkContext.User);
            model.CreateTime = now;
            // The bill code is made from model.Id, so it must follow the Id assignment. It must
            // also come before the line loop, because each line copies it into OrderCode.
            model.BillCode = SingleNumGenerator.AutoGenerateBillCode(model.Id, BillTypeEnum.Exchange);

            var details = new List<OrderDetail>();
            foreach (var item in inputDto.Details)
            {
                var goodsId = item.GoodsID;
                // Deleted goods are refused. A bad line returns before any repository write in
                // this method, so nothing is registered yet.
                var goods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodsId && p.IsDelete == 0);
                if (goods == null)
                {
                    return new ToResultJson(0, "300061");
                }
                if (item.Number <= 0)
                {
                    return new ToResultJson(0, "300049");
                }
                var detail = new OrderDetail
                {
                    Id = IdWorker.Current.nextId(),
                    CompID = model.CompID,
                    OrderID = model.Id,
                    OrderCode = model.BillCode,
                    GoodsID = goods.Id,
                    GoodsType = item.GoodsType == 0 ? goods.GoodsType : item.GoodsType,
                    GoodsCode = goods.GoodsCode,
                    GoodsName = goods.GoodsName,
                    Price = goods.Price,
                    PurchasePrice = goods.XPrice,
                    DiscountPrice = goods.ExchangePoint,
                    Number = item.Number,
                    RefundableQty = item.Number,
                    TotalMoney = goods.ExchangePoint * item.Number,
                    IsPoint = goods.IsPoint,
                    PointPercent = goods.PointType,
                    Unit = goods.MeasureUnit,
                    IsWriteOff = 1,
                    Staff = "[]"
                };
                detail.Create(_WorkContext.User);
                detail.CreateTime = now;
                details.Add(detail);
            }
            // All lines are summed before any stock is touched. Lines of 150 and 40 points need
            // 190, so a balance of 180 is refused.
            decimal points = details.Sum(p => p.TotalMoney);
            if (points > account.Point)
            {
                return new ToResultJson(0, "300034");
            }
            foreach (var detail in details)
            {
                // Only Ordinary goods go through TakeGiftStock. A non-null result is a refusal,
                // which is returned as it stands before the commit further down is reached.
                var stocked = detail.GoodsType == (int)OrderDetailGoodsTypeEnum.Ordinary ? TakeGiftStock(model, detail) : null;
                if (stocked != null)
                {
                    return stocked;
                }
                _OrderDetailRepository.Create(detail);
            }
            model.TotalMoney = points;
            model.DiscountMoney = points;
            model.TotalNum = details.Sum(p => p.Number);
            // Points are passed as a negative change. CurrentMoney and CurrentPoint are read after
            // this call, so they hold the account as the call leaves it.
            UpdateMemberPoint(model, account, PointChangeTypeEnum.RedeemGift, 0 - points, I18n.T("会员礼品兑换扣减积分"));
            model.CurrentMoney = account.Money;
            model.CurrentPoint = account.Point;
            _MemberAccountRepository.Update(account);
            _OrderLogRepository.Create(model);
            // The action log is written with the commit result either way. Only a successful
            // commit goes on to clear the cache and notify.
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Add, I18n.T("礼品兑换"), "", (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            RemoveCacheList();
            // The SMS and card-package updates run after the commit. A failure is only logged, so
            // the redeem still answers success.
            try
            {
                if (!string.IsNullOrEmpty(member.Mobile) && member.Mobile.IsMobile() && SysArguments.IsSystemSMS == 1)
                {
                    SMSSend(model, member, account, "HYLPDHTZ");
                }
                UpdateCardPackagePoint(model, member, account);
            }
            catch (Exception ex)
            {
                LoggerHelper.Error(string.Format("礼品兑换通知发送失败：{0}", model.BillCode), ex);
            }
            var result = new ToResultJson(1, "000000") { extend = model.BillCode };
            // A client with an API version above 0 gets a summary with an empty payments list,
            // since the order is paid in points. Older clients get the ticket.
            result.data = inputDto.APIVersionNumber > 0
                ? (object)new ConsumeResultDto { OrderID = model.Id, BillCode = model.BillCode, OrderType = model.OrderType, CreateTime = model.CreateTime, TotalMoney = model.TotalMoney, Payments = new List<OrderPaymentPrintOutputDto>(), APIVersionNumber = inputDto.APIVersionNumber }
                : CreateTicketMsg(model);
            return result;
        }

        /// <summary>
        /// A physical gift out of the shop's stock, with its stock log (GiftExchangeOut).
        /// </summary>
        private ToResultJson TakeGiftStock(OrderLog model, OrderDetail detail)
        {
            // Returns null on success, or the refusal to pass back to RedeemGift.
            var goodsId = detail.GoodsID;
            var shopId = model.ShopID;
            var stock = _GoodsStockRepository.Single(p => p.CompID == _WorkContext.CompID && p.GoodsID == goodsId && p.ShopID == shopId);
            bool allowNegative = SysArguments.IsAallowNegativeInventory == 1;
            // A missing stock row counts as short. With negative stock allowed, both cases go on.
            if ((stock == null || stock.StockNum < detail.Number) && !allowNegative)
            {
                return new ToResultJson(0, "330007", string.Format(I18n.T("商品[{0}]库存不足"), detail.GoodsName));
            }
            if (stock == null)
            {
                // A missing row is created with 0 stock. The log then records, for 3 gifts, an old
                // quantity of 0 and a new one of -3.
                stock = new GoodsStock { Id = IdWorker.Current.nextId(), GoodsID = goodsId, GoodsCode = detail.GoodsCode, GoodsName = detail.GoodsName, ShopID = shopId, StockNum = 0 };
                stock.Create(_WorkContext.User);
                _GoodsStockRepository.Create(stock);
            }
            else
            {
                _GoodsStockRepository.Update(stock);
            }
            var log = new GoodsStockChangeLog
            {
                Id = IdWorker.Current.nextId(),
                BillCode = model.BillCode,
                BatchCode = "0",
                ActionType = (int)StockChangeTypeEnum.GiftExchangeOut,
                GoodsID = goodsId,
                GoodsCode = detail.GoodsCode,
                GoodsName = detail.GoodsName,
                OldQty = stock.StockNum,
                ChangeQty = detail.Number,
                NewQty = stock.StockNum - detail.Number,
                ShopID = shopId,
                ChangeShopID = shopId,
                Remark = I18n.T("礼品兑换出库")
            };
            // The stock row takes the log's new quantity, so the two always agree. For example, 5
            // in stock and 2 taken gives 5 to 3.
            stock.StockNum = log.NewQty;
            log.Create(_WorkContext.User);
            _GoodsStockChangeLogRepository.Create(log);
            return null;
        }

        /// <summary>
        /// 礼品兑换单列表: the company's redeem orders, newest first, filtered by time between, bill
        /// code, card number (or mobile), points between, remark, operator, shop and revoke state
        /// (1 standing, 2 revoked); total gets the count of the whole filter.
        /// </summary>
        public List<RedeemGiftOutputDto> GetRedeemOrderByPaged(int page, int rows, out int total, RedeemGiftFilterDto filter)
        {
            // Company and RedeemGift type are fixed conditions. Every optional condition below
            // adds its own parameter to args.
            var where = new StringBuilder(" WHERE a.CompID=@CompID AND a.OrderType=@OrderType");
            var args = new DynamicParameters();
            args.Add("CompID", _WorkContext.CompID);
            args.Add("OrderType", (int)OrderTypeEnum.RedeemGift);
            if (filter.BTime > 0) { where.Append(" AND a.CreateTime>=@BTime"); args.Add("BTime", filter.BTime); }
            if (filter.ETime > 0) { where.Append(" AND a.CreateTime<=@ETime"); args.Add("ETime", filter.ETime); }
            // The bill code and remark match anywhere in the text through surrounding % signs.
            if (!string.IsNullOrWhiteSpace(filter.BillCode)) { where.Append(" AND a.BillCode LIKE @BillCode"); args.Add("BillCode", "%" + filter.BillCode.Trim() + "%"); }
            // One value is tried against both the card number and the mobile.
            if (!string.IsNullOrWhiteSpace(filter.CardID)) { where.Append(" AND (b.CardID=@CardID OR b.Mobile=@CardID)"); args.Add("CardID", filter.CardID.Trim()); }
            // The points range filters on TotalMoney, where a redeem order keeps its points.
            if (filter.TotalPoint_Start.HasValue) { where.Append(" AND a.TotalMoney>=@PointStart"); args.Add("PointStart", filter.TotalPoint_Start.Value); }
            if (filter.TotalPoint_End.HasValue) { where.Append(" AND a.TotalMoney<=@PointEnd"); args.Add("PointEnd", filter.TotalPoint_End.Value); }
            if (!string.IsNullOrWhiteSpace(filter.Remark)) { where.Append(" AND a.Remark LIKE @Remark"); args.Add("Remark", "%" + filter.Remark.Trim() + "%"); }
            if (!string.IsNullOrWhiteSpace(filter.UserID)) { where.Append(" AND a.CreateUid=@UserID"); args.Add("UserID", filter.UserID); }
            if (!string.IsNullOrWhiteSpace(filter.ShopID)) { where.Append(" AND a.ShopID=@ShopID"); args.Add("ShopID", filter.ShopID); }
            // The list's states map onto the column: 2 becomes 1 (revoked) and 1 becomes 0. Any
            // other value adds no condition.
            if (filter.RevokeState == 1 || filter.RevokeState == 2) { where.Append(" AND a.RevokeState=@RevokeState"); args.Add("RevokeState", filter.RevokeState == 2 ? 1 : 0); }
            // Rows to skip: page 3 of 20 rows skips 40. Page 0 or below is treated as page 1.
            args.Add("Skip", (page <= 0 ? 0 : page - 1) * rows);
            args.Add("Rows", rows);
            // The WHERE is part of the shared FROM text, so the page query and the count below
            // filter the same way.
            string from = @" FROM tbl_order_log a
                LEFT JOIN tbl_member_card b ON a.MemID=b.Id AND a.CompID=b.CompID
                LEFT JOIN tbl_user c ON a.CreateUid=c.Id AND a.CompID=c.CompID
                LEFT JOIN tbl_shop s ON a.ShopID=s.Id AND a.CompID=s.CompID" + where;
            // Two statements are sent. The second counts the same FROM and WHERE without LIMIT,
            // for total.
            string sql = @"SELECT a.Id,a.BillCode,a.OrderType,a.CreateTime,b.CardID,b.CardName,b.Avatar,b.Mobile,a.TotalMoney,c.UserName,s.ShopName,a.Remark,a.TotalNum"
                + from + " ORDER BY a.CreateTime DESC LIMIT @Skip,@Rows; SELECT COUNT(1)" + from + ";";
            return _GarvetraDapperHelper.Instance.GetPaged<RedeemGiftOutputDto>(sql, out total, args);
        }

        /// <summary>
        /// 兑换单详情: a redeem order of the company with its member, operator, shop, revoke and
        /// gift lines; null when there is none.
        /// </summary>
        public RedeemGiftOrderDetailOutputDto GetRedeemOrderByDetail(string orderId)
        {
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.OrderType == (int)OrderTypeEnum.RedeemGift);
            if (model == null)
            {
                return null;
            }
            var order = new RedeemGiftOrderDetailOrderOutputDto();
            order.InjectFrom(model);
            // The stored flag 1 is shown as 2 (revoked), and anything else as 1, matching the list
            // filter's numbering.
            order.RevokeState = model.RevokeState == 1 ? 2 : 1;
            var memId = model.MemID;
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            if (member != null)
            {
                order.CardID = member.CardID;
                order.CardName = member.CardName;
                order.Mobile = member.Mobile;
                order.Avatar = member.Avatar;
                var levelId = member.LevelID;
                var level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == levelId);
                order.LevelName = level == null ? "" : level.LevelName;
            }
            // Every user is loaded once to name both the creator and the reverser. An unknown id
            // leaves that name null.
            var masters = new MasterService(_WorkContext).GetAll(true);
            order.UserName = masters.Where(p => p.Id == model.CreateUid).Select(p => p.UserName).FirstOrDefault();
            order.RevokeUserName = masters.Where(p => p.Id == model.RevokeUid).Select(p => p.UserName).FirstOrDefault();
            var shop = new ShopInfoService(_WorkContext).GetInfoById(model.ShopID);
            order.ShopName = shop == null ? "" : shop.ShopName;
            var lines = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId).ToList();
            var goodsIds = lines.Select(p => p.GoodsID).ToList();
            // The goods are read without a delete condition, so deleted gifts still give their
            // images. A gift with no goods row gets null Images.
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id)).ToList();
            return new RedeemGiftOrderDetailOutputDto
            {
                Order = order,
                Details = lines.Select(p => new RedeemGiftOrderDetailOrderListOutputDto
                {
                    GoodsType = p.GoodsType,
                    GoodsID = p.GoodsID,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    DiscountPrice = p.DiscountPrice,
                    Number = p.Number,
                    TotalMoney = p.TotalMoney,
                    Images = goods.Where(g => g.Id == p.GoodsID).Select(g => g.Images).FirstOrDefault()
                }).ToList()
            };
        }

        /// <summary>
        /// 撤销兑换礼品: the points the redeem order took go back to the member (a points log of
        /// type RedeemGiftRevoke), its physical gifts go back into stock, and the order is marked
        /// revoked. The revoke password is asked when the company sets one.
        /// </summary>
        public ToResultJson RevokeRedeemOrder(RedeemGiftRevokeDto inputDto)
        {
            // The given password is compared with the decrypted company setting, and only when the
            // setting is 1.
            if (SysArguments.IsEnableRevokePwd == 1 && inputDto.RevokePwd != SecureHelper.Decrypt(SysArguments.RevokePwd))
            {
                return new ToResultJson(0, "300018");
            }
            var orderId = inputDto.OrderID;
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.OrderType == (int)OrderTypeEnum.RedeemGift);
            if (model == null)
            {
                return new ToResultJson(0, "300901");
            }
            // An order already revoked is refused, so its points and stock cannot go back twice.
            if (model.RevokeState == 1)
            {
                return new ToResultJson(0, "300903");
            }
            var memId = model.MemID;
            var member = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == memId);
            var account = _MemberAccountRepository.Single(p => p.CompID == _WorkContext.CompID && p.MemID == memId);
            if (member == null || account == null)
            {
                return new ToResultJson(0, "300001");
            }
            var billCode = model.BillCode;
            // The points come from this bill's RedeemGift points logs rather than the order total.
            // They go back below as 0 - taken, so if the log holds -190, the call gets +190.
            decimal taken = _PointLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.BillCode == billCode && p.MemID == memId && p.PointType == (int)PointChangeTypeEnum.RedeemGift)
                .Sum(p => p.ChangePoint);
            model.RevokeState = 1;
            model.RevokeUid = _WorkContext.UID;
            model.RevokeTime = DateTime.Now.ToLongValue();
            model.RevokeRemark = inputDto.Remark;
            UpdateMemberPoint(model, account, PointChangeTypeEnum.RedeemGiftRevoke, 0 - taken, I18n.T("礼品兑换撤单增加积分"));
            // Stock goes back by the bill code's GiftExchangeOut logs, so only physical gifts that
            // left stock return.
            ReturnStockOut(billCode, StockChangeTypeEnum.GiftExchangeOut, I18n.T("礼品兑换撤单入库"));
            _MemberAccountRepository.Update(account);
            _OrderLogRepository.Update(model);
            int status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Revoke, I18n.T("礼品兑换撤单"), "", (byte)status);
            if (status != 1)
            {
                return new ToResultJson(0, "009902");
            }
            RemoveCacheList();
            UpdateCardPackagePoint(model, member, account);
            return new ToResultJson(1, "000000") { extend = model.BillCode };
        }

        /// <summary>
        /// 兑换礼品重新打印: the ticket of a redeem order of the company.
        /// </summary>
        public ToResultJson RedeemOrderRePrint(string orderId)
        {
            // There is no revoke check, so a revoked order can still be reprinted.
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == orderId && p.OrderType == (int)OrderTypeEnum.RedeemGift);
            if (model == null)
            {
                return new ToResultJson(0, "300901");
            }
            return new ToResultJson(1, "000000", "", CreateTicketMsg(model));
        }
    }
}
