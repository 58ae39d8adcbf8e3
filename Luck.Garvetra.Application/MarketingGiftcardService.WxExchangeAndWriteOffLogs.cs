/*
 * Handles gift-card exchange payments from the public account, and lists, shows and exports
 * gift-card write-off records. The payment path runs in order: check the company's pay settings,
 * pick a shop merchant code, save a temporary order keyed by a fresh trace code, call
 * LuckPayUtility.JsPay, then either write a pre-payment log and update the temporary order, or
 * delete it. The list and export methods build the same joined MySQL select over the write-off log
 * with identical filters; the list pages it, and the export stores the query text in a task
 * record. Section numbers can be added or have their state changed, each committed through the
 * shared unit of work. Every quoted string value put into SQL here passes through
 * EscapeGiftCardSqlValue first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Server.Domain.Entities;
using Luck.Common.Pay;

namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {
        /// <summary>
        /// 公众号-购买兑换礼品券
        /// </summary>
        /// <returns></returns>
        public ToResultJson WxExchangeGiftCardByPublic(ExchangeGiftCardWriteOffInputDto dto)
        {
            // Starts as a failure result. The early exits below only fill msg, and status becomes
            // 1 only after JsPay returns code "01".
            ToResultJson result = new ToResultJson(0, "");

            // The request is serialized once, and the same JSON is stored with the temporary order
            // and as the Detail of the pre-payment log.
            string strDto = Newtonsoft.Json.JsonConvert.SerializeObject(dto);

            //企微支付流水号
            string WxPayTraceCode = Guid.NewGuid().ToString("N");

            //获取企业的微信支付信息，为了获取支付密钥
            CompPaymentDto compPaymentConfig = new CompService().GetCompPaymentInfo(_WorkContext.CompCode);

            // Only the code of each enabled pay option is kept. The request is rejected unless
            // "010" is among them, which is the same value later sent as pay_type.
            var payTypes = (new SysArgumentService(_WorkContext).PayOnList()).Select(p => p.code).ToList();
            if (!payTypes.Contains("010"))
            {
                result.msg = "支付设置未开启微信支付";
                return result;
            }

            // Both the merchant number and the signing key of the company config must be set, even
            // though the key actually sent comes from the shop merchant code below. Either one
            // blank stops the request before any order is created.
            if (string.IsNullOrEmpty(compPaymentConfig.MerchantCode))
            {
                result.msg = "企业未配置支付商户号";
                return result;
            }
            if (string.IsNullOrEmpty(compPaymentConfig.SignKey))
            {
                result.msg = "企业未配置支付密钥";
                return result;
            }

            #region 创建订单临时表
            // The temporary order gets the fresh trace code, the member shop and the current user.
            // It is persisted only later by SaveOrderTemp, once the payment request is built.
            OrderTemp orderTemp = new OrderTemp();
            orderTemp.TerminalTrace = WxPayTraceCode;//保存和写入支付流水
            orderTemp.ShopID = _WorkContext.MShopID;
            orderTemp.MasterID = _WorkContext.UID;
            ShopMerchantCodeService SmcService = new ShopMerchantCodeService(_WorkContext);
            // Picks the shop's merchant code for this order type. Its key, terminal, merchant
            // number and channel are copied onto the temporary order, and from there into the
            // payment request.
            ShopMerchantCodePayOutDto shopMerchantCodePayOutDto = SmcService.FindShopPayMerchantCodeInfo(_WorkContext.ShopID, dto.OrderType, false);
            LoggerHelper.Info(string.Format("创建临时订单商户号信息:CompCode-{0};ShopID-{1};MasterID-{2};OrderType-{3};MerInfo-{4}",
                orderTemp.CompCode, orderTemp.ShopID, orderTemp.MasterID, orderTemp.OrderType, Newtonsoft.Json.JsonConvert.SerializeObject(new
                {
                    shopMerchantCodePayOutDto.status,
                    shopMerchantCodePayOutDto.msg,
                    shopMerchantCodePayOutDto.ShopMerchantCodeID,
                    shopMerchantCodePayOutDto.PayMerchantCode,
                    shopMerchantCodePayOutDto.PayTerminalID,
                    shopMerchantCodePayOutDto.PayChannelType
                })));
            // A status other than 1 returns at once with the lookup's own message, before any
            // temporary order or payment exists, so no shunt count is recorded.
            if (shopMerchantCodePayOutDto.status != 1)
            {
                //收款码错误信息
                return new ToResultJson(0, "009901", shopMerchantCodePayOutDto.msg);
            }

            orderTemp.Key = shopMerchantCodePayOutDto.PaySignKey;
            orderTemp.Terminalid = shopMerchantCodePayOutDto.PayTerminalID;
            orderTemp.MerchantNo =shopMerchantCodePayOutDto.PayMerchantCode;
            orderTemp.ChannelType = shopMerchantCodePayOutDto.PayChannelType;
            orderTemp.ShopMerchantCodeID = shopMerchantCodePayOutDto.ShopMerchantCodeID;
            #endregion

            //获取会员
            MemCard memcard = null;
            // A blank MemID falls back to the guest card. Either way, a card without an Id ends
            // the request with "009905".
            if (!string.IsNullOrWhiteSpace(dto.MemID))
            {
                memcard = new MemCardService(_WorkContext).GetByID(dto.MemID);
            }
            else
            {
                memcard = new MemCardService(_WorkContext).GetGuest();
            }
            if (null == memcard || string.IsNullOrWhiteSpace(memcard.Id))
            {
                return new ToResultJson(0, "009905", "会员信息不存在");
            }

            #region 发起支付

            LuckJsPay jsPay = new LuckJsPay();
            jsPay.app_id = _WorkContext.AuthorizerAppID;
            jsPay.open_id = dto.OpenID;
            // Freight is turned into hundredths and rounded to a whole number by F0 formatting
            // before parsing; for example 12.30 becomes 1230.00 and is sent as "1230".
            jsPay.total_fee = long.Parse((dto.Freight * 100).ToString("F0")).ToString();//支付金额(支付分)

            jsPay.order_body = "会员自助兑换核销礼品卡";//支付备注
            // The same trace code goes into attach, terminal_trace, the temporary order's
            // TerminalTrace and the BillCode of notify_url, so every record of this payment shares
            // one key.
            jsPay.attach = WxPayTraceCode;//商户私有参数,用于回调时原样返回
            //品台支付变量
            jsPay.pay_type = "010";
            jsPay.channel_type = orderTemp.ChannelType;
            jsPay.merchant_no = orderTemp.MerchantNo;
            jsPay.terminal_id = orderTemp.Terminalid;
            jsPay.terminal_trace = WxPayTraceCode;
            jsPay.terminal_time = DateTime.Now.ToString("yyyyMMddHHmmss");
            jsPay.key = orderTemp.Key;
            jsPay.notify_url = _WorkContext.WeChatDomain + "/SweepPayReturn/PayReturn?CompCode=" + _WorkContext.CompCode + "&BillCode=" + WxPayTraceCode;

            jsPay.ShopID = _WorkContext.ShopID;
            jsPay.ShopName = _WorkContext.ShopName;
            jsPay.CompID = _WorkContext.CompID;
            jsPay.CompCode = _WorkContext.CompCode;

            // The temporary order is saved before the pay call. A status other than 1 is returned
            // as is, and nothing after this runs.
            var createTempResult = new BusinessService(_WorkContext).SaveOrderTemp(orderTemp, dto.OrderType, strDto, 2, true, 0M);
            if (createTempResult.status != 1)
            {
                return createTempResult;
            }
            // orgNo stays empty unless the company has an agent account and a non-blank org number
            // is found for that account and the chosen channel.
            jsPay.orgNo = string.Empty;//设置机构号
            if (!string.IsNullOrWhiteSpace(_WorkContext.AgentAccount))
            {
                //根据代理平台账号获取授权号
                var orgNoInfo = new CompService().FindAgentOrgNoInfo(_WorkContext.AgentAccount, jsPay.channel_type);
                if (null != orgNoInfo && !string.IsNullOrWhiteSpace(orgNoInfo.OrgNo))
                {
                    jsPay.orgNo = orgNoInfo.OrgNo;
                }
            }

            //默认支付想成功，且不用考虑订单是否支付成功（这个商家可能拿到微信商家支付密钥，自己组合请求）
            bool payLogSuccess = true;
            // Only return_code "01" counts as a started payment. Any other code goes to the else
            // branch, which removes the temporary order.
            var payResult = LuckPayUtility.JsPay(jsPay);
            if (payResult.return_code == "01")
            {
                //根据流水号查询支付流水表
                var payLog = new MySqlDapperRepository(DBConnectionStrings.LuckPaymentDbContextStr)
                             .Single<QuickPayLog>(string.Format("select * from tbl_quickpaylog where FlowNo='{0}'", EscapeGiftCardSqlValue(payResult.out_trade_no)));
                // The stored amount is in hundredths, so it is divided by 100 before being
                // compared with the temporary order's Money. When no log row matches the FlowNo,
                // the check is skipped. A mismatch returns before the pre-payment log, the
                // temporary order update and the shunt record.
                if (null != payLog && decimal.Parse(payLog.Ammount) / 100 != orderTemp.Money)
                {
                    LoggerHelper.Redis(string.Format("实际支付金额与在线支付金额不一致:out_trade_no-{0};", payResult.out_trade_no));
                    return new ToResultJson(0, "300916");
                }
                payLogSuccess = true;
                // result.data holds the whole JsPay response for the caller.
                result.status = 1;
                result.data = payResult;
                //发起支付成功
                //创建流水数据
                PrePaymentLog prePaymentLog = new PrePaymentLog();
                // The pre-payment log links the pay service's out_trade_no to the trace code as
                // BillCode, together with the member, OpenID, freight and the serialized request.
                prePaymentLog.CompID = _WorkContext.CompID;
                prePaymentLog.OutTradeNo = payResult.out_trade_no;
                prePaymentLog.BillCode = WxPayTraceCode;
                prePaymentLog.MemID = memcard.Id;
                prePaymentLog.OpenID = dto.OpenID;
                prePaymentLog.PayMoney = dto.Freight.ToString();
                prePaymentLog.Detail = strDto;
                prePaymentLog.BillType = (int)BillTypeEnum.TempOrder_H5Exchange_GiftCard;
                new CompService().SetPrePaymentLog(prePaymentLog);
                //填充临时订单s流水号
                orderTemp.OutTradeNo = prePaymentLog.OutTradeNo;
                // The temporary order receives out_trade_no and pay_type only after the
                // pre-payment log has been written.
                orderTemp.PayType = payResult.pay_type;
                new OrderTempService(_WorkContext).UpdateOrderTemp(orderTemp);
            }
            else
            {
                payLogSuccess = false;
                result.status = 0;
                result.msg = payResult.return_msg;
                //删除临时订单主表和从表
                try
                {
                     // Deletion problems are only logged: a bad status goes to Redis and an
                     // exception to Error. The caller still receives the pay service's return_msg.
                     var deleteOrderTempResult = new OrderTempService(_WorkContext).DeleteOrderTemp(orderTemp.Id, 0);
                    if (deleteOrderTempResult.status != 1)
                    {
                        LoggerHelper.Redis("WxExchangeGiftCardByPublic--发起支付失败，删除临时订单失败:" + deleteOrderTempResult.msg);
                    }
                }
                catch (Exception e)
                {
                    LoggerHelper.Error("WxExchangeGiftCardByPublic--发起支付失败，删除临时订单异常:" + e.Message, e);
                }
            }
            #endregion
            // Runs after both outcomes of the pay call and passes whether the payment started. The
            // early returns above skip it.
            new ShopMerchantCodeService(this._WorkContext)
                    .RecordMerchantCodeShuntNumNew(shopMerchantCodePayOutDto, dto.OrderType, payLogSuccess);//成功支付流水

            return result;
        }

        /// <summary>
        /// Loads one member card with its account totals and the names of its shop, level and
        /// creating user, leaving out deleted cards and card number '0000'. When nothing matches it
        /// returns an empty MemberCardDto instead of null, so callers must test Id rather than
        /// null.
        /// </summary>
        public MemberCardDto GetMemberCardInfo(string Id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" select mc.*,ma.Money,ma.Point,ma.TotalPay,ma.TotalPoint,ma.TotalBuy,ma.TotalCount,ma.RemainingCount,s.ShopName,ml.LevelName,u.UserName CreateUserName ");
            sb.Append(" from tbl_member_card mc LEFT JOIN tbl_member_account ma ON mc.CompID=ma.CompID AND mc.Id=ma.MemID ");
            sb.Append(" LEFT JOIN tbl_shop s ON mc.ShopID=s.Id AND mc.CompID=s.CompID ");
            sb.Append(" LEFT JOIN tbl_member_level ml ON mc.LevelID=ml.Id AND mc.CompID=ml.CompID ");
            sb.Append(" LEFT JOIN tbl_user u ON mc.CreateUid=u.Id AND mc.CompID=u.CompID ");
            sb.AppendFormat(" where mc.IsDelete=0 and mc.CardID !='0000' and mc.Id='{0}' and mc.CompID={1} ", EscapeGiftCardSqlValue(Id), _WorkContext.CompID);
            var result = _GarvetraDapperHelper.Instance.Single<MemberCardDto>(sb.ToString());

            if (result == null || string.IsNullOrWhiteSpace(result.Id))
            {
                //返回个默认值
                return new MemberCardDto();
            }
            return result;
        }

        /// <summary>
        /// 分页获取核销记录
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="dto"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<GiftCardWriteOffLogListOutDto> GetGiftCardWriteOffLogPage(int page, int rows, GiftCardWriteOffLogFilterDto dto, out int total)
        {
            // Lists the current company's write-off logs, newest first, joined to gift card, card
            // log, section, member and shop. The section row is the one whose StartNum to EndNum
            // range contains the card log's GiftNo, and it supplies Channel.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select wol.Id as WriteOffID,gcl.GiftNoNew,gc.GiftCardName,gcl.GiftCardCode,gc.GiftCardType,wol.GiftCardState,wol.GiftCardAmount,wol.LogisticsType, ");
            sbSql.Append(" gs.Channel,wol.WriteOffMemID,mc.CardName WriteOffMemName, wol.WriteOffTime,wol.ShopID,shop.ShopName,");
            sbSql.Append(" IFNULL(wol.Remark,'') Remark,IFNULL(wol.ConsigneeName,'') ConsigneeName,IFNULL(wol.ConsigneeMobile,'') ConsigneeMobile , ");
            sbSql.Append(" IFNULL(wol.ConsigneeAddress,'') ConsigneeAddress,IFNULL(wol.ExpressNo,'') ExpressNo,IFNULL(wol.ExpressName,'') ExpressName,IFNULL(wol.ExpressCode,'') ExpressCode, ");
            sbSql.Append(" IFNULL(wol.Province,'') Province,IFNULL(wol.City,'') City,IFNULL(wol.Area,'') Area ");
            sbSql.Append(" from tbl_marketing_giftcard_writeoff_log wol LEFT JOIN tbl_marketing_giftcard gc on wol.CompID=gc.CompID and wol.GiftCardID=gc.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_log gcl on wol.CompID=gcl.CompID and wol.GiftCardLogID=gcl.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_section gs on gcl.CompID=gs.CompID and gcl.GiftCardID=gs.GiftCardID and gcl.GiftNo BETWEEN gs.StartNum and gs.EndNum ");
            sbSql.Append(" LEFT JOIN tbl_member_card mc on  wol.CompID=mc.CompID and wol.WriteOffMemID=mc.Id ");
            sbSql.Append(" LEFT JOIN tbl_shop shop on  wol.CompID=shop.CompID and wol.ShopID=shop.Id ");
            sbSql.AppendFormat(" where wol.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.GiftCardCode))
            {
                // One input matches either the card code or the new gift number.
                sbSql.AppendFormat(" and (gcl.GiftCardCode='{0}' or gcl.GiftNoNew='{0}') ", EscapeGiftCardSqlValue(dto.GiftCardCode));
            }
            if (!string.IsNullOrWhiteSpace(dto.WriteOffMem))
            {
                // The member filter does a substring match on card name but an exact match on
                // mobile.
                sbSql.AppendFormat(" and (mc.CardName like '%{0}%' or mc.Mobile='{0}') ", EscapeGiftCardSqlValue(dto.WriteOffMem));
            }
            if (!string.IsNullOrWhiteSpace(dto.Channel))
            {
                sbSql.AppendFormat(" and gs.Channel like '%{0}%' ", EscapeGiftCardSqlValue(dto.Channel));
            }
            if (!String.IsNullOrWhiteSpace(dto.GiftCardID))
            {
                sbSql.AppendFormat(" and wol.GiftCardID='{0}' ", EscapeGiftCardSqlValue(dto.GiftCardID));
            }
            // A state of 99 means no state filter; any other value must equal GiftCardState
            // exactly.
            if (dto.GiftCardState != 99)
            {
                sbSql.AppendFormat(" and wol.GiftCardState={0} ", dto.GiftCardState);
            }
            if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                sbSql.AppendFormat(" and wol.ShopID='{0}' ", EscapeGiftCardSqlValue(dto.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(dto.STime))
            {
                // The start date gets 00:00:00 and the end date gets 23:59:59 appended, so both
                // days are fully included. ToLongValue turns each into the number compared with
                // WriteOffTime.
                sbSql.AppendFormat(" and wol.WriteOffTime>={0}", Convert.ToDateTime(dto.STime + " 00:00:00").ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(dto.ETime))
            {
                sbSql.AppendFormat(" and wol.WriteOffTime<={0} ", Convert.ToDateTime(dto.ETime + " 23:59:59").ToLongValue());
            }
            sbSql.Append(" ORDER BY wol.WriteOffTime DESC ");
            // The offset is (page-1)*rows, and page 0 is treated like page 1. For page 3 with 20
            // rows this gives LIMIT 40,20.
            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // The filtered query is wrapped so that MySQL's SQL_CALC_FOUND_ROWS and FOUND_ROWS()
            // report the count before LIMIT, which GetPaged returns through total.
            string _SqlStr = $@"SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + $@") tbl " + limit + @" ; SELECT FOUND_ROWS() as total;";
            total = 0;
            // total is reset first and then filled by GetPaged. An empty page returns a new empty
            // list and skips the content step.
            var list = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<GiftCardWriteOffLogListOutDto>(_SqlStr, out total);
            if (list == null || !list.Any())
            {
                return new List<GiftCardWriteOffLogListOutDto>();
            }

            #region 填充核销内容
            //暂时只取旅游券核销商品信息
            var wlogIds = list.Where(p => p.GiftCardType == (int)GiftCardTypeEnum.GiftCardType_LY).Select(p => long.Parse(p.WriteOffID)).ToList();

            // Detail rows are fetched in one query, only for the GiftCardType_LY log IDs on this
            // page. WriteOffID is a string, which is why it needs long.Parse above and ToString in
            // the match below.
            var writeRepository = _MarketingGiftCardWriteOffDetailRepository.Get(p =>
                p.CompID == _WorkContext.CompID && wlogIds.Contains(p.GiftCardWriteOffLogID));

            foreach (var item in list)
            {
                item.WriteOffContent = "";
                // For GiftCardType_LY rows, each goods line is written as name, "X" and the
                // quantity from Precision(2), ending in a semicolon. A row with no details falls
                // back to the gift card name. If no details exist for the whole page, the content
                // stays empty.
                if (item.GiftCardType == (int)GiftCardTypeEnum.GiftCardType_LY)
                {
                    if (writeRepository != null && writeRepository.Any())
                    {
                        var _glist = writeRepository.Where(p => p.GiftCardWriteOffLogID.ToString() == item.WriteOffID);
                        if (_glist != null && _glist.Any())
                        {
                            foreach (var citem in _glist)
                            {
                                item.WriteOffContent += citem.GoodsName + "X" + (citem.Quanity.Precision(2)).ToString() + ";";
                            }
                        }
                        else
                        {
                            //还没提货的核销记录
                            item.WriteOffContent = item.GiftCardName;
                        }
                    }
                }
                else
                {
                    // Every other card type shows its amount followed by the stored-value suffix.
                    item.WriteOffContent = (item.GiftCardAmount.Precision(2)).ToString() + "元储值";
                }
            }
            #endregion
            return list;
        }

        /// <summary>
        /// 获取礼品卡核销详情
        /// </summary>
        /// <param name="wologId">核销记录主键</param>
        /// <returns></returns>
        public GiftCardWriteOffDetailOutDto FindGiftCardWriteOffDetail(long wologId)
        {
            // Loads one write-off log of the current company by Id, using the list's joins without
            // the member join and adding Freight. Returns null when no row matches.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select wol.Id as WriteOffID,gcl.GiftNoNew,gc.GiftCardName,gcl.GiftCardCode,gc.GiftCardType,wol.GiftCardState,wol.GiftCardAmount,wol.LogisticsType, ");
            sbSql.Append(" gs.Channel,wol.WriteOffMemID,wol.WriteOffTime,wol.ShopID,shop.ShopName,wol.Freight,");
            sbSql.Append(" IFNULL(wol.Remark,'') Remark,IFNULL(wol.ConsigneeName,'') ConsigneeName,IFNULL(wol.ConsigneeMobile,'') ConsigneeMobile , ");
            sbSql.Append(" IFNULL(wol.ConsigneeAddress,'') ConsigneeAddress,IFNULL(wol.ExpressNo,'') ExpressNo,IFNULL(wol.ExpressName,'') ExpressName,IFNULL(wol.ExpressCode,'') ExpressCode, ");
            sbSql.Append(" IFNULL(wol.Province,'') Province,IFNULL(wol.City,'') City,IFNULL(wol.Area,'') Area ");
            sbSql.Append(" from tbl_marketing_giftcard_writeoff_log wol LEFT JOIN tbl_marketing_giftcard gc on wol.CompID=gc.CompID and wol.GiftCardID=gc.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_log gcl on wol.CompID=gcl.CompID and wol.GiftCardLogID=gcl.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_section gs on gcl.CompID=gs.CompID and gcl.GiftCardID=gs.GiftCardID and gcl.GiftNo BETWEEN gs.StartNum and gs.EndNum ");
            sbSql.Append(" LEFT JOIN tbl_shop shop on  wol.CompID=shop.CompID and wol.ShopID=shop.Id ");
            sbSql.AppendFormat(" where wol.CompID={0} and wol.Id={1} ", _WorkContext.CompID, wologId);

            var model = new MySqlDapperRepository(_WorkContext.ReadConnectString)
                .Single<GiftCardWriteOffDetailOutDto>(sbSql.ToString());

            if (model == null)
            {
                return null;
            }

            //核销会员信息
            var memcard = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == model.WriteOffMemID);

            // Member name and card number come from the member repository rather than from the
            // SQL. A missing member leaves both unset.
            if (memcard != null)
            {
                model.WriteOffMemName = memcard.CardName;
                model.WriteOffMemCode = memcard.CardID;
            }

            #region 填充购买信息

            // GiftList starts as an empty list, so callers get a list even when there are no
            // detail rows.
            model.GiftList = new List<GiftCardWriteOffDetailGiftOutDto>();
            long wid = long.Parse(model.WriteOffID);
            var wlogDetails = _MarketingGiftCardWriteOffDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardWriteOffLogID == wid);
            if (wlogDetails != null && wlogDetails.Any())
            {
                model.GiftList = wlogDetails.Select(p => new GiftCardWriteOffDetailGiftOutDto()
                {
                    GoodsID = p.GoodsID,
                    GoodsName = p.GoodsName,
                    GoodsCode = p.GoodsCode,
                    GoodsType = p.GoodsType,
                    Quanity = p.Quanity
                }).ToList();
            }
            #endregion
            return model;
        }

        /// <summary>
        /// 导出礼品卡核销记录
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public ToResultJson ExportGiftCardWriteOffLog_Plan(GiftCardWriteOffLogFilterDto dto, string date)
        {
            // Builds the list query with the same filters and order but without paging, and saves
            // it as the MainCloumns text of an Excel export task in Created state, with date in
            // ChildCloumns. The query is not run here. Any change to the list filters must be
            // repeated here.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select wol.Id as WriteOffID,gcl.GiftNoNew,gc.GiftCardName,gcl.GiftCardCode,gc.GiftCardType,wol.GiftCardState,wol.GiftCardAmount,wol.LogisticsType, ");
            sbSql.Append(" gs.Channel,wol.WriteOffMemID,mc.CardName WriteOffMemName, wol.WriteOffTime,wol.ShopID,shop.ShopName,");
            sbSql.Append(" IFNULL(wol.Remark,'') Remark,IFNULL(wol.ConsigneeName,'') ConsigneeName,IFNULL(wol.ConsigneeMobile,'') ConsigneeMobile , ");
            sbSql.Append(" IFNULL(wol.ConsigneeAddress,'') ConsigneeAddress,IFNULL(wol.ExpressNo,'') ExpressNo,IFNULL(wol.ExpressName,'') ExpressName,IFNULL(wol.ExpressCode,'') ExpressCode, ");
            sbSql.Append(" IFNULL(wol.Province,'') Province,IFNULL(wol.City,'') City,IFNULL(wol.Area,'') Area ");
            sbSql.Append(" from tbl_marketing_giftcard_writeoff_log wol LEFT JOIN tbl_marketing_giftcard gc on wol.CompID=gc.CompID and wol.GiftCardID=gc.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_log gcl on wol.CompID=gcl.CompID and wol.GiftCardLogID=gcl.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_section gs on gcl.CompID=gs.CompID and gcl.GiftCardID=gs.GiftCardID and gcl.GiftNo BETWEEN gs.StartNum and gs.EndNum ");
            sbSql.Append(" LEFT JOIN tbl_member_card mc on  wol.CompID=mc.CompID and wol.WriteOffMemID=mc.Id ");
            sbSql.Append(" LEFT JOIN tbl_shop shop on  wol.CompID=shop.CompID and wol.ShopID=shop.Id ");
            sbSql.AppendFormat(" where wol.CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(dto.GiftCardCode))
            {
                sbSql.AppendFormat(" and (gcl.GiftCardCode='{0}' or gcl.GiftNoNew='{0}') ", EscapeGiftCardSqlValue(dto.GiftCardCode));
            }
            if (!string.IsNullOrWhiteSpace(dto.WriteOffMem))
            {
                sbSql.AppendFormat(" and (mc.CardName like '%{0}%' or mc.Mobile='{0}') ", EscapeGiftCardSqlValue(dto.WriteOffMem));
            }
            if (!string.IsNullOrWhiteSpace(dto.Channel))
            {
                sbSql.AppendFormat(" and gs.Channel like '%{0}%' ", EscapeGiftCardSqlValue(dto.Channel));
            }
            if (!String.IsNullOrWhiteSpace(dto.GiftCardID))
            {
                sbSql.AppendFormat(" and wol.GiftCardID='{0}' ", EscapeGiftCardSqlValue(dto.GiftCardID));
            }
            if (dto.GiftCardState != 99)
            {
                sbSql.AppendFormat(" and wol.GiftCardState={0} ", dto.GiftCardState);
            }
            if (!string.IsNullOrWhiteSpace(dto.ShopID))
            {
                sbSql.AppendFormat(" and wol.ShopID='{0}' ", EscapeGiftCardSqlValue(dto.ShopID));
            }
            if (!string.IsNullOrWhiteSpace(dto.STime))
            {
                sbSql.AppendFormat(" and wol.WriteOffTime>={0}", Convert.ToDateTime(dto.STime + " 00:00:00").ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(dto.ETime))
            {
                sbSql.AppendFormat(" and wol.WriteOffTime<={0} ", Convert.ToDateTime(dto.ETime + " 23:59:59").ToLongValue());
            }
            sbSql.Append(" ORDER BY wol.WriteOffTime DESC ");

            DoTaskLog log = new DoTaskLog
            {
                MainCloumns = sbSql.ToString(),
                ChildCloumns = date,
                TaskType = (int)TaskRunerTypeEnum.ExcelExport,
                TaskState = (int)TaskStateEnum.Created,
                TaskName = TaskReportTypeEnum.ExportGiftWriteOffLog.ConvertToDesc() + "导出",
                ReportType = (int)TaskReportTypeEnum.ExportGiftWriteOffLog
            };

            // The result of adding the task record is returned unchanged to the caller.
            return new DoTaskLogService(_WorkContext).Add(log);
        }

        /// <summary>
        /// 増加自定义卡号
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveSectionNo(MarketingGiftcardSection inputDto)
        {
            // Stamps the section through Create with the current user and gives it an Id from
            // IdWorker before committing. The commit result alone picks "000000" or "009902".
            ToResultJson result = new ToResultJson();
            inputDto.Create(_WorkContext.User);
            inputDto.Id = IdWorker.Current.nextId();
            _MarketingGiftcardSectionRepository.Create(inputDto);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 更改自定义卡号
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateSectionNo(SectionStateDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            // The lookup is limited to the current company, so an Id from another company reports
            // not found. Only State is changed.
            var info = _MarketingGiftcardSectionRepository.Find(x => x.Id == inputDto.Id && x.CompID == _WorkContext.CompID);
            if (info != null)
            {
                info.State = inputDto.State;
                _MarketingGiftcardSectionRepository.Update(info);
                result.status = _UnitOfWork.Commit() ? 1 : 0;
                if (result.status == 1)
                {
                    return new ToResultJson(1, "000000");
                }
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(0, "009902", "礼品卡不存在");
        }

        /// <summary>
        /// Returns null unchanged; otherwise every backslash and every single quote is doubled, so
        /// a'b\c becomes a''b\\c. Used for values placed between single quotes in the queries
        /// above.
        /// </summary>
        private static string EscapeGiftCardSqlValue(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}
