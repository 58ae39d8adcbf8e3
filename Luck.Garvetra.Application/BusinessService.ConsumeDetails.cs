/*
 * Builds the text fragments that describe what an order consumed and what times-card balance a
 * member has left, and returns them as strings. Each method reads order details or member count
 * cards through the repositories, always filtered to the current company from _WorkContext.CompID.
 * Each item becomes a fragment such as "（name：数量1,剩余4次）", with amounts formatted as "0.##". When
 * _SysArguments.IsSMSMemCountMerge is 1, GetCountConsumeDetail reports a balance summed over all
 * of the member's unexpired IsLimit 1 cards for that goods, rather than the balance of the matched
 * card alone.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Log4Net;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 获取次卡消费明细，字符串类型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string GetCountConsumeDetail(OrderLog model)
        {

            #region 消费数量 格式为（美发-7.81：数量1.00次 剩余4.00次))
            // Loads every detail row of the order for the current company. Rows of any goods type
            // are iterated, but only times-card rows produce text.
            List<OrderDetail> orderDetailList = this._OrderDetailRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OrderID == model.Id);

            //对本次下单的次卡商品进行拼接
            StringBuilder roCNo = new StringBuilder();
            // index counts every row, including types that append nothing, so "、" is written
            // before each row after the first whatever its type.
            int index = 0;
            foreach (OrderDetail orderDetail in orderDetailList)
            {
                if (index != 0)
                {
                    roCNo.Append("、");
                }
                switch (orderDetail.GoodsType)
                {
                    // Task, INTEGRAL and GiftCard rows append no text, and neither do rows of any
                    // other type.
                    case (int)Luck.Garvetra.Domain.Enums.GoodsType.Task:
                        {
                        }
                        break;
                    case (int)Luck.Garvetra.Domain.Enums.GoodsType.INTEGRAL:
                        {

                        }
                        break;
                    case (int)Luck.Garvetra.Domain.Enums.GoodsType.GiftCard:
                        {

                        }
                        break;
                    case (int)Luck.Garvetra.Domain.Enums.GoodsType.TimesCard:
                        {
                            //根据次数卡生成批次号查询会员拥有的次数卡
                            MemberCountCard memberCountCard = this._MemberCountCardRepository.Find(p => p.CompID == this._WorkContext.CompID && p.MemID == model.MemID && p.Id == orderDetail.BatchCode && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not);
                            // The card is first looked up by its Id matching the detail's
                            // BatchCode, limited to this member and not deleted. A null result
                            // falls through to the BillCode lookup below.
                            if (memberCountCard != null)
                            {
                                //卡余量
                                decimal cardNo = memberCountCard.Number;
                                // When the merge flag is 1, the shown balance becomes the total
                                // over this member's cards for the same goods that have PassDate 0
                                // or not before now, are not deleted and have IsLimit 1. For
                                // example, balances of 3 and 2 give 5. The matched card's own
                                // IsLimit still decides the branch below.
                                if (this._SysArguments.IsSMSMemCountMerge == 1)
                                {
                                    long cTime = DateTimeExtension.ToShortValue(DateTime.Now);
                                    cardNo = this._MemberCountCardRepository.Get(p => p.CompID == this._WorkContext.CompID && p.GoodsID == orderDetail.GoodsID && p.MemID == model.MemID && (p.PassDate == 0 || p.PassDate >= cTime) && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not && p.IsLimit == 1).Sum(p => p.Number);
                                }

                                //判断是否限次，如果是，并且次数余额等于0 则显示不限次
                                if ((memberCountCard.IsLimit == 0 && cardNo > 0M) || memberCountCard.IsLimit == 1)
                                {
                                    // Amounts use "0.##", so 1.00 prints as "1" and 2.50 as "2.5",
                                    // each followed by the detail's Unit.
                                    roCNo.AppendFormat("（{0}：数量{1},剩余{2}）", orderDetail.GoodsName.HandleSubstring(9), orderDetail.Number.ToString("0.##") + orderDetail.Unit, cardNo.ToString("0.##") + orderDetail.Unit);
                                }
                                else
                                {
                                    // Reached only when the card has IsLimit 0 and the balance,
                                    // merged or not, is 0 or less. For example, IsLimit 0 with
                                    // Number 0 prints "不限次" in place of a count.
                                    roCNo.AppendFormat("（{0}：数量{1},剩余{2}）", orderDetail.GoodsName.HandleSubstring(9), orderDetail.Number.ToString("0.##") + orderDetail.Unit, "不限次");
                                }
                            }
                            else
                            {
                                //此处做兼容处理，次卡兑换时会生成会员次卡，则使用订单详情明细的批次号进行查找即可
                                List<MemberCountCard> memberCountCardList = this._MemberCountCardRepository.Get(p => p.CompID == this._WorkContext.CompID && p.GoodsID == orderDetail.GoodsID && p.BillCode == orderDetail.BatchCode && p.MemID == model.MemID && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not);
                                // Several cards can share one BillCode, so their Numbers are
                                // summed for the balance.
                                if (memberCountCardList != null && memberCountCardList.Count > 0)
                                {
                                    //判断是否限次，如果是，并且次数余额等于0 则显示不限次
                                    int isCount = 1;
                                    // A single card with IsLimit 0 is enough to treat the whole
                                    // group as IsLimit 0 in the check below.
                                    if (memberCountCardList.Any(p => p.IsLimit == 0))
                                    {
                                        isCount = 0;
                                    }
                                    decimal cardNo = memberCountCardList.Sum(p => p.Number);
                                    if (this._SysArguments.IsSMSMemCountMerge == 1)
                                    {
                                        long cTime = DateTimeExtension.ToShortValue(DateTime.Now);
                                        // Same merge rule as the direct-card branch: the list is
                                        // replaced by all of the member's unexpired, undeleted
                                        // IsLimit 1 cards of this goods, and only their Numbers
                                        // count.
                                        memberCountCardList = this._MemberCountCardRepository.Get(p => p.CompID == this._WorkContext.CompID && p.GoodsID == orderDetail.GoodsID && p.MemID == model.MemID && (p.PassDate == 0 || p.PassDate >= cTime) && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not && p.IsLimit == 1);
                                        cardNo = memberCountCardList.Sum(p => p.Number);
                                    }
                                    // isCount 1 always prints the balance. isCount 0 prints it
                                    // only when it is positive and otherwise prints "不限次".
                                    if ((isCount == 0 && cardNo > 0M) || isCount == 1)
                                    {
                                        roCNo.AppendFormat("（{0}：数量{1},剩余{2}）", orderDetail.GoodsName.HandleSubstring(9), orderDetail.Number.ToString("0.##") + orderDetail.Unit, cardNo.ToString("0.##") + orderDetail.Unit);
                                    }
                                    else
                                    {
                                        roCNo.AppendFormat("（{0}：数量{1},剩余{2}）", orderDetail.GoodsName.HandleSubstring(9), orderDetail.Number.ToString("0.##") + orderDetail.Unit, "不限次");
                                    }
                                }
                                else
                                {
                                    // Neither lookup found a card, so only the ordered quantity is
                                    // written, with no remaining part.
                                    roCNo.AppendFormat("（{0}：数量{1}）", orderDetail.GoodsName.HandleSubstring(9), orderDetail.Number.ToString("0.##") + orderDetail.Unit);
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
                index++;
            }
            // The result is empty only when nothing was appended, for example for an order with a
            // single non-times-card row.
            return roCNo.ToString();
            #endregion
        }

        /// <summary>
        /// 获取会员剩余次数
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public string GetMemSurplusCountDetail(string memId)
        {


            #region 查询会员商品次数
            StringBuilder roCNo = new StringBuilder();
            long cTime = DateTimeExtension.ToShortValue(DateTime.Now);
            // Only cards with a positive Number are loaded, and they must have PassDate 0 or not
            // before now and must not be deleted.
            List<MemberCountCard> memberCountCardList = this._MemberCountCardRepository.Get(p => p.CompID == this._WorkContext.CompID && p.Number > 0M && p.MemID == memId && (p.PassDate == 0 || p.PassDate >= cTime) && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not);
            if (memberCountCardList != null && memberCountCardList.Any())
            {
                string[] goodsIds = memberCountCardList.Select(p => p.GoodsID).ToArray();
                //商品列表
                List<GoodsInfo> goodsInfoList = this._GoodsInfoRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not && goodsIds.Contains(p.Id));
                // If none of the cards' goods exist undeleted, the method returns "无" at once.
                if (goodsInfoList == null || !goodsInfoList.Any())
                {
                    return "无";
                }

                //次卡列表
                List<MemSurplusCountDetailDto> surplusCountList = new List<MemSurplusCountDetailDto>();
                // Cards are grouped by GoodsID. The first card of a goods creates the entry with
                // its name, Number, IsLimit and the goods' MeasureUnit; later cards of that goods
                // only add to Number, so cards of 3 and 4 give 7. Cards whose goods were not found
                // are skipped.
                foreach (MemberCountCard memberCountCard in memberCountCardList)
                {
                    GoodsInfo goodsInfo = goodsInfoList.FirstOrDefault(p => p.Id == memberCountCard.GoodsID);
                    if (goodsInfo != null && !string.IsNullOrWhiteSpace(goodsInfo.Id))
                    {
                        //商品详情
                        MemSurplusCountDetailDto memSurplusCountDetail = surplusCountList.FirstOrDefault(p => p.GoodsID == memberCountCard.GoodsID);
                        if (memSurplusCountDetail != null && !string.IsNullOrWhiteSpace(memSurplusCountDetail.GoodsID))
                        {
                            memSurplusCountDetail.Number += memberCountCard.Number;
                        }
                        else
                        {
                            memSurplusCountDetail = new MemSurplusCountDetailDto();

                            memSurplusCountDetail.GoodsID = memberCountCard.GoodsID;
                            memSurplusCountDetail.GoodsName = memberCountCard.GoodsName;
                            memSurplusCountDetail.Number = memberCountCard.Number;
                            memSurplusCountDetail.Unit = goodsInfo.MeasureUnit;
                            // IsLimit is taken from the first card seen for the goods, and later
                            // cards of the same goods never change it.
                            memSurplusCountDetail.IsLimit = 1;
                            if (memberCountCard.IsLimit == 0)
                            {
                                memSurplusCountDetail.IsLimit = 0;
                            }
                            surplusCountList.Add(memSurplusCountDetail);
                        }
                    }
                }
                if (surplusCountList != null && surplusCountList.Any())
                {
                    // Fragments are appended back to back with no separator, in the order in which
                    // each goods first appears in the card list.
                    foreach (MemSurplusCountDetailDto surplusCountDetail in surplusCountList)
                    {
                        if (surplusCountDetail.IsLimit == 0 && surplusCountDetail.Number > 0M || surplusCountDetail.IsLimit == 1)
                        {
                            roCNo.AppendFormat("（{0}：数量{1}）", surplusCountDetail.GoodsName.HandleSubstring(9), surplusCountDetail.Number.ToString("0.##") + surplusCountDetail.Unit);
                        }
                        else
                        {
                            roCNo.AppendFormat("（{0}：数量{1}）", surplusCountDetail.GoodsName.HandleSubstring(9), "不限次");
                        }
                    }
                }

            }

            // "无" is also returned when the member has no matching cards at all.
            if (string.IsNullOrWhiteSpace(roCNo.ToString()))
            {
                return "无";
            }
            return roCNo.ToString();

            #endregion
        }

        /// <summary>
        /// 获取会员剩余次数
        /// </summary>
        /// <param name="memId"></param>
        /// <returns></returns>
        public string GetMemSurplusCount(string memId)
        {
            #region 查询会员商品次数
            string countNo = "0";
            long cTime = DateTimeExtension.ToShortValue(DateTime.Now);
            // Uses the same card filter as GetMemSurplusCountDetail but checks no goods, so cards
            // whose goods are deleted still count toward the total.
            List<MemberCountCard> memberCountCardList = this._MemberCountCardRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == (int)Domain.Enums.IsDeleteStatus.Not && p.MemID == memId && p.Number > 0M && (p.PassDate == 0 || p.PassDate >= cTime));
            //判断是否有不限次卡
            if (memberCountCardList.Any(p => p.IsLimit == 0))
            {
                if (memberCountCardList.Sum(p => p.Number) > 0)
                {
                    countNo = memberCountCardList.Sum(p => p.Number).ToString("0.##");
                }
                else
                {
                    countNo = "不限次";
                }
            }
            else
            {
                // With no cards the sum is 0, so the result is "0".
                countNo = memberCountCardList.Sum(p => p.Number).ToString("0.##");
            }
            return countNo;
            #endregion
        }

        /// <summary>
        /// 获取积分兑换明细，字符串类型
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public string GetRedeemGiftDetail(OrderLog model)
        {
            int index = 0;
            #region 消积分明细 格式为（美发-7.81：积分750.00次，数量1.00)
            // The extra arguments null and true are passed unchanged to the repository Get call.
            List<OrderDetail> orderDetailList = this._OrderDetailRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OrderID == model.Id, null, true);

            //对兑换积分商品进行拼接
            StringBuilder rgfNo = new StringBuilder();
            // index works as in GetCountConsumeDetail, so fragments are joined by "、" with none
            // before the first.
            foreach (OrderDetail orderDetail in orderDetailList)
            {
                if (index != 0)
                {
                    rgfNo.Append("、");
                }
                switch (orderDetail.GoodsType)
                {
                    case (int)Luck.Garvetra.Domain.Enums.GoodsType.Task:
                    case (int)Luck.Garvetra.Domain.Enums.GoodsType.INTEGRAL:
                    // Every goods type falls into this one branch, so each row appends exactly one
                    // fragment. DiscountPrice is shown as the points value and Number as the
                    // quantity, both formatted "0.##"; for example, 750.00 and 1.00 give
                    // "积分750,数量1".
                    default:
                        //积分兑换积分不会有任务类型且积分类型不会调用本方法
                        rgfNo.AppendFormat("（{0}：积分{1},数量{2}）", orderDetail.GoodsName.HandleSubstring(9), orderDetail.DiscountPrice.ToString("0.##"), orderDetail.Number.ToString("0.##"));
                        break;
                }
                index++;
            }
            // An order with no detail rows yields an empty string.
            return rgfNo.ToString();
            #endregion
        }
    }
}
