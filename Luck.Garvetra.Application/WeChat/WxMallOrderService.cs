/*
 * Serves both the merchant back office and the member-facing mall for online orders kept in
 * tbl_order_log and tbl_order_detail. It covers paged listing, detail views, shipping, write-off
 * (pickup verification), member status changes, refund review, closing unpaid orders, and moving
 * an order's pickup shop together with its stock. Reads go either through repository lambdas or
 * through raw SQL strings run by the Dapper helper, with caller strings first passed through
 * SqlEscape or SqlIntList. Delivery data lives in one of two receiving-way tables, picked by the
 * same order-type-and-source test in the detail, delivery and write-off paths. Mutating methods
 * stage updates on repositories and finish with a single _UnitOfWork.Commit(), whose boolean
 * result becomes the returned status.
 */
using Luck.Server.Application;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.Domain.IRepository.WeChat;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Repository.WeChat;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.WeChat;
using System.Data;
using Omu.ValueInjecter;
using Luck.Common.Extensions;
using Luck.Garvetra.Data.CompanyEnum;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.Data.SMS;
using Newtonsoft.Json;
using Luck.Common.Utility;
using System.Text;
using Luck.Weixin.Application;

namespace Luck.Garvetra.Application.WeChat
{
    /// <summary>
    /// Members used here but not declared in this class, such as _WorkContext, _UnitOfWork,
    /// _GarvetraDapperHelper, CreateLog, _OrderLogRepository and _OrderDetailRepository, come from
    /// the BusinessService base chain. Most queries are scoped to _WorkContext.CompID, and several
    /// checks compare the order's shop with _WorkContext.ShopID or MShopID.
    /// </summary>
    public class WxMallOrderService : BusinessService
    {
        #region 仓储定义
        /// <summary>
        /// These five repositories are the ones this service builds itself. All other repositories
        /// it uses are inherited.
        /// </summary>
        private readonly IWxMallOrderRepository _WxMallOrderRepository;
        private readonly IMPDeliveryInfoRepository _MpDeliveryInfoRepository;
        private readonly IMasterRepository _MasterRepository;
        private readonly IWxMallConsigneeAddressRepository _WxMallConsigneeAddressRepository;
        private readonly ISysConsumeConfigRepository _SysConsumeConfigRepository;

        /// <summary>
        /// Each repository is built over the unit of work's write context and read context. This
        /// puts them on the same context pair as the inherited repositories, which the single
        /// Commit at the end of each mutating method relies on.
        /// </summary>
        public WxMallOrderService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _WxMallOrderRepository = new WxMallOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MasterRepository = new MasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpDeliveryInfoRepository = new MPDeliveryInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxMallConsigneeAddressRepository = new WxMallConsigneeAddressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysConsumeConfigRepository = new SysConsumeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #endregion

        #region 微商城订单管理

        /// <summary>
        /// 获取订单分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public List<WxMallOrderOutputDto> GetMallOrderListPage(int page, int rows, out int total, WxMallOrderFilterDto inputDto)
        {
            // An out parameter must be assigned before any return. GetPaged then overwrites it
            // with the FOUND_ROWS() count.
            total = 0;
            string filter = string.Empty;
            // When the current shop is the master shop, the filter has no shop condition, so it
            // sees every shop's orders in the company. Any other shop sees only orders whose
            // ShopId equals its own.
            if(_WorkContext.MShopID == _WorkContext.ShopID)
            {
                filter = " l.OrderType IN(7,8,16,17)  and l.CompID=" + _WorkContext.CompID;
            }
            else 
            {
                filter = " l.OrderType IN(7,8,16,17) and l.ShopId='" + _WorkContext.ShopID + "'   and l.CompID=" + _WorkContext.CompID;
            }

            if (!string.IsNullOrEmpty(inputDto.BillCode))
            {
               // The escaped value sits inside a single quoted literal. A comma-separated input is
               // therefore compared as one whole string, so this matches at most one exact bill
               // code.
               filter += " and l.BillCode in('" + SqlEscape(inputDto.BillCode) + "')";
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Source))
            {
                // SqlIntList keeps only the parts that parse as integers, so " 4, x ,5" becomes
                // "4,5". With no Source given, the list falls back to sources 4 and 5.
                filter += " and l.Source in(" + SqlIntList(inputDto.Source) + ")";
            }
            else
            {
                filter += " and l.Source IN (4,5)";
            }
            if (!string.IsNullOrWhiteSpace(inputDto.Status))
            {
                filter += " and l.Status in(" + SqlIntList(inputDto.Status) + ")";
                // Contains("8") tests characters, not list items. So "2,8", "8" and also "18" all
                // add the extra order-type condition, while "1" matches only by exact equality.
                // The condition lets type 17 rows through only when the joined group record has
                // GroupState 1.
                if (inputDto.Status == "1" || (inputDto.Status.Contains("8")))
                {
                    //待配送订单只要已支付的拼团和普通订单
                    filter += " AND ((l.OrderType=17 AND lg.GroupState=1) OR l.OrderType IN(7,8,16))";
                }
            }
            if (inputDto.OrderType.HasValue)
            {
                // This narrows within the four types already in the base filter. Any other value
                // therefore returns no rows.
                filter += " and l.OrderType=" + inputDto.OrderType.Value;
            }
            //开始时间
            if (inputDto.BTime != 0)
            {
                // BTime and ETime are compared numerically with the stored CreateTime, and 0 means
                // no bound. Together they form a half-open range, so BTime=100 and ETime=200 keeps
                // 100 <= CreateTime < 200.
                filter += " and l.CreateTime>=" + inputDto.BTime;
            }
            //结束时间
            if (inputDto.ETime != 0)
            {
                filter += " and l.CreateTime<" + inputDto.ETime;
            }

            // Two statements are sent in one batch. SQL_CALC_FOUND_ROWS with FOUND_ROWS() yields
            // the row count as if LIMIT were absent, which feeds the out total. {0} receives the
            // filter and {1} the ORDER BY and LIMIT clause.
            string sql = @"SELECT SQL_CALC_FOUND_ROWS lg.GroupState, g.IsTroupe,m.Avatar,m.CardName,m.CardID,m.Mobile,l.CreateTime,l.BillCode,l.Source,l.DiscountMoney,l.TotalNum,l.Status,l.OrderType,l.Remark,l.Id,l.RefundTime,l.RefundReason,l.RefundRemark,l.RefundVoucher from tbl_order_log l 
LEFT JOIN tbl_member_card m on l.CompID=m.CompID and l.MemID=m.Id and l.CompID=m.CompID
LEFT JOIN mp_groupbuying_log g on g.BillCode=l.BillCode and l.CompID=m.CompID  LEFT JOIN mp_groupbuying_grouplog lg ON g.GroupID=lg.Id AND g.CompID=lg.CompID 
where {0} {1}; SELECT FOUND_ROWS() as total; ";
            // Page 0 and page 1 both start at offset 0. For example, page 3 with rows 20 gives
            // "LIMIT 40, 20", so rows 41 to 60 by newest CreateTime.
            string orderStr = string.Format("ORDER BY l.CreateTime desc  LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            string _swhere = string.Format(sql, filter, orderStr);

            return _GarvetraDapperHelper.Instance.GetPaged<WxMallOrderOutputDto>(_swhere, out total);
        }

        /// <summary>
        /// 微商城商城订单详情
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson GetMallOrderDetail(string orderId)
        {
            // Every failure path returns status 0 with an error code and no data. Only a fully
            // assembled order returns status 1 with code "000000".
            if (string.IsNullOrEmpty(orderId))
            {
                return new ToResultJson(0, "300901");//订单不存在
            }
            // Only order types 7, 8, 16 and 17 are found here. Because GetPreWriteOffOrder
            // delegates to this method, an order of any other type also reports "300901" there.
            OrderLog model = _OrderLogRepository.Single(p => p.Id == orderId && p.CompID == _WorkContext.CompID && (p.OrderType == 7 || p.OrderType == 8 || p.OrderType == 16 || p.OrderType == 17));
            if (model == null)
            {
                return new ToResultJson(0, "300901");//订单不存在
            }
            MemCard member = _MemCardRepository.Single(p => p.Id == model.MemID && p.CompID == _WorkContext.CompID);
            if (member == null)
            {
                return new ToResultJson(0, "300001");//会员不存在
            }
            // The suffix only changes the in-memory copy used for display. This method calls no
            // Update and no Commit.
            if (member.IsDelete == 1)
            {
                member.CardName += "(已删除)";
            }
            // A missing member level or shop aborts the whole detail, even though each supplies
            // only one display field.
            MemberLevel _level = _MemberLevelRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == member.LevelID);
            if (_level == null)
            {
               return new ToResultJson(0, "300101");//会员等级不存在
            }
            ShopInfo shop = _ShopRepository.Single(p => p.Id == model.ShopID && p.CompID == _WorkContext.CompID);
            if (shop == null)
            {
                return new ToResultJson(0, "300050");//门店不存在
            }
            List<OrderDetail> details = _OrderDetailRepository.Get(p => p.OrderID == model.Id && p.CompID == _WorkContext.CompID);
            if (!details.Any())
            {
                return new ToResultJson(0, "300049");//订单详情不能为空
            }
            MallOrderDetailApiOutputDto outputDto = new MallOrderDetailApiOutputDto();
            if (!string.IsNullOrEmpty(model.RefundReason))
            {
                // The stored RefundReason holds a code. It is replaced by the matching configured
                // text before InjectFrom copies the entity, so the output carries readable text.
                // The change is never saved by this method.
                model.RefundReason = ConfigureManager.RefundReasonConfig.Refundreason.Find((p) => {
                    return p.code == model.RefundReason;
                }).value;
            }
            // InjectFrom copies same-named properties from the order. The lines after it overwrite
            // or add the fields that need other sources or conversions.
            outputDto.InjectFrom(model);
            if (model.RefundTime != null)
            {
                outputDto.RefundTime = model.RefundTime;
            }
            outputDto.Source = model.Source;
            outputDto.IsMasterShop = _WorkContext.MShopID == _WorkContext.ShopID ? 1 : 0;
            outputDto.User_version = new AppletCommService().FindAppUserVersion(_WorkContext.CompID);
            outputDto.LevelName = _level.LevelName;
            outputDto.CardID = member.CardID;
            outputDto.CardName = member.CardName;
            outputDto.MemMobile = member.Mobile;
            outputDto.ShopName = shop.ShopName;
            outputDto.ShopId = model.ShopID;
            outputDto.Avatar = member.Avatar;
            outputDto.LogisticsWay = (byte)model.LogisticsWay;

            // Orders of type 7 or 8 from any source other than 5 take the else branch: the wx_mall
            // receiving-way row plus a separate consignee address. Every other order uses the MP
            // receiving-way row, which carries its own name, mobile and address. DeliverMallOrder
            // and WriteOffMallOrder repeat this same test.
            if (!((model.OrderType == 8 || model.OrderType == 7) && model.Source != 5))
            {
                // The lookup is by OrderID only. SingleOrDefault expects at most one row and
                // throws if there are several.
                var wayModel = _MPMallOrderReceivingWayRepository.Get(m => m.OrderID == model.Id).SingleOrDefault();
                if (wayModel != null)
                {
                    outputDto.Name = wayModel.Name;
                    outputDto.Mobile = wayModel.Mobile;
                    // The address parts are joined with no separator, in the order province, city,
                    // area, street.
                    outputDto.Address = wayModel.Province + wayModel.City + wayModel.Area + wayModel.Address;
                    outputDto.ExpressNo = wayModel.ExpressNo;
                    outputDto.ExpressName = wayModel.ExpressName;
                    outputDto.ExpressCode = wayModel.ExpressCode;
                    outputDto.CityExpressStartTime = wayModel.CityExpressStartTime;
                    outputDto.CityExpressEndTime = wayModel.CityExpressEndTime;
                    outputDto.DeliveryTime = wayModel.DeliveryTime;
                    outputDto.WriteOffStartTime = wayModel.WriteOffStartTime;
                    outputDto.WriteOffEndTime = wayModel.WriteOffEndTime;
                    // The stored DeliveryName holds a staff Id, matched against the Master table's
                    // Id. If no staff row matches, the shown name stays empty.
                    outputDto.DeliveryName = "";
                    var deliveryUser = _MasterRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == wayModel.DeliveryName);
                    if (deliveryUser != null)
                    {
                        outputDto.DeliveryName = deliveryUser.UserName;
                    }
                }
                if (model.OrderType == 17)
                {
                    // The group-buying log is matched by bill code, company and the order's
                    // OpenID, so only this buyer's participation record is used.
                    var group = _MpGroupBuyingLogRepository.Single(p => p.BillCode == model.BillCode && p.CompID == _WorkContext.CompID && p.OpenID == model.OpenID);
                    if (group != null)
                    {
                        outputDto.IsTroupe = group.IsTroupe;
                        var groupModel = _MpGroupBuyingGroupLogRepository.Single(p => p.Id == group.GroupID && p.CompID == _WorkContext.CompID);
                        if (groupModel != null)
                        {
                            outputDto.GroupState = groupModel.GroupState;
                            // The number shown is the remaining group size, not the stored target.
                            // For example, GroupNumber 5 with MemberNumber 3 shows 2.
                            outputDto.GroupNumber = groupModel.GroupNumber - groupModel.MemberNumber;

                            // A participation record with State 0 gets an empty member list.
                            // Otherwise the member list for the whole group comes from
                            // OrderLogService.
                            if(group.State == 0)
                                outputDto.GroupMember = new List<GroupMemberDto>();
                            else
                                outputDto.GroupMember = new OrderLogService(_WorkContext).GetGroupMemberList(group.GroupID);
                        }

                    }
                }
            }
            else
            {

                // In this branch the name and mobile come from the consignee address linked by
                // ConsigneeID. The staff who delivered is stored as DeliveryUid rather than
                // DeliveryName.
                var receiving_way = _wx_mall_order_receiving_wayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                if (receiving_way != null)
                {
                    outputDto.ExpressName = receiving_way.ExpressName;
                    outputDto.ExpressNo = receiving_way.ExpressNo;
                    outputDto.ExpressCode = receiving_way.ExpressCode;
                    var address = _wx_mall_consignee_addressRepository.Single(p => p.Id == receiving_way.ConsigneeID && p.CompID == _WorkContext.CompID);
                    if (address != null)
                    {
                        outputDto.Address = address.Province + address.City + address.Area + address.Address;
                        outputDto.Name = address.Consignee;
                        outputDto.Mobile = address.Mobile;
                    }
                    outputDto.DeliveryTime = receiving_way.DeliveryTime;
                    outputDto.DeliveryName = "";
                    var deliveryUser = _MasterRepository.Single(m => m.CompID == _WorkContext.CompID && m.Id == receiving_way.DeliveryUid);
                    if (deliveryUser != null)
                    {
                        outputDto.DeliveryName = deliveryUser.UserName;
                    }
                }
                if (outputDto.LogisticsWay == 1)
                {
                    outputDto.Name = member.CardName;
                    outputDto.Mobile = member.Mobile;
                }
            }
            outputDto.Address = outputDto.LogisticsWay == 1 ? shop.Address : outputDto.Address;
            outputDto.Details = new List<MallOrderDetailApiDetailsOutputDto>();

            // Spec rows are loaded in one query for all lines that carry a SpecsId. Deleted specs
            // are excluded, so such a line gets neither a spec name nor a type name in the
            // multi-spec branch.
            var specsIds = details.Where(p => !String.IsNullOrWhiteSpace(p.SpecsId)).Select(p => p.SpecsId).ToArray();
            var specs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));

            foreach (var item in details)
            {
                MallOrderDetailApiDetailsOutputDto detailsOutputDto = new MallOrderDetailApiDetailsOutputDto();
                detailsOutputDto.InjectFrom(item);
                // One goods query runs per detail line. A line whose goods record is missing keeps
                // only the injected fields and has no images or type name.
                var goodsInfo = _GoodsInfoRepository.Single(p => p.Id == item.GoodsID && p.CompID == _WorkContext.CompID);
                if (goodsInfo != null)
                {
                    detailsOutputDto.Images = goodsInfo.Images;
                    // A non-blank goods-level SpecsName replaces the injected value. The
                    // multi-spec branch below can replace it again with the text built from the
                    // spec's SpecsDetail.
                    if (!string.IsNullOrWhiteSpace(goodsInfo.SpecsName))
                    {
                        detailsOutputDto.SpecsName = goodsInfo.SpecsName;
                    }
                    // The type name is chosen in a fixed order: package, time-charge, time-limit
                    // and service types first, then multi-spec with a found spec, then weighable,
                    // then ordinary. A multi-spec line whose spec is not found falls into none of
                    // these and gets no type name.
                    if (goodsInfo.GoodsType == (byte)GoodsTypeEnum.Package)
                    {
                        detailsOutputDto.GoodsTypeName = "套餐";
                    }
                    else if (goodsInfo.GoodsType == (byte)GoodsTypeEnum.TimeCharge)
                    {
                        detailsOutputDto.GoodsTypeName = "计次";
                    }
                    else if (goodsInfo.GoodsType == (byte)GoodsTypeEnum.TimeLimit)
                    {
                        detailsOutputDto.GoodsTypeName = "计时";
                    }
                    else if (goodsInfo.GoodsType == (byte)GoodsTypeEnum.Service)
                    {
                        detailsOutputDto.GoodsTypeName = "服务";
                    }
                    else if (goodsInfo.SpecsType == (int)GoodsSpecsType.ManySpecs && !string.IsNullOrWhiteSpace(item.SpecsId))
                    {
                        var specsInfo = specs.FirstOrDefault(s => s.Id == item.SpecsId);
                        if (specsInfo != null)
                        {
                            detailsOutputDto.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(specsInfo.SpecsDetail);
                            detailsOutputDto.GoodsTypeName = "多规格";
                            detailsOutputDto.SpecsId = item.SpecsId;
                        }
                    }
                    else if (goodsInfo.IsWeighable == 1)
                    {
                        detailsOutputDto.GoodsTypeName = "称重";
                    }
                    else
                    {
                        detailsOutputDto.GoodsTypeName = "普通";
                    }
                }
                outputDto.Details.Add(detailsOutputDto);
            }
            // Payment rows are split by OrderStatus: 0 goes to payments and 1 goes to refunds.
            // Rows with any other status, or whose PaymentCode is not in the configured payment
            // type list, are left out of both.
            var paymentlist = _OrderPaymentRepository.Get(p => p.OrderID == model.Id && p.CompID == model.CompID);
            var paymentTypes = new CustomPaymentTypeService(_WorkContext).AllPaymentList();
            //支付
            List<OrderPaymentPrintOutputDto> paylist = new List<OrderPaymentPrintOutputDto>();
            //退款
            List<OrderPaymentPrintOutputDto> refundlist = new List<OrderPaymentPrintOutputDto>();
            foreach (var item in paymentlist)
            {
                var pay = paymentTypes.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (pay != null)
                {
                    if (item.OrderStatus == 0)
                    {
                        paylist.Add(new OrderPaymentPrintOutputDto()
                        {
                            PaymentName = pay.PaymentName,
                            PayAmount = item.PayAmount
                        });
                    }
                    else if (item.OrderStatus == 1)
                    {
                        refundlist.Add(new OrderPaymentPrintOutputDto()
                        {
                            PaymentName = pay.PaymentName,
                            PayAmount = item.PayAmount
                        });
                    }
                }
            }

            outputDto.Payments = paylist;
            outputDto.RefundPayments = refundlist;
            // The status 1 and code "000000" pair marks success throughout this service.
            return new ToResultJson(1, "000000") { data = outputDto  };
        }

        /// <summary>
        /// 发货
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson DeliverMallOrder(MallDeliverOrderDto inputDto)
        {
            if (string.IsNullOrEmpty(inputDto.OrderID))
            {
                return new ToResultJson(0, "300901");//订单不存在
            }
            // Unlike the detail view, this lookup has no order-type filter. It then requires
            // Status 1, and every other status is rejected as not operable.
            OrderLog model = _OrderLogRepository.Single(p => p.Id == inputDto.OrderID && p.CompID == _WorkContext.CompID);
            if (model == null)
            {
                return new ToResultJson(0, "300901");//订单不存在
            }
            if (model.Status != 1)
            {
                return new ToResultJson(0, "300051");//订单不可操作
            }

            // dict and mobile collect the SMS variables. If mobile stays empty, the SMS step after
            // the commit is skipped while the delivery itself still succeeds.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string mobile = string.Empty;

            if (!((model.OrderType == 8 || model.OrderType == 7) && model.Source != 5))
            {
                // In the MP branch the express fields come from the input, the time is now, and
                // DeliveryName records the operator's UID. These are then copied onto the order so
                // both records agree.
                var wayModel = _MPMallOrderReceivingWayRepository.Get(m => m.OrderID == model.Id).SingleOrDefault();
                if (wayModel == null)
                {
                    return new ToResultJson(0, "300052");//订单不存在提货信息
                }
                wayModel.ExpressCode = inputDto.ExpressCode;
                wayModel.ExpressName = inputDto.ExpressName;
                wayModel.ExpressNo = inputDto.ExpressNo;
                wayModel.DeliveryTime = DateTime.Now.ToLongValue();
                wayModel.DeliveryName = _WorkContext.UID;
                _MPMallOrderReceivingWayRepository.Update(wayModel);
                model.DeliveryTime = wayModel.DeliveryTime;
                model.DeliveryUid = wayModel.DeliveryName;

                // Status is already known to be 1 at this point, so only LogisticsWay 0 decides
                // whether the SMS gets the consignee's name, express company and tracking number.
                if (model.Status == 1 && wayModel.LogisticsWay == 0)
                {
                    dict.Add("收货人姓名", wayModel.Name);
                    dict.Add("快递公司", wayModel.ExpressName);
                    dict.Add("快递单号", wayModel.ExpressNo);
                    mobile = wayModel.Mobile;
                }
            }
            else
            {
                var receiving_way = _wx_mall_order_receiving_wayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                if (receiving_way == null)
                {
                    return new ToResultJson(0, "300052");//订单不存在提货信息
                }
                receiving_way.ExpressCode = inputDto.ExpressCode;
                receiving_way.ExpressName = inputDto.ExpressName;
                receiving_way.ExpressNo = inputDto.ExpressNo;
                // Only the wx_mall branch sets an explicit shipped DeliveryStatus on the
                // receiving-way row. The MP branch records express data and time only.
                receiving_way.DeliveryStatus = (int)DeliveryStatusEnum.Shiped;//已发货
                receiving_way.DeliveryTime = DateTime.Now.ToLongValue();
                receiving_way.DeliveryUid = _WorkContext.UID;
                _wx_mall_order_receiving_wayRepository.Update(receiving_way);
                model.DeliveryTime = receiving_way.DeliveryTime;
                model.DeliveryUid = receiving_way.DeliveryUid;
                //给收货人发送短信
                var consigneModel = _WxMallConsigneeAddressRepository.Find(x => x.CompID == receiving_way.CompID && x.Id == receiving_way.ConsigneeID);

                // SMS data is filled only when the consignee record exists and has a mobile
                // number.
                if (consigneModel != null && !string.IsNullOrEmpty(consigneModel.Mobile) && model.Status == 1)
                {
                    dict.Add("收货人姓名", consigneModel.Consignee);
                    dict.Add("快递公司", receiving_way.ExpressName);
                    dict.Add("快递单号", receiving_way.ExpressNo);
                    mobile = consigneModel.Mobile;
                }
            }
            // Shipping moves the order to RealisticDelivery and records the operator and current
            // shop on it. That overwrites the order's previous ShopID.
            model.Status = (int)OnlineOrderStatus.RealisticDelivery;
            model.CreateUid = _WorkContext.UID;
            model.ShopID = _WorkContext.ShopID;

            //添加支付信息
            var payList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID &&
                         p.OrderID == model.Id && p.OrderStatus == (int)OrderPaymentStatus.Pay, null, false);

            // Each paid payment row is re-stamped with the operator and current shop, so payment
            // records follow the shop that shipped.
            foreach (var item in payList)
            {
                item.CreateUid = _WorkContext.UID;
                item.ShopID = _WorkContext.ShopID;
                _OrderPaymentRepository.Update(item);
            }
            _OrderLogRepository.Update(model);


            ToResultJson result = new ToResultJson(1, "000000");
            // The code stays "000000" whatever happens, so callers must read status to learn
            // whether the commit succeeded.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // The SMS goes out only after a successful commit. It needs the company SMS state
                // above 0, the system-SMS flag set in the consume config, an existing and enabled
                // Deliver template, and a mobile number.
                var bill = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg(SMSMsgTemplateEnum.Deliver);
                var _config = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
                if (_WorkContext.SmsState > 0 && _config.IsSystemSMS == 1 && bill != null && bill.IsAble == 1 && !string.IsNullOrEmpty(mobile))
                {
                    new SmsSendHelper(_WorkContext).SendSysSMS(SMSMsgTemplateEnum.Deliver, dict, mobile);
                }
            }

            // The operation log is written whether or not the commit succeeded, carrying the
            // result status.
            CreateLog(null, inputDto, ActionsType.Operate, I18n.T("线上订单", "zh_CN"), "线上订单发货", (byte)result.status);

            return result;
        }

        /// <summary>
        /// 核销预处理
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public ToResultJson GetPreWriteOffOrder(string code)
        {
            // The code is tried in turn as an order bill code, then as an MP pickup DeliveryCode,
            // then as a detail line's WriteOffCode. The first hit decides the result, and only a
            // successful branch returns the full detail from GetMallOrderDetail.
            OrderLog model = _OrderLogRepository.Single(p => p.BillCode == code && p.CompID == _WorkContext.CompID);
            if (model != null)
            {
                if (model.Status != (int)OnlineOrderStatus.NotReceived)
                {
                    return new ToResultJson(0, "301006");//订单不可核销
                }
                // The shop check applies only when the code is a bill code. The pickup-code and
                // line-code paths do not compare the order's shop here, though WriteOffMallOrder
                // checks it later.
                if (model.ShopID != _WorkContext.ShopID)
                {
                    return new ToResultJson(0, "009901", "非当前门店不允许核销");
                }
                return GetMallOrderDetail(model.Id);
            }
            else
            {
                //提货码模式核销
                if (_MPMallOrderReceivingWayRepository.Contains(p => p.CompID == _WorkContext.CompID && p.DeliveryCode == code))
                {
                    // Contains and Single run as two separate queries for the same row. Single
                    // then supplies the order id used to load the order.
                    string orderid = _MPMallOrderReceivingWayRepository.Single(p => p.CompID == _WorkContext.CompID && p.DeliveryCode == code).OrderID;
                    model = _OrderLogRepository.Single(p => p.Id == orderid && p.CompID == _WorkContext.CompID);
                    if (model.Status != (int)OnlineOrderStatus.NotReceived)
                    {
                        return new ToResultJson(0, "301006");//订单不可核销
                    }
                    return GetMallOrderDetail(model.Id);
                }
            }
            var detail = _OrderDetailRepository.Single(p => p.WriteOffCode == code && p.CompID == _WorkContext.CompID);
            if (detail != null)
            {
                // A line code is accepted only while that line is not yet written off. The order's
                // status is not checked on this path.
                if (detail.IsWriteOff == 0)
                {
                    return GetMallOrderDetail(detail.OrderID);
                }
                return new ToResultJson(0, "301006");//订单不可核销
            }
            return new ToResultJson(0, "300901");//订单不存在
        }

        /// <summary>
        /// 核销
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson WriteOffMallOrder(WriteOffMallOrderDto inputDto)
        {
            // One timestamp is taken up front, so every line, receiving-way row and the order
            // itself record the same write-off time.
            long currentTime = DateTime.Now.ToLongValue();
            List<int> WriteOffTypes = new List<int>() {
                0,1
            };
            // WriteOffType 0 treats WriteOffId as an order Id and writes off the whole order. Type
            // 1 treats it as a single detail line Id. Any other value is rejected before any log
            // entry is made.
            if(!WriteOffTypes.Contains(inputDto.WriteOffType))
            {
                return new ToResultJson(0, "300054");//核销类型有误
            }

            if (inputDto.WriteOffType==0)
            {
                //整单核销
                OrderLog model = _OrderLogRepository.Single(p => p.Id == inputDto.WriteOffId && p.CompID == _WorkContext.CompID);
                if (model == null)
                {
                    return new ToResultJson(0, "009901", "订单不存在");
                }
                if (model.ShopID != _WorkContext.ShopID)
                {
                    return new ToResultJson(0, "009901", "订单的提货门店不是当前门店,无法核销");
                }
                if (model.Status != (int)OnlineOrderStatus.NotReceived)
                {
                    return new ToResultJson(0, "300051");//订单不可操作
                }
                MemCard _memCard = _MemCardRepository.Single(p => p.Id == model.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                if (_memCard == null)
                {
                    return new ToResultJson(0, "300001");//会员不存在
                }
                List<OrderDetail> details = _OrderDetailRepository.Get(p => p.OrderID == model.Id && p.CompID == _WorkContext.CompID);
                if (!details.Any())
                {
                    return new ToResultJson(0, "300049");//订单详情不能为空
                }

                // Every line of the order is marked, including lines already written off one by
                // one. Each line gets the same staff list serialized as JSON.
                foreach (var item in details)
                {
                    item.IsWriteOff = 1;
                    item.WriteOffTime = currentTime;
                    item.WriteOffUid = _WorkContext.UID;
                    item.Staff = JsonConvert.SerializeObject(inputDto.Staffs);
                    _OrderDetailRepository.Update(item);
                }

                // 同步员工业绩
                if (model.OrderType == (int)OrderLogOrderType.MallOrder || model.OrderType == (int)OrderLogOrderType.MPMallOrderType || model.OrderType == (int)OrderLogOrderType.GroupBuyOrderType)
                {
                    List<ConsumeOrderDetailInputDto> oldDetails = new List<ConsumeOrderDetailInputDto>();
                    foreach (var item in details)
                    {
                        ConsumeOrderDetailInputDto _detail = new ConsumeOrderDetailInputDto();
                        _detail.InjectFrom(item);
                        _detail.Staffs = new List<OrderStaffCommissionDto>();
                        oldDetails.Add(_detail);
                    }
                    var payments = _OrderPaymentRepository.Get(p => p.CompID == model.CompID && p.OrderID == model.Id && p.OrderStatus == (int)OrderPaymentStatus.Pay).Select(p => new OrderPaymentDto() { PaymentCode = p.PaymentCode, PayContent = p.PayContent, PayAmount = p.PayAmount }).ToList();
                    new OrderLogService(_WorkContext).CalculateStaffCommission(model, inputDto.Staffs, oldDetails, payments, _memCard);
                }

                //同步物流核销信息
                if (!((model.OrderType == 8 || model.OrderType == 7) && model.Source != 5))
                {
                    //提货码处理
                    var wayModel = _MPMallOrderReceivingWayRepository.Get(m => m.OrderID == model.Id).SingleOrDefault();
                    if (wayModel != null)
                    {
                        wayModel.DeliveryTime = currentTime;
                        wayModel.DeliveryName = _WorkContext.UID;
                        _MPMallOrderReceivingWayRepository.Update(wayModel);
                        model.DeliveryTime = wayModel.DeliveryTime;
                        model.DeliveryUid = wayModel.DeliveryName;
                    }
                }
                else
                {
                    var receiving_way = _wx_mall_order_receiving_wayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                    if (receiving_way != null)
                    {
                        receiving_way.DeliveryTime = currentTime;
                        receiving_way.DeliveryUid = _WorkContext.UID;
                        _wx_mall_order_receiving_wayRepository.Update(receiving_way);
                        model.DeliveryTime = receiving_way.DeliveryTime;
                        model.DeliveryUid = receiving_way.DeliveryUid;
                    }
                }

                // A whole-order write-off always ends in Finish with WriteOffStatus 1.
                model.Status = (int)OnlineOrderStatus.Finish;
                model.WriteOffStatus = 1;
                model.CreateUid = _WorkContext.UID;

                //添加支付信息
                var payList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID &&
                             p.OrderID == model.Id && p.OrderStatus == (int)OrderPaymentStatus.Pay, null, false);

                // Paid payment rows are stamped with the order's shop, which was just checked to
                // equal the current shop.
                foreach (var item in payList)
                {
                    item.CreateUid = _WorkContext.UID;
                    item.ShopID = model.ShopID;
                    _OrderPaymentRepository.Update(item);
                }

                _OrderLogRepository.Update(model);

            }
            else
            {
                // Because the query keeps only lines with IsWriteOff 0, a line that is already
                // written off or absent returns "300049".
                var detailList = _OrderDetailRepository.Get(p => p.Id == inputDto.WriteOffId && p.CompID == _WorkContext.CompID && p.IsWriteOff == 0);
                if (!detailList.Any())
                {
                    return new ToResultJson(0, "300049");//订单详情不能为空
                }
                string orderLogID = detailList.FirstOrDefault().OrderID;
                OrderLog model = _OrderLogRepository.Single(p => p.Id == orderLogID && p.CompID == _WorkContext.CompID);
                if (model == null)
                {
                    return new ToResultJson(0, "009901", "订单不存在");
                }
                if (model.ShopID != _WorkContext.ShopID)
                {
                    return new ToResultJson(0, "009901", "订单的提货门店不是当前门店,无法核销");
                }
                if (model.Status != (int)OnlineOrderStatus.NotReceived)
                {
                    return new ToResultJson(0, "300051");//订单不可操作
                }
                MemCard _memCard = _MemCardRepository.Single(p => p.Id == model.MemID && p.IsDelete == 0 && p.CompID == _WorkContext.CompID);
                if (_memCard == null)
                {
                    return new ToResultJson(0, "300001");//会员不存在
                }

                foreach (var item in detailList)
                {
                    item.IsWriteOff = 1;
                    item.WriteOffTime = currentTime;
                    item.WriteOffUid = _WorkContext.UID;
                    item.Staff = JsonConvert.SerializeObject(inputDto.Staffs);
                    _OrderDetailRepository.Update(item);
                    // The order's delivery time and operator are taken from the line just written
                    // off.
                    model.DeliveryTime = item.WriteOffTime;
                    model.DeliveryUid = item.WriteOffUid;
                }

                // 同步员工业绩
                if (model.OrderType == (int)OrderLogOrderType.MallOrder || model.OrderType == (int)OrderLogOrderType.MPMallOrderType || model.OrderType == (int)OrderLogOrderType.GroupBuyOrderType)
                {
                    List<ConsumeOrderDetailInputDto> oldDetails = new List<ConsumeOrderDetailInputDto>();
                    foreach (var item in detailList)
                    {
                       ConsumeOrderDetailInputDto _detail = new ConsumeOrderDetailInputDto();
                        _detail.InjectFrom(item);
                        _detail.Staffs = new List<OrderStaffCommissionDto>();
                        oldDetails.Add(_detail);
                    }
                    var payments = _OrderPaymentRepository.Get(p => p.CompID == model.CompID && p.OrderID == model.Id && p.OrderStatus == (int)OrderPaymentStatus.Pay).Select(p => new OrderPaymentDto() { PaymentCode = p.PaymentCode, PayContent = p.PayContent, PayAmount = p.PayAmount }).ToList();
                    new OrderLogService(_WorkContext).CalculateStaffCommission(model, inputDto.Staffs, oldDetails, payments, _memCard);
                }

                // Payment rows are re-stamped only while the order is still WaitWriteOff, meaning
                // on the first partial write-off. After that the order is marked InPartWriteOff or
                // finished.
                if (model.WriteOffStatus == (int)WriteOffStatus.WaitWriteOff)
                {

                    model.CreateUid = _WorkContext.UID;

                    //添加支付信息
                    var payList = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID &&
                         p.OrderID == model.Id && p.OrderStatus == (int)OrderPaymentStatus.Pay, null, false);

                    foreach (var item in payList)
                    {
                        item.CreateUid = _WorkContext.UID;
                        item.ShopID = model.ShopID;
                        _OrderPaymentRepository.Update(item);

                    }
                }
                // The line just changed is excluded by Id, since its new IsWriteOff value is not
                // yet committed. For example, with 3 lines of which 1 is done, writing a second
                // leaves a count of 1 (partial). Writing the third leaves 0, which finishes the
                // order.
                if (_OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsWriteOff == 0 && p.OrderID == model.Id && p.Id != inputDto.WriteOffId).Count() == 0)
                {
                    model.Status = (int)OnlineOrderStatus.Finish;
                    model.WriteOffStatus = 1;

                    // This picks the receiving-way table by order type alone. Types 16 and 17 use
                    // the MP table and all others use the wx_mall table, which differs from the
                    // type-and-source test used elsewhere in this file.
                    if (model.OrderType != 16 && model.OrderType != 17)
                    {
                        //同步物流核销信息
                        var receiving_way = _wx_mall_order_receiving_wayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == model.Id);
                        if (receiving_way != null)
                        {
                            // DeliveryTime was set in the line loop above, so .Value has a value
                            // here.
                            receiving_way.DeliveryTime = model.DeliveryTime.Value;
                            receiving_way.DeliveryUid = model.DeliveryUid;
                            _wx_mall_order_receiving_wayRepository.Update(receiving_way);
                        }
                    }
                    else
                    {
                        var wayModel = _MPMallOrderReceivingWayRepository.Get(m => m.OrderID == model.Id).SingleOrDefault();
                        if (wayModel != null)
                        {
                            wayModel.DeliveryTime = model.DeliveryTime.Value;
                            wayModel.DeliveryName = model.DeliveryUid;
                            _MPMallOrderReceivingWayRepository.Update(wayModel);
                        }
                    }
                }
                else
                {
                    model.WriteOffStatus = (int)WriteOffStatus.InPartWriteOff;
                }
                _OrderLogRepository.Update(model);
            }

            // Both write-off modes share this commit and log. The status reflects the commit
            // result while the code stays "000000".
            ToResultJson result = new ToResultJson(1, "000000");
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, inputDto, ActionsType.Operate, I18n.T("线上订单", "zh_CN"), "商品核销", (byte)result.status);
            return result;
        }

        #endregion

        #region WxMall 微商城

        /// <summary>
        /// 获取小商城各种订单状态的订单数量
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public MicroMallOrderLogMessageDto GetGetMallOrderCountByType(string memId)
        {
            MicroMallOrderLogMessageDto result = new MicroMallOrderLogMessageDto();
            // All of the member's type 7, source 4 orders are loaded, and the per-status counts
            // are taken in memory. The company filter uses CompID from the context.
            string sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS m.Avatar,m.CardName,m.CardID,l.CreateTime,l.BillCode,l.DiscountMoney,l.TotalNum,l.Status,l.OrderType from tbl_order_log l 
LEFT JOIN tbl_member_card m on l.CompID=m.CompID and l.MemID=m.Id and m.IsDelete = 0 where l.OrderType=7 and l.Source=4  and l.MemID='{0}' AND l.CompID={1}", SqlEscape(memId), _WorkContext.CompID);
            var list = _GarvetraDapperHelper.Instance.Get<WxMallOrderOutputDto>(sql);
            // With no orders, every count keeps its default value in the new DTO.
            if (list.Count > 0)
            {
                result.ALLCount = list.Count;
                result.NoPayCount = list.Where(r => r.Status == (int)OnlineOrderStatus.NotPay).Count();
                result.NODeliverCount = list.Where(r => r.Status == (int)OnlineOrderStatus.WaitDelivery).Count();
                result.ReceivingCount = list.Where(r => r.Status == (int)OnlineOrderStatus.Shipped).Count();
                result.EvaluateCount = list.Where(r => r.Status == (int)OnlineOrderStatus.Finish && r.OrderType == (int)OrderLogOrderType.MallOrder).Count();
                result.OrderCount = list.Where(r => r.Status == (int)OnlineOrderStatus.NotReceived).Count();
            }
            return result;
        }

        /// <summary>
        /// 获取订单详情
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public WxMallOrderLogData GetWxMallOrderLogDetail(MallOrderDetailQueryDto dto)
        {
            WxMallOrderLogData wxMallOrderLog = new WxMallOrderLogData();
            // The receiving way and consignee are joined by bill code, so an order without a
            // receiving-way row still returns, with those columns null. Both the member Id and the
            // bill code must match.
            string sql = string.Format(@"SELECT o.Id,o.BillCode,o.CreateTime,o.DiscountMoney,o.LogisticsWay,o.Status,c.Consignee,c.Mobile,c.Address,m.DeliveryTime FROM tbl_order_log o LEFT JOIN wx_mall_order_receiving_way m on o.BillCode=m.BillCode and o.CompID=m.CompID LEFT JOIN wx_mall_consignee_address c
ON m.ConsigneeID=c.ID and m.CompID=c.CompID WHERE o.MemID='{0}' and o.BillCode='{1}' and o.CompID={2}", SqlEscape(dto.MemID), SqlEscape(dto.BillCode), _WorkContext.CompID);
            wxMallOrderLog = _GarvetraDapperHelper.Instance.Single<WxMallOrderLogData>(sql);
            // Single yields null when no row matches, and the method then returns null rather than
            // the empty object created above.
            if(wxMallOrderLog != null)
            {
                string detailSql = string.Format(@"SELECT o.Id,o.GoodsID,o.GoodsName,o.DiscountPrice,o.Number,o.IsWriteOff,g.Images FROM tbl_order_detail o LEFT JOIN tbl_goods g ON o.GoodsID=g.Id and o.CompID=g.CompID WHERE o.OrderCode='{0}' and o.CompID={1}", SqlEscape(dto.BillCode), _WorkContext.CompID);
                List<MallOrderDetailDto> detail = _GarvetraDapperHelper.Instance.Get<MallOrderDetailDto>(detailSql);
                wxMallOrderLog.OrderDetail = detail;
            }
            return wxMallOrderLog;
        }

        /// <summary>
        /// 获取评价订单详情
        /// </summary>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public List<MallOrderDetailDto> GetWxMallOrderDetailByEvaluate(string billCode)
        {
            List<MallOrderDetailDto> orderDetails = new List<MallOrderDetailDto>();
            // Detail lines are matched by OrderCode, which holds the order's bill code, and the
            // goods images come from a left join on tbl_goods.
            string detailSql = string.Format(@"SELECT o.Id,o.GoodsID,o.GoodsName,o.DiscountPrice,o.Number,o.IsWriteOff,g.Images FROM tbl_order_detail o LEFT JOIN tbl_goods g ON o.GoodsID=g.Id and o.CompID=g.CompID WHERE o.OrderCode='{0}' and o.CompID={1}", SqlEscape(billCode), _WorkContext.CompID);
            orderDetails = _GarvetraDapperHelper.Instance.Get<MallOrderDetailDto>(detailSql);
            return orderDetails;
        }

        /// <summary>
        /// 获取订单列表
        /// </summary>
        /// <returns></returns>
        public List<WxMallOrderLogData> GetWxMallOrderList(MallOrderQueryDto dto)
        {
            List<WxMallOrderLogData> wxMallOrderLog = new List<WxMallOrderLogData>();
            StringBuilder sb = new StringBuilder();
            // The member filter is always present. An empty BillCode or a Status of -1 or lower
            // adds no filter, so -1 returns all statuses.
            sb.AppendFormat(" and o.MemID='{0}'",SqlEscape(dto.MemID));
            sb.Append(" and o.OrderType=7 ");
            if (!string.IsNullOrEmpty(dto.BillCode))
            {
                sb.AppendFormat(" and o.BillCode='{0}'",SqlEscape(dto.BillCode));
            }
            if (dto.Status>-1)
            {
                sb.AppendFormat(" and o.Status={0}",dto.Status);
            }
            sb.Append(" and o.Source='4'");
            string sql = string.Format(@"SELECT o.Id,o.BillCode,o.CreateTime,o.DiscountMoney,o.LogisticsWay,o.Status,o.OrderType,c.Consignee,c.Mobile,c.Address,m.DeliveryTime,m.ExpressNo,m.ExpressCode,m.ExpressName FROM tbl_order_log o LEFT JOIN wx_mall_order_receiving_way m on o.BillCode=m.BillCode and o.CompID=m.CompID LEFT JOIN wx_mall_consignee_address c
ON m.ConsigneeID=c.ID and m.CompID=c.CompID WHERE  o.CompID={0} {1} ORDER BY CreateTime DESC",_WorkContext.CompID, sb.ToString());
            wxMallOrderLog =_GarvetraDapperHelper.Instance.Get<WxMallOrderLogData>(sql);
            foreach (WxMallOrderLogData item in wxMallOrderLog)
            {
                // One detail query runs per order, so N orders cost N+1 queries in total.
                string detailSql = string.Format(@"SELECT o.Id,o.GoodsID,o.GoodsName,o.DiscountPrice,o.Number,o.IsWriteOff,g.Images FROM tbl_order_detail o LEFT JOIN tbl_goods g ON o.GoodsID=g.Id and o.CompID=g.CompID WHERE o.OrderCode='{0}' and o.CompID={1}",item.BillCode,_WorkContext.CompID);
                List<MallOrderDetailDto> detail =  _GarvetraDapperHelper.Instance.Get<MallOrderDetailDto>(detailSql);
                item.OrderDetail = detail;

            }
            return wxMallOrderLog;
        }

        /// <summary>
        /// 用户操作订单状态
        /// </summary>
        /// <returns></returns>
        public ToResultJson UpdateOrderStatus(OrderStatusDto dto)
        {
            ToResultJson result = new ToResultJson(0,"");
            // The new status is taken from the caller as given. Only WillRefund adds bookkeeping:
            // LastStatus keeps the prior status so RefuseRefund can restore it, and RefundTime
            // records the request.
            OrderLog order = _WxMallOrderRepository.Find(p => p.Id == dto.Id && p.CompID == _WorkContext.CompID);
            if (order == null)
            {
                result.msg = "订单信息不存在";
                return result;
            }

            if (dto.Status == (int)OnlineOrderStatus.WillRefund)
            {
                order.LastStatus = order.Status;
                order.RefundTime = DateTime.Now.ToLongValue();
            }
            order.Status = (int)dto.Status;
            _WxMallOrderRepository.Update(order);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                // Only the Finish, CancelOrder, Refund and WillRefund statuses get a message. Any
                // other status returns an empty msg with the commit status.
                switch (dto.Status)
                {
                    case (int)OnlineOrderStatus.Finish:
                        result.msg = "收货成功";
                        break;
                    case (int)OnlineOrderStatus.CancelOrder:
                        result.msg = "取消订单成功";
                        break;
                    case (int)OnlineOrderStatus.Refund:
                        result.msg = "退款成功";
                        break;
                    case (int)OnlineOrderStatus.WillRefund:
                        result.msg = "申请退货成功，等待商家同意";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (dto.Status)
                {
                    case (int)OnlineOrderStatus.Finish:
                        result.msg = "收货失败，请重试";
                        break;
                    case (int)OnlineOrderStatus.CancelOrder:
                        result.msg = "取消订单失败，请重试";
                        break;
                    case (int)OnlineOrderStatus.Refund:
                        result.msg = "退款失败，请重试";
                        break;
                    case (int)OnlineOrderStatus.WillRefund:
                        result.msg = "申请退货失败，请重试";
                        break;
                    default:
                        break;
                }
            }
            
            return result;
        }

        /// <summary>
        /// 获取核销订单详情信息
        /// </summary>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public OrderWriteOffDto GetOrderWriteOffInfo(string billCode)
        {
            // TotalMoney is taken from the order's DiscountMoney, and the address and phone come
            // from the order's shop.
            string sql = string.Format(@"SELECT o.Id,s.Address,s.LinkMobile,o.BillCode,o.DiscountMoney as TotalMoney,o.TotalNum from tbl_order_log o LEFT JOIN tbl_shop s
 ON o.ShopID=s.Id and o.CompID=s.CompID where o.BillCode='{0}' and o.CompID={1}",SqlEscape(billCode),_WorkContext.CompID);
           return  _GarvetraDapperHelper.Instance.Single<OrderWriteOffDto>(sql);
        }

        /// <summary>
        /// 获取订单商品详情信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public OrderWriteOffDto GetDetailWriteOffInfo(string id)
        {
            // Detail lines link to their order by bill code, and TotalNum here is that line's
            // Number.
            string sql = string.Format(@"SELECT ol.Id,s.Address,s.LinkMobile,o.BillCode,ol.TotalMoney,ol.Number as TotalNum,ol.GoodsName,ol.WriteOffCode FROM tbl_order_detail ol LEFT JOIN tbl_order_log o ON ol.OrderCode=o.BillCode AND ol.CompID=o.CompID LEFT JOIN tbl_shop s 
ON o.ShopID=s.Id and o.CompID=s.CompID where ol.Id='{0}' and ol.CompID={1}", SqlEscape(id), _WorkContext.CompID);
            return _GarvetraDapperHelper.Instance.Single<OrderWriteOffDto>(sql);
        }

        /// <summary>
        /// 获取微商城订单 用于支付
        /// </summary>
        /// <param name="billCode"></param>
        /// <param name="memId"></param>
        /// <returns></returns>
        public MallOrderPayDto GetMallPayOrder(string billCode, string memId)
        {
            MallOrderPayDto result = new MallOrderPayDto();
            // The order must match the bill code, the member and the company. When nothing
            // matches, an empty DTO is returned rather than null.
            OrderLog order = _WxMallOrderRepository.Find(p => p.BillCode == billCode && p.MemID == memId && p.CompID == _WorkContext.CompID);
            if (order != null)
            {
                //需要付款的金额
                order.DiscountMoney = order.DiscountMoney-order.SingleAmount;
                result.InjectFrom(order);
                var orderDetail = _OrderDetailRepository.Get(p => p.OrderCode == billCode && p.CompID == _WorkContext.CompID).Select(p => new MallOrderDetailPayDto()
                {
                    GoodsID=p.GoodsID,
                    GoodsType=p.GoodsType,
                    GoodsName=p.GoodsName,
                    DiscountPrice=p.DiscountPrice,
                    Number=p.Number,
                    TotalMoney=p.TotalMoney,
                    GoodsCode=p.GoodsCode,
                    DiscountAmount=p.DiscountAmount
                }).ToList();
                result.OrderDetail = orderDetail;
            }

            return result;
        }

        /// <summary>
        /// 商家拒绝退款
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson RefuseRefund(string orderId)
        {
            ToResultJson result = new ToResultJson(0, "");
            OrderLog order = _WxMallOrderRepository.Find(p => p.Id == orderId && p.CompID == _WorkContext.CompID);
            if (order == null)
            {
                result.msg = "订单信息不存在";
                return result;
            }
            // Refusal is allowed only from WillRefund. It restores the LastStatus saved when the
            // refund was requested and records the review time.
            if (order.Status != (int)OnlineOrderStatus.WillRefund)
            {
                return new ToResultJson(0, "151304");//订单已处理
            }
            order.AuditTime=DateTime.Now.ToLongValue();
            order.Status = order.LastStatus;
            _WxMallOrderRepository.Update(order);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                //审核成功
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");//未知错误
        }

        /// <summary>
        /// 商家继续退款
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson ContinueRefund(string orderId)
        {
            ToResultJson result = new ToResultJson(0, "");
            OrderLog order = _WxMallOrderRepository.Find(p => p.Id == orderId && p.CompID == _WorkContext.CompID);
            if (order == null)
            {
                result.msg = "订单信息不存在";
                return result;
            }
            // Continuing is allowed only from WaitRefund, and it sets the status to 9 with the
            // review time.
            if (order.Status != (int)OnlineOrderStatus.WaitRefund)
            {
                return new ToResultJson(0, "151304");//订单已处理
            }
            order.AuditTime = DateTime.Now.ToLongValue();
            order.Status = 9;
            _WxMallOrderRepository.Update(order);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                //审核成功
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");//未知错误
        }

        /// <summary>
        /// 商家关闭订单
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ToResultJson CloseMallOrder(string orderId)
        {
            ToResultJson result = new ToResultJson(0, "");
            OrderLog order = _WxMallOrderRepository.Find(p => p.Id == orderId && p.CompID == _WorkContext.CompID);
            if (order == null)
            {
                result.msg = "订单信息不存在";
                return result;
            }
            // Only unpaid orders can be closed. The log records the order after the status change,
            // along with the commit result.
            if (order.Status != (int)OnlineOrderStatus.NotPay)
            {
                return new ToResultJson(0, "151304");//订单已处理
            }
            order.Status = (int)OnlineOrderStatus.CancelOrder;
            _WxMallOrderRepository.Update(order);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, order, ActionsType.Close, I18n.T("线上订单", "zh_CN"), "关闭订单", (byte)result.status);
            if (result.status == 1)
            {
                //审核成功
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");//未知错误
        }

        /// <summary>
        /// 判断订单详情商品是否下架
        /// </summary>
        /// <param name="BillCode"></param>
        /// <returns></returns>
        public ToResultJson GetDetailShelfGoods(string BillCode)
        {
            // This counts the order's lines whose goods have ShelvesStatus 0 on the master shop's
            // shelf. Any such line makes the result status 0.
            string sql = string.Format(@"SELECT count(*) FROM tbl_order_detail ol inner JOIN wx_mall_shelves_goods o ON ol.GoodsID=o.GoodsID AND ol.CompID=o.CompID where o.ShelvesStatus=0 and ol.OrderCode='{0}' and ol.CompID={1} and o.ShopID='{2}'", SqlEscape(BillCode), _WorkContext.CompID, _WorkContext.MShopID);
            if (_GarvetraDapperHelper.Instance.Single<int>(sql) > 0)
            {
                return new ToResultJson(0,"该订单存在下架商品，请取消订单重新下单");
            }
            return new ToResultJson(1, "");
        }

        /// <summary>
        /// 获取赠品订单数据
        /// </summary>
        /// <param name="Status"></param>
        /// <param name="MemID"></param>
        /// <returns></returns>
        public List<WxMallOrderLogData> GetGiftOrderLogPage(int Status, string MemID)
        {
            List<WxMallOrderLogData> wxMallOrderLog = new List<WxMallOrderLogData>();
            StringBuilder sb = new StringBuilder();
            // Status 1 keeps status 1 and Status 2 keeps statuses 2 and 8. Any other value applies
            // no status filter. Only order type 8 from source 4 with RevokeState 0 is listed, and
            // all matching rows are returned without LIMIT.
            sb.AppendFormat(@" o.CompID={0} and o.MemID='{1}' and o.OrderType=8 and o.Source=4 and o.RevokeState=0 ", _WorkContext.CompID, SqlEscape(MemID));
            if (Status == 1)
            {
                sb.Append(" and o.Status=1");
            }
            else if (Status == 2)
            {
                sb.Append(" and o.Status in (2,8) ");
            }
            sb.Append(" ORDER BY o.CreateTime DESC ");
            string sql = string.Format(@"SELECT o.Id,o.BillCode,o.CreateTime,o.DiscountMoney,o.LogisticsWay,o.Status,o.OrderType,c.Consignee,c.Mobile,c.Address,m.DeliveryTime,m.ExpressNo,m.ExpressCode,m.ExpressName FROM tbl_order_log o LEFT JOIN wx_mall_order_receiving_way m on o.BillCode=m.BillCode and o.CompID=m.CompID LEFT JOIN wx_mall_consignee_address c
ON m.ConsigneeID=c.ID and m.CompID=c.CompID WHERE {0} ", sb.ToString());
            wxMallOrderLog = _GarvetraDapperHelper.Instance.Get<WxMallOrderLogData>(sql);
            foreach (WxMallOrderLogData item in wxMallOrderLog)
            {
                // As in GetWxMallOrderList, one detail query runs per listed order.
                string detailSql = string.Format(@"SELECT o.Id,o.GoodsID,o.GoodsName,o.DiscountPrice,o.Number,o.IsWriteOff,g.Images FROM tbl_order_detail o LEFT JOIN tbl_goods g ON o.GoodsID=g.Id and o.CompID=g.CompID WHERE o.OrderCode='{0}' and o.CompID={1}", item.BillCode, _WorkContext.CompID);
                List<MallOrderDetailDto> detail = _GarvetraDapperHelper.Instance.Get<MallOrderDetailDto>(detailSql);
                item.OrderDetail = detail;

            }
            return wxMallOrderLog;
        }

        /// <summary>
        /// 查找获取赠送订单详情
        /// </summary>
        /// <param name="MemID"></param>
        /// <param name="BillCode"></param>
        /// <returns></returns>
        public WxMallOrderLogData FindGiftOrderLogDetail(string MemID, string BillCode)
        {
            WxMallOrderLogData wxMallOrderLog = new WxMallOrderLogData();
            // Same query and null behaviour as GetWxMallOrderLogDetail, with the member and bill
            // code passed as separate arguments.
            string sql = string.Format(@"SELECT o.Id,o.BillCode,o.CreateTime,o.DiscountMoney,o.LogisticsWay,o.Status,c.Consignee,c.Mobile,c.Address,m.DeliveryTime FROM tbl_order_log o LEFT JOIN wx_mall_order_receiving_way m on o.BillCode=m.BillCode and o.CompID=m.CompID LEFT JOIN wx_mall_consignee_address c
ON m.ConsigneeID=c.ID and m.CompID=c.CompID WHERE o.MemID='{0}' and o.BillCode='{1}' and o.CompID={2}", SqlEscape(MemID), SqlEscape(BillCode), _WorkContext.CompID);
            wxMallOrderLog = _GarvetraDapperHelper.Instance.Single<WxMallOrderLogData>(sql);
            if (wxMallOrderLog != null)
            {
                string detailSql = string.Format(@"SELECT o.Id,o.GoodsID,o.GoodsName,o.DiscountPrice,o.Number,o.IsWriteOff,g.Images FROM tbl_order_detail o LEFT JOIN tbl_goods g ON o.GoodsID=g.Id and o.CompID=g.CompID WHERE o.OrderCode='{0}' and o.CompID={1}", SqlEscape(BillCode), _WorkContext.CompID);
                List<MallOrderDetailDto> detail = _GarvetraDapperHelper.Instance.Get<MallOrderDetailDto>(detailSql);
                wxMallOrderLog.OrderDetail = detail;
            }
            return wxMallOrderLog;
        }

        /// <summary>
        /// 修改门店订单的基础信息
        /// </summary>
        /// <param name="Details"></param>
        /// <param name="orderId"></param>
        /// <param name="shopId"></param>
        /// <returns></returns>
        public ToResultJson UpdateOrderBase(List<ConsumeOrderDetailInputDto> Details, string orderId, string shopId)
        {
           
            // result starts with status 0. That value is what the log call below records, since
            // the commit runs after it.
            ToResultJson result = new ToResultJson(0, "");

            OrderLog model = _WxMallOrderRepository.Find(p => p.Id == orderId && p.CompID == _WorkContext.CompID);
            if (model == null)
            {
                result.msg = "订单信息不存在";
                return result;
            }

            // 已核销订单不许修改
            if(model.WriteOffStatus != (int)WriteOffStatus.WaitWriteOff)
            {
                return new ToResultJson(0, "009902","已核销订单不能修改");
            }

            // 如果不是线上订单则也不从修改
            if(model.Source != (int)OrdersSource.WeChatSmartProgram)
            {
                return new ToResultJson(0, "009902", "订单来源不正确"); 
            }

            // The call is treated as a no-op success only when the order sits at the master shop
            // and the target is that same shop. Any other same-shop case continues through the
            // stock steps.
            if ((_WorkContext.MShopID == model.ShopID) && model.ShopID == shopId)  // 如果改变的门店就是现在的门店 则直接返回
            {
                return new ToResultJson(1, "000000","操作成功"); 
            }
            
            var shopIdOld = model.ShopID;
            model.ShopID = shopId;

            // Only Ordinary goods lines take part in the stock transfer. Other goods types move
            // shops with no stock change.
            List<OrderDetailGoodsDataDto> OrdinaryGoodsDetails = new List<OrderDetailGoodsDataDto>();
            if (Details.Any(p => p.GoodsType == (int)GoodsTypeEnum.Ordinary))
            {
                OrdinaryGoodsDetails.AddRange(Details.Where(p => p.GoodsType == (int)GoodsTypeEnum.Ordinary).Select(p => new OrderDetailGoodsDataDto
                {
                    GoodsID = p.GoodsID,
                    GoodsCode = p.GoodsCode,
                    GoodsName = p.GoodsName,
                    Number = p.Number,
                    SpecsId = p.SpecsId
                }).ToList());
            }

            // Stock moves only for NotReceived orders. OperateShopStock reads the shop from
            // orderLog.ShopID, so ShopID is switched to the old shop to return the goods (type 0),
            // then to the new shop to deduct them (type 1). Only the second call's shortages are
            // kept.
            if (model.Status == (int)OnlineOrderStatus.NotReceived)//核销消费对应扣减库存
            {
                List<GoodsStockShortageDto> shortageData = new List<GoodsStockShortageDto>();
                if (OrdinaryGoodsDetails.Any())
                {
                    // 退库原先门店的库存
                    model.ShopID = shopIdOld;
                    OperateShopStock(model, OrdinaryGoodsDetails, 0);

                    shortageData = new List<GoodsStockShortageDto>();
                }
                if (OrdinaryGoodsDetails.Any())
                {
                    // 变更门店的库存
                    model.ShopID = shopId;
                    shortageData = OperateShopStock(model, OrdinaryGoodsDetails,1);
                }

                //订单商品库存不足，直接提示出来
                if (shortageData != null && shortageData.Any())
                {
                    // A shortage returns the shortage list as data and skips the Update, the log
                    // and the Commit below.
                    return new ToResultJson() { status = 0, code = "300209", msg = "商品库存不足", data = shortageData };
                }
            }

            _WxMallOrderRepository.Update(model);

            #region 记录日志
            // oldLog is a copy of the updated order with the previous shop put back, so the log
            // can show the before and after shop.
            OrderLog oldLog = new OrderLog();
            oldLog.InjectFrom(model);
            oldLog.ShopID = shopIdOld;
            CreateLog(oldLog, model, ActionsType.Close, I18n.T("微商城订单"), "修改提货门店", (byte)result.status);

            #endregion

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                //审核成功
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");//未知错误
        }

        /// <summary>
        /// 操作门店库存
        /// </summary>
        /// <param name="orderLog"></param>
        /// <param name="OrdinaryGoodsDetails"></param>
        /// <param name="type"></param>
        private List<GoodsStockShortageDto> OperateShopStock(OrderLog orderLog, List<OrderDetailGoodsDataDto> OrdinaryGoodsDetails, int type)
        {
            //合并相同的商品数据
            IEnumerable<OrderDetailGoodsDataDto> orderGoodsDetails = OrdinaryGoodsDetails.GroupBy(p => new { p.GoodsID, p.GoodsCode, p.GoodsName, p.SpecsId }).Select(p => new OrderDetailGoodsDataDto
            {
                GoodsID = p.Key.GoodsID,
                GoodsCode = p.Key.GoodsCode,
                GoodsName = p.Key.GoodsName,
                Number = p.Sum(o => o.Number),
                SpecsId = p.Key.SpecsId
            });

            // orderGoodsDetails is a deferred LINQ query, so it is grouped again each time it is
            // enumerated, here and in the loop. Grouping merges repeated goods, so two lines of
            // the same goods and spec with 2 and 3 become one entry of 5.
            var goodsIds = orderGoodsDetails.Select(p => p.GoodsID).ToArray();

            //查询商品库存
            List<GoodsStock> goodsStock = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == orderLog.ShopID && goodsIds.Contains(p.GoodsID), null, false);
            List<GoodsStockShortageDto> shortageGoods = new List<GoodsStockShortageDto>();
            foreach (var item in orderGoodsDetails)
            {
                GoodsStock stockData = null;
                // A line with a spec matches its stock row by SpecsId. Without a spec, it takes
                // the first stock row for that GoodsID.
                if (!string.IsNullOrWhiteSpace(item.SpecsId))
                {
                    stockData = goodsStock.FirstOrDefault(p => p.SpecsId == item.SpecsId);
                }
                else
                {
                    stockData = goodsStock.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                }
                GoodsStockShortageDto shortageGoodsDto = new GoodsStockShortageDto();
                // A missing stock row is reported with StockNum 0, and the line is skipped with no
                // log or update.
                if (stockData == null)
                {
                    shortageGoodsDto.GoodsID = item.GoodsID;
                    shortageGoodsDto.GoodsName = item.GoodsName;
                    shortageGoodsDto.SpecsID = string.IsNullOrWhiteSpace(item.SpecsId) ? "" : item.SpecsId;
                    shortageGoodsDto.StockNum = 0;
                    shortageGoods.Add(shortageGoodsDto);
                    continue;
                }
                else if (stockData.StockNum < item.Number)
                {
                    shortageGoodsDto.GoodsID = item.GoodsID;
                    shortageGoodsDto.GoodsName = item.GoodsName;
                    shortageGoodsDto.SpecsID = string.IsNullOrWhiteSpace(item.SpecsId) ? "" : item.SpecsId;
                    shortageGoodsDto.StockNum = stockData.StockNum;
                    shortageGoods.Add(shortageGoodsDto);
                }


                string remark = "";

                if (type == 0)
                {
                    remark = I18n.T("商家修改提货门店-小程序商品入库");
                }
                else
                {
                    remark = I18n.T("商家修改提货门店-小程序商品消费出库");
                }


                // ActionType is Mall for a deduction (type 1) and MPSaleCancel for a return (type
                // 0). OldQty records the stock before the change.
                GoodsStockChangeLog log = new GoodsStockChangeLog
                {
                    Id = IdWorker.Current.nextId(),
                    BillCode = orderLog.BillCode,
                    ActionType = type == 1 ? (int)ChangeStockType.Mall : (int)ChangeStockType.MPSaleCancel,
                    GoodsID = item.GoodsID,
                    GoodsCode = item.GoodsCode,
                    GoodsName = item.GoodsName,
                    BatchCode = "0",//目前未启用商品批次号处理 都传0
                    ShopID = orderLog.ShopID,
                    ChangeShopID = orderLog.ShopID,
                    Remark = remark,
                    OldQty = stockData.StockNum,
                    ChangeQty = item.Number
                };

                if (type == 0)  // 原先门店的库存
                {
                    // A return adds the quantity back. For example, stock 10 and quantity 3 gives
                    // NewQty 13 at the old shop.
                    log.NewQty = stockData.StockNum + log.ChangeQty;
                }
                else   // 现在门店的库存
                {
                    // A deduction subtracts it. For example, stock 10 and quantity 3 gives NewQty
                    // 7 at the new shop.
                    log.NewQty = stockData.StockNum - log.ChangeQty;
                }


                // The stock row takes the new quantity, and the change log is created before the
                // stock update is staged.
                stockData.StockNum = log.NewQty;
                log.Create(_WorkContext.User);
                _GoodsStockChangeLogRepository.Create(log);
                _GoodsStockRepository.Update(stockData);
            }

            return shortageGoods;
        }

       
        #endregion

        #region private

        private static string SqlEscape(string value)
        {
            // A null input is returned as null. Otherwise backslashes and single quotes are
            // doubled, so "a'b\c" becomes "a''b\\c" for use inside a quoted SQL literal.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }

        private static string SqlIntList(string value)
        {
            int number;
            // Each comma-separated part is trimmed and kept only if int.TryParse accepts it. For
            // example, " 7, 8a ,16" becomes "7,16". number only receives the parsed value and is
            // never read. Callers test for blank input before calling, since Split is called on
            // value directly.
            return string.Join(",", value.Split(',').Select(p => p.Trim()).Where(p => int.TryParse(p, out number)));
        }

        #endregion
    }
}
