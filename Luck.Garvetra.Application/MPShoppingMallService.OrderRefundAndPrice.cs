/*
 * Serves member-side order screens. It builds the refund-application view of an order with its
 * lines and configured refund reasons, and fetches courier tracking for an order sent by express.
 * It checks whether a top-up payment has been recorded, lets the shop lower the price of an order
 * still in status 0 by spreading the reduction over its lines, and prices one goods item,
 * optionally one spec, for a member. Every lookup except the top-up check is scoped to the current
 * company from _WorkContext. Only the price revision writes data: it stages updates on the order
 * and its lines and ends with one _UnitOfWork.Commit.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using MySql.Data.MySqlClient;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员端-购物
    /// </summary>
    public partial class MPShoppingMallService : BusinessService
    {
        public MPOrderRefundInfoDto GetOrderRefundApplyInfo(string orderId)
        {
            // orderId may be either the order's Id or its BillCode; either one finds the order
            // within the current company.
            OrderLog orderInfo = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && (p.Id == orderId || p.BillCode == orderId));
            if (orderInfo == null)
                {
                // An unknown order yields an empty DTO rather than an error, so callers get
                // default fields and no detail or reason lists.
                return new MPOrderRefundInfoDto();
            }

            MPOrderRefundInfoDto dto = new MPOrderRefundInfoDto();
            dto.Id = orderInfo.Id;
            dto.BillCode = orderInfo.BillCode;
            dto.DiscountMoney = orderInfo.DiscountMoney;
            dto.Postage = orderInfo.Postage;
            dto.CouponAmount = orderInfo.CouponAmount;
            dto.RefundReason = orderInfo.RefundReason;
            dto.RefundRemark = orderInfo.RefundRemark;
            dto.RefundVoucher = orderInfo.RefundVoucher;
            dto.OrderType = orderInfo.OrderType;
            dto.OrderDetailList = new List<MPPersonOrderDetailDto>();
            dto.RefundReasons = new List<RefundReasonDto>();

            // Lines are tied to the order through its BillCode (OrderCode), not its Id.
            List<OrderDetail> orderDetails = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == orderInfo.BillCode);

            // Goods and specs for all lines are fetched in two batched queries and matched in
            // memory inside the loop, instead of one query per line.
            IEnumerable<string> goodsIds = orderDetails.Select(p => p.GoodsID);
            List<GoodsInfo> goodsInfoList = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && goodsIds.Contains(p.Id));

            // Lines without a spec are left out, so the spec query only asks for non-blank ids.
            string[] specsIds = orderDetails.Where(p => string.IsNullOrWhiteSpace(p.SpecsId) == false)
                 .Select(p => p.SpecsId).ToArray();

            List<GoodsSpecs> goodsSpecList = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && specsIds.Contains(p.Id));

            foreach (OrderDetail itm in orderDetails)
            {
                GoodsSpecs spec = null;
                if (string.IsNullOrWhiteSpace(itm.SpecsId) == false)
                {
                    spec = goodsSpecList.FirstOrDefault(s => s.Id == itm.SpecsId);
                }

                GoodsInfo goodsInfo = goodsInfoList.Find(p => p.Id == itm.GoodsID);

                MPPersonOrderDetailDto detailDto = new MPPersonOrderDetailDto();
                detailDto.GoodsID = goodsInfo.Id;
                detailDto.GoodsType = itm.GoodsType;
                detailDto.GoodsCode = goodsInfo.GoodsCode;
                detailDto.GoodsName = itm.GoodsName;
                detailDto.Images = goodsInfo.Images;
                detailDto.DiscountPrice = itm.DiscountPrice;
                detailDto.Number = itm.Number;
                // The spec text defaults to the goods' own SpecsName, or an empty string when that
                // is null. It is replaced below by the formatted SpecsDetail when the line's spec
                // was found.
                detailDto.SpecsName = goodsInfo.SpecsName == null ? "" : goodsInfo.SpecsName;


                if (spec != null)
                {
                    detailDto.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(spec.SpecsDetail);
                }

                dto.OrderDetailList.Add(detailDto);
            }

            // Refund reasons come from configuration, not the database; each entry keeps its code
            // and its value becomes the reason text.
            List<RefundReasonModel> refundReasonList = ConfigureManager.RefundReasonConfig.Refundreason;
            List<RefundReasonDto> reasons = new List<RefundReasonDto>();
            foreach (var item in refundReasonList)
            {
                reasons.Add(new RefundReasonDto
                {
                    code = item.code,
                    reason = item.value
                });

            }

            dto.RefundReasons = reasons;
            return dto;
        }

        public ToResultJson GetMpOrderLogisticsInfo(string orderId)
        {
            // Only the receiving record with LogisticsWay 0 is considered; an order without such a
            // record is reported as having no logistics info.
            var model = _MPMallOrderReceivingWayRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderID == orderId&& p.LogisticsWay == 0);

            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "009901", "物流信息不存在");
            }

            // Tracking needs both the express number and the carrier code; if either is blank, the
            // result is the same 009901 as for a missing record.
            if (string.IsNullOrWhiteSpace(model.ExpressNo) || string.IsNullOrWhiteSpace(model.ExpressCode))
                {
                return new ToResultJson(0, "009901", "物流信息不存在");
            }

            // The receiver's mobile is passed along with the number and carrier, and the express
            // service's result is returned unchanged.
            return ExpressService.GetExpressInfo(new LogisticDto()
            {
                ExpressMobile = model.Mobile,
                ExpressNumber = model.ExpressNo,
                ExpressType = model.ExpressCode
            });

        }

        /// <summary>
        /// 查询充值支付结果
        /// </summary>
        /// <param name="out_trade_no"></param>
        /// <returns></returns>
        public ToResultJson QueryTopupResult(string out_trade_no, int orderType)
        {
            // Success comes only from a payment row whose PayContent equals out_trade_no, with the
            // given order type and OrderStatus 0; no such row, including one not written yet,
            // returns 300901.
            var model = _OrderPaymentRepository.Contains(p => p.PayContent == out_trade_no && p.OrderType == orderType && p.OrderStatus == 0);

            if (model)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "300901");
            }
        }

        /// <summary>
        /// 修改价格
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson MpOrderPriceRevision(MpOrderPriceRevisionDto dto)
        {
            ToResultJson rson = new ToResultJson();
            var model = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == dto.OrderID);

            if (model == null)
            {
                return new ToResultJson(0, "990061");
            }
            // Only orders in status 0 can be repriced; any other status returns 300051.
            if (model.Status != 0)
            {
                return new ToResultJson(0, "300051");
            }

            // SingleAmount stores the reduction, not the new price: for DiscountMoney 100 and
            // OrderPrice 80 it becomes 20. A new price above DiscountMoney makes it negative,
            // which is rejected with 009901.
            model.SingleAmount = model.DiscountMoney - dto.OrderPrice;

            if (model.SingleAmount < 0)
            {
                return new ToResultJson(0, "009901");
            }

            _OrderLogRepository.Update(model);

            // Company settings supply MoneyPrecision for rounding each line's share.
            var config = new SysArgumentService(_WorkContext).GetCacheByCompID(false);

            // Here lines are matched by OrderID, whereas the refund view matches them by BillCode.
            var orderDetailData = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == dto.OrderID);


            if (orderDetailData.Count == 0)
            {
                return new ToResultJson(0, "300049");
            }


            foreach (var item in orderDetailData)
            {
                // Each line's share of the reduction is in proportion to its TotalMoney: with the
                // reduction of 20 above, a line of 60 gets 60 / 100 * 20 = 12. Each share is
                // rounded on its own, so the shares may not add up exactly to SingleAmount.
                item.DiscountAmount = CommonUtil.Precision(item.TotalMoney / model.DiscountMoney * model.SingleAmount, config.MoneyPrecision);
                _OrderDetailRepository.Update(item);
            }

            // Success (000000) or failure (009902) is decided only by the result of Commit.
            rson.status = _UnitOfWork.Commit() == true ? 1 : 0;
            if (rson.status == 1)
            {
                rson.code = "000000";
                rson.msg = "改价成功";
            }
            else
            {
                rson.code = "009902";
                rson.msg = "改价失败";
            }


            return rson;

        }

        /// <summary>
        /// 下单提货明细查询
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson MpGroupByPrice(MpGroupByPriceInputDto inputDto)
        {
            ToResultJson rson = new ToResultJson();
            //查询会员信息
            var member = new WxMemberService(_WorkContext).GetPersonalInfo(inputDto.OpenID, inputDto.AppID);

            //通过gooid查询商品列表
            var goods = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == inputDto.GoodsID);
            //查询规格表
            var gs = _GoodsSpecsRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == inputDto.SpecsID);
            //查询库存
            var gstock = _GoodsStockRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.GoodsID == inputDto.GoodsID);
            //查询会员卡信息
            var memCardService = new WxMemberService(_WorkContext);
            var memlevel = memCardService.GetMPMemberLevel(inputDto.OpenID, inputDto.AppID);
            //会员折扣规则
            List<ClassDiscountRulesModel> classDiscountRules = new List<ClassDiscountRulesModel>();
            // Discount rules are parsed only when the level has a non-blank value other than the
            // literal text "null"; otherwise the rule list stays empty.
            if (memlevel != null && !string.IsNullOrWhiteSpace(memlevel.ClassDiscountRules) && memlevel.ClassDiscountRules != "null")
            {
                classDiscountRules = memlevel.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
            }

            MpOrderPayGoodsDto dto = new MpOrderPayGoodsDto();

            GoodsSpecs goodsspec = null;
            GoodsStock gstockInfo = null;
            var good = goods.FirstOrDefault(p => p.Id == inputDto.GoodsID);


            if (good != null)
            {
                dto.InjectFrom(good);
                // With a spec id, stock is the shop's row for that spec; without one, it is the
                // first stock row of the goods.
                if (!string.IsNullOrWhiteSpace(inputDto.SpecsID))
                {
                    goodsspec = gs.FirstOrDefault(s => s.Id == inputDto.SpecsID);
                    gstockInfo = gstock.FirstOrDefault(p => p.SpecsId == inputDto.SpecsID);
                }
                else
                {
                    gstockInfo = gstock.FirstOrDefault(p => p.GoodsID == inputDto.GoodsID);
                }
                if (goodsspec != null)
                {
                    // This writes the spec price and special price onto the loaded entity so the
                    // discount calculation below uses the spec's. Nothing here saves the entity.
                    good.Price = goodsspec.Price;
                    good.Specials = goodsspec.Specials;

                    dto.Specials = goodsspec.Specials;

                    dto.SpecsID = goodsspec.Id;

                    dto.SpecsName = new GoodsSpecsService(_WorkContext).GetSpecsDetailStr(goodsspec.SpecsDetail);
                }

                //查询参加折扣规则
                if (memlevel != null)
                {
                    // The member discount applies only when there is no special price: the chosen
                    // spec's, or the goods' when no spec is chosen.
                    if (good.Specials == 0)
                    {
                        dto.Specials = memCardService.GetMemDiscountPrice(classDiscountRules, memlevel, good.GoodsClass, good.Price, good.IsDiscount, good.Specials, good.MinDiscount);
                    }
                    else
                    {
                        dto.Specials = good.Specials;
                    }
                }

                else
                {
                    // Without a member level the current Price is shown, which is the spec's when
                    // a spec was found, even if a special price exists.
                    dto.Specials = good.Price;
                }
                // A missing stock row shows as zero stock.
                if (gstockInfo == null)
                {
                    dto.StockNum = 0;
                }
                else
                {
                    dto.StockNum = gstockInfo.StockNum;
                }

                dto.Images = good.Images;
                dto.MeasureUnit = good.MeasureUnit;
                dto.GoodsCode = good.GoodsCode;
                dto.GoodsType = good.GoodsType;
                dto.GoodsID = good.Id;
            }

            // Success is reported even for an unknown goods id, which yields a DTO with only
            // default values.
            rson.status = 1;
            rson.code = "000000";
            // The ImageDomain app setting, empty when not set, goes out with the DTO so clients
            // can build image addresses.
            rson.data = new DataWithImageDomain<MpOrderPayGoodsDto, string>(dto, Configs.AppSettingsValue("ImageDomain", ""));
            return rson;
        }

    }
}
