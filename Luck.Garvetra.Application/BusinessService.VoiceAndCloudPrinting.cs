/*
 * Handles what happens after a payment: a voice broadcast of the amounts paid, ticket printing on
 * cloud printers, and checking whether a payment result has been recorded. Every device and
 * payment lookup is limited to the company in _WorkContext.CompID. The voice method builds payment
 * lines from the order's payment rows, then finds a speaker device from the given id or from the
 * shop's linked device, and pushes the broadcast through LuckPrinter. The two printing methods
 * serialize the ticket to JSON, fill a CloudPrinterDto and send it with LuckPrinter.CloudPrinter.
 * The mini-program print runs only after a value-added service check passes and the shop's print
 * setting is switched on.
 */
using Luck.Common.Extensions;
using Luck.Server.DTO;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using OrderPayment = Luck.Garvetra.Domain.Entities.OrderPayment;
using OrderPaymentPrintOutputDto = Luck.Utils.Printer.OrderPaymentPrintOutputDto;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        #region 打印相关事宜，包括小票打印、电子发票打印、自助核销小票打印

        #region 消费成功播报语音

        /// <summary>
        /// 消费成功播报语音
        /// </summary>
        public void ConsumeVoiceAnnouncements(string orderId, string shopId, string oilsGunNum = "", string equipmentId = "")
        {
            #region 定义

            // The configured payment types turn each payment code into a display name. A payment
            // whose code has no match here is left out of the broadcast.
            var paymenttypelist = new CustomPaymentTypeService(_WorkContext).AllPaymentList(true);

            //支付信息
            List<OrderPaymentPrintOutputDto> orderPaymentPrintOutputDtos =
                new List<OrderPaymentPrintOutputDto>();

            // Only rows of this order with a positive amount are read, so zero-amount payments are
            // never announced.
            var payinfos = _OrderPaymentRepository.Get(p =>
                p.CompID == _WorkContext.CompID && p.OrderID == orderId && p.PayAmount > 0);

            foreach (var item in payinfos)
            {
                // If several payment types share a code, the first one found gives the name.
                var controFor = paymenttypelist.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);

                if (controFor != null)
                {
                    orderPaymentPrintOutputDtos.Add(new OrderPaymentPrintOutputDto()
                    {
                        PaymentName = controFor.PaymentName,
                        PayAmount = item.PayAmount.RemoveZeroNum(),
                        PayContent = item.PayContent
                    });
                }
            }

            #endregion

            //小票语音播报
            if (orderPaymentPrintOutputDtos != null && orderPaymentPrintOutputDtos.Any())
            {
                //执行结果
                ToResultJson toResultJson = new ToResultJson();

                #region 语音播报

                // When the caller passes no device, the shop's linked EquipmentID is used instead.
                // The shop must not be deleted and must have State 1. If no such shop exists,
                // equipmentId stays empty and nothing is broadcast.
                if (string.IsNullOrWhiteSpace(equipmentId))
                {
                    //查询当前网点的云打印设备
                    var entity = _ShopRepository.Single(p =>
                        p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.State == 1 && p.Id == shopId);
                    if (entity != null && !string.IsNullOrWhiteSpace(entity.Id))
                    {
                        equipmentId = entity.EquipmentID;
                    }
                }

                if (!string.IsNullOrWhiteSpace(equipmentId))
                {
                    //查询当前网点的云打印设备
                    var equipment = _RestaurantEquipmentRepository.Single(p =>
                        p.CompID == _WorkContext.CompID && p.Classify == 2 && p.Id == equipmentId);

                    if (equipment != null && !string.IsNullOrWhiteSpace(equipment.Id))
                    {
                        // BroadcastType 2 with empty CallContent sends only the payment lines and
                        // the oil gun number.
                        var para = new BroadcastDto
                        {
                            BroadcastType = 2,
                            CallContent = string.Empty,
                            Payment = orderPaymentPrintOutputDtos,
                            OilGunNum = oilsGunNum
                        };

                        // The method returns void, so the caller gets no success or failure from
                        // this push.
                        var resultVoice = LuckPrinter.PushVoice(
                            new CloudPrinterDto
                            {
                                brand = equipment.Brand,
                                copies = 1,
                                voiceCnt = 1,
                                msn = equipment.Number,
                                VoiceType = equipment.VoiceType,
                            }, para);
                    }
                }

                #endregion
            }
        }

        #endregion

        /// <summary>
        /// 自助核销小票打印（自助消费、自助抵扣券、自助积分、自助余额等..）
        /// </summary>
        public ToResultJson SelfHelpConsumeCloudPrinting(string equipmentId, dynamic ticket,
            TicketTypeEnum ticketType)
        {
            #region 定义

            //执行结果
            ToResultJson toResultJson = new ToResultJson();

            #endregion

            // If no Classify 1 device with this id belongs to the company, the default
            // ToResultJson is returned and nothing is printed.
            var equipment =
                _RestaurantEquipmentRepository.Single(p =>
                    p.CompID == _WorkContext.CompID && p.Classify == 1 && p.Id == equipmentId);
            if (equipment != null && !string.IsNullOrWhiteSpace(equipment.Id))
            {
                // The ticket is passed to the printer as a JSON string, whatever object the caller
                // supplied.
                dynamic ticketDto = JsonConvert.SerializeObject(ticket);
                CloudPrinterDto para = new CloudPrinterDto()
                {
                    brand = equipment.Brand,
                    copies = 1,
                    voiceCnt = 1,
                    msn = equipment.Number,
                    line = 1,
                    cut = 0,
                    ticketType = ticketType,
                };

                para.ticket = ticketDto;
                para.VoiceType = equipment.VoiceType;

                // TicketSize 0 gives a 32-character page width. Any other value, for example 1,
                // gives 46.
                para.pageWidth = equipment.TicketSize != 0 ? 46 : 32;

                toResultJson = LuckPrinter.CloudPrinter(para);
            }

            return toResultJson;
        }

        /// <summary>
        /// 小程序订单云打印
        /// </summary>
        public ToResultJson MPConsumeCloudPrinting(dynamic ticket, TicketTypeEnum ticketType)
        {
            #region 定义

            //执行结果
            ToResultJson toResultJson = new ToResultJson();

            #endregion

            #region 增值服务验证

            // Single quotes are doubled and backslashes escaped so the shop id can sit inside a
            // quoted SQL literal. For example, a'b becomes a''b. A null ShopID becomes an empty
            // string.
            string shopIdSql = (_WorkContext.ShopID ?? string.Empty).Replace("\\", "\\\\").Replace("'", "''");

            //查询永久授权增值服务
            string sqlCenterPermanent = string.Format(@"SELECT a.Id,b.Id AS ShopLogId,c.AddvalueId AS ServiceId,b.PassDate,c.ServiceName,b.CompId,b.ShopID,b.CreateTime,a.IsPermanent,a.AgentId FROM tbl_v8_addedvalue_log_shopdetail b LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsDelete=0 AND a.IsPermanent IN (2,3) INNER JOIN tbl_v8_addedvalue_log_detail c ON c.ShopLogId = b.Id WHERE b.CompId ={0} AND b.ShopID = '{1}' AND b.IsDelete = 0 and c.ServiceName='小程序订单云打印' and ((b.PassDate >= {2} and a.IsPermanent=3) or a.IsPermanent=2)", _WorkContext.CompID, shopIdSql, DateTimeExtension.ToLongValue(DateTime.Now));
            // This is the shop-level grant lookup. IsPermanent 2 never expires. IsPermanent 3 is
            // accepted only while PassDate is at or after the current time in its long form.
            var orderService = _ServerDapperHelper.Instance.Single<WelrelixValueServiceLog>(sqlCenterPermanent);

            if (orderService == null || string.IsNullOrWhiteSpace(orderService.Id))
            {
                // If no shop-level grant is found, the same service name is looked up at company
                // level. There, IsPermanent 1 never expires and IsPermanent 0 is checked against
                // PassDate.
                string sqlCompPermanent = string.Format(@"SELECT a.Id,b.AddvalueId AS ServiceId,a.PassDate,b.ServiceName,a.CompId,a.CreateTime,a.IsPermanent,a.AgentId FROM tbl_v8_addedvalue_log_detail b LEFT JOIN tbl_v8_addedvalue_log a ON a.Id = b.LogId AND a.IsPermanent IN (0,1) AND a.IsDelete = 0 WHERE a.CompId ={0} and b.ServiceName='小程序订单云打印' and ((a.PassDate >= {1} and a.IsPermanent=0) or a.IsPermanent=1)", _WorkContext.CompID, DateTimeExtension.ToLongValue(DateTime.Now));
                orderService = _ServerDapperHelper.Instance.Single<WelrelixValueServiceLog>(sqlCompPermanent);
            }

            // Expiring grants (IsPermanent 0 or 3) are checked again with PassDate stretched to
            // 23:59:59 of its day. A PassDate on some day is therefore still valid at 23:59 that
            // day and rejected at 00:00:01 the next day.
            if (orderService == null ||
                ((orderService.IsPermanent == 0 || orderService.IsPermanent == 3) && DateTime.Parse(orderService.PassDate.ToDateTimeStrByLong("yyyy-MM-dd 23:59:59")) < DateTime.Now))
            {
                // Error 009901 is returned before any print setting is read.
                return new ToResultJson(0, "009901", "小程序订单云打印增值服务不可用");
            }

            #endregion

            #region 打印处理

            // If the setting is missing or IsOpenPrint is not 1, the default ToResultJson is
            // returned without printing.
            var setting = new MpPrintSettingService(_WorkContext).GetModel();

            if (setting != null && setting.IsOpenPrint == 1)
            {
                dynamic ticketDto = JsonConvert.SerializeObject(ticket);

                string brand = "";
                int voiceType = 0;
                // The brand is taken from the first of three brand names found in PrintName,
                // checked in this order. Only the third brand sets VoiceType 1. If none match,
                // brand stays empty and VoiceType stays 0.
                if (setting.PrintName.Contains("商米"))
                    brand = "商米";
                else if (setting.PrintName.Contains("芯烨"))
                    brand = "芯烨";
                else if (setting.PrintName.Contains("飞鹅"))
                {
                    brand = "飞鹅";
                    voiceType = 1;
                }

                // Copies, line count and cutting come from the shop's settings here, unlike the
                // fixed values in the self-help print.
                CloudPrinterDto para = new CloudPrinterDto()
                {
                    brand = brand,
                    copies = setting.PrintNum,
                    voiceCnt = 1,
                    msn = setting.DeviceCode,
                    line = setting.RowNum,
                    cut = setting.IsCutKnife,
                    ticketType = ticketType, //小票类型
                };

                para.ticket = ticketDto;
                para.VoiceType = voiceType;

                toResultJson = LuckPrinter.CloudPrinter(para);
            }

            #endregion

            return toResultJson;
        }

        #endregion

        #region 微信支付、支付宝支付

        /// <summary>
        /// 查询本次支付的结果
        /// </summary>
        /// <param name="out_trade_no">支付流水号</param>
        /// <param name="ordertype">订单类型</param>
        /// <returns></returns>
        public ToResultJson QueryPaymentResults(string out_trade_no, int ordertype)
        {
            //判断支付宝支付结果是否写入成功
            if (ordertype == 24)
            {
                // For order type 24, success means the company has any gift-card freight log of
                // that type. The trade number is not matched in this branch.
                var entity = _MarketingGiftCardWriteOffFreightLogRepository.Find(p =>
                    p.CompID == _WorkContext.CompID && p.OrderType == ordertype);

                if (entity != null && entity.Id > 0)
                {
                    return new ToResultJson(1, "000000", "操作成功");
                }

                // Failure returns code 300901 with no message, the same as the other branch.
                return new ToResultJson(0, "300901");
            }
            else
            {
                // The payment is matched by trade number stored in PayContent, order type and
                // OrderStatus 0. This lookup does not filter by company.
                var orderPaymentEntity = _OrderPaymentRepository.Find(p => p.PayContent == out_trade_no && p.OrderType == ordertype && p.OrderStatus == 0);
                if (orderPaymentEntity != null && !string.IsNullOrWhiteSpace(orderPaymentEntity.Id))
                {
                    // The matched payment's OrderID is returned so the caller can continue with
                    // that order.
                    return new ToResultJson(1, "000000", "操作成功", new { OrderId = orderPaymentEntity.OrderID });
                }

                return new ToResultJson(0, "300901");
            }
        }

        #endregion
    }
}
