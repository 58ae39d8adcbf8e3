/*
 * Builds the data for one printed ticket from a stored business record, then sends it either to a
 * cloud printer or to the local tag-printer formatter. The request's order type is mapped to a
 * ticket type, and the ticket type picks which repository loads the record and which service
 * method turns it into a ticket data object. Every lookup is limited to the current company ID
 * from the work context, and a missing record ends the call early with an error result, mostly
 * under code 009905. The chosen data object is serialized to JSON and handed to LuckPrinter
 * together with copies, line count, cut and page width, taken from the request or from the
 * selected device.
 */
using Dapper;
using log4net;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.SMS;
using System;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Linq;
using System.Linq.Expressions;
using Luck.Utils.Printer;
using Luck.Garvetra.Data.Enums;
using Newtonsoft.Json;
using NPOI.SS.Formula.Functions;
using Luck.Common.Utility;
using System.Drawing.Drawing2D;
namespace Luck.Garvetra.Application
{
   /// <summary>
   /// 业务服务类
   /// </summary>
   public partial class BusinessService : ServiceBase
   {
      #region 打印小票
      /// <summary>
      /// 统一打印小票接口
      /// </summary>
      /// <param name="dto"></param>
      /// <returns></returns>
      public ToResultJson NewPrintTicket(PrintTicketParamDto dto)
      {
         // Starts as a success result; the cloud path replaces it with the printer's own result,
         // while the local path keeps this status and only fills its data field.
         var result = new ToResultJson(1, "000000");
         // Declared dynamic because each branch's builder returns a differently shaped ticket
         // object; the branch that matches the ticket type overwrites this initial empty
         // ExpandoObject.
         dynamic data = new System.Dynamic.ExpandoObject();
         // Only the value 1 counts as true; any other IsRest value, including 0 or an unexpected
         // number, is passed to the builders as false.
         var isRest = dto.IsRest == 1;
         // The raw OrderType integer is cast to OrderTypeEnum without a range check; the converted
         // ticketType chooses the branch below and is also sent along with the print message.
         TicketTypeEnum ticketType = CommonTool.OrderTypeConvertTicketType((OrderTypeEnum)dto.OrderType);
         // Shared by the member-related branches, each of which assigns them before passing them
         // to its builder; the other branches leave them null.
         MemCard memCartInfo = null;
         MemberAccount memInfo = null;
         switch (ticketType)
         {
            #region 销售小票（销售，开卡，充值，手工调整，消耗，反消耗）
            case TicketTypeEnum.Sale:
            case TicketTypeEnum.OpenCard:
            case TicketTypeEnum.BanlanceRecharge:
            case TicketTypeEnum.ManualAdjust:
            case TicketTypeEnum.Consume:
            case TicketTypeEnum.ReverseConsume:
            case TicketTypeEnum.ReverseSale:
            case TicketTypeEnum.CloudBankroll:
            case TicketTypeEnum.CloudBillingPayCode:
            case TicketTypeEnum.CloudBillingPayCodeReverse:
            case TicketTypeEnum.CloudBankrollTips:
               // Filtering on CompID as well as Id means an order ID that belongs to another
               // company is reported as missing, not printed.
               var orderinfo = this._OrderLogRepository.Find(p =>  p.CompID == this._WorkContext.CompID && p.Id == dto.OrderID);
               if (orderinfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               data = CreateTicketMsg(orderinfo, isRest);
               break;
            #endregion
            #region 转账小票（余额付款，反余额付款）
            case TicketTypeEnum.BanlanceTransfer:
            case TicketTypeEnum.ReverseBanlanceTransfer:
            case TicketTypeEnum.CloudAccount:
            case TicketTypeEnum.ReverseCloudAccount:
            case TicketTypeEnum.CloudBankrollAppOnlineVip:
               // Reads the same order log repository as the sale group, but builds a different
               // ticket layout through CreateCloudTicketMsg.
               var cloudinfo = this._OrderLogRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == dto.OrderID);
               if (cloudinfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               data = CreateCloudTicketMsg(cloudinfo, isRest);
               break;
            #endregion
            #region 储值单（储值）
            case TicketTypeEnum.BalanceStorage:
               var topUpOrderService = new TopUpOrderService(this._WorkContext);
               // TopUpOrderRePrint does its own lookup and returns a full result object; status 1
               // means its data can be printed, and any other result is returned to the caller
               // unchanged.
               var topUpOrderInfo = topUpOrderService.TopUpOrderRePrint(dto.OrderID, isRest);
               if (topUpOrderInfo.status == 1)
               {
                  data = topUpOrderInfo.data;
               }
               else
               {
                  return topUpOrderInfo;
               }
               break;
            #endregion
            #region 充次单（充次）
            case TicketTypeEnum.FrequencyStorage:
               var rechargeCountOrderInfo = this._RechargeCountOrderRepository.Find(p => p.Id == dto.OrderID && p.CompID == _WorkContext.CompID);
               if (rechargeCountOrderInfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               var rechargeCountOrderService = new RechargeCountOrderService(_WorkContext);
               data = rechargeCountOrderService.CreateRechargeCountTicketMsg(rechargeCountOrderInfo, isRest);
               break;
            #endregion
            #region 售卡单（开卡，售卡，赠送）
            case TicketTypeEnum.OpenSellingCard:
               var openSellingCardOdrInfo = this._SellingCardOrderRepository.Find(p =>  p.CompID == this._WorkContext.CompID && p.Id == dto.OrderID);
               if (openSellingCardOdrInfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               // The card is found through the MemID stored on the selling-card order, not through
               // the request.
               memCartInfo = this._MemCardRepository.Find(p =>p.CompID==this._WorkContext.CompID && p.Id == openSellingCardOdrInfo.MemID);
               var memCardService = new MemCardService(_WorkContext);
               data = memCardService.CreateSellingCardTicketMsg(memCartInfo, openSellingCardOdrInfo, dto.IsRest == 1);

               break;
            #endregion
            #region 积分调整单（增加积分，扣除积分）
            case TicketTypeEnum.AddPoint:
               // The AddPoint type covers both adding and deducting points; the log's own
               // PointType is passed on so the builder can tell them apart.
               var pointinfo = this._PointLogRepository.Find(p =>p.CompID==this._WorkContext.CompID && p.Id == dto.OrderID);
               if (pointinfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               memCartInfo = this._MemCardRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == pointinfo.MemID);
               if (memCartInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员信息不存在");
               }
               // The account is matched by its MemID against the card's Id, so the chain is point
               // log, then card, then account, and each missing link gives its own message.
               memInfo = this._MemberAccountRepository.Find(p => p.CompID == this._WorkContext.CompID && p.MemID == memCartInfo.Id);
               if (memInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员账户信息不存在");
               }
               var pointAdjustSer = new MemCardService(_WorkContext);
               data = pointAdjustSer.CreatePointAdjustTicketMsg(pointinfo, memCartInfo, memInfo, pointinfo.PointType);
               break;
            #endregion
            #region 会员延期
            case TicketTypeEnum.MemberDelay:
               // The delay ticket is reached through a selling-card order: that order's
               // IndustryObjectID holds the Id of the member-delay log record loaded next.
               var sellCardLog = this._SellingCardOrderRepository.Single(p => p.CompID == this._WorkContext.CompID && p.Id == dto.OrderID, true);
               if (sellCardLog == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               var memberDelayInfo = this._MemberDelayLogRepository.Find(p =>p.CompID==this._WorkContext.CompID && p.Id == sellCardLog.IndustryObjectID);
               if (memberDelayInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员延期信息不存在");
               }
               memCartInfo = this._MemCardRepository.Find(p =>p.CompID==this._WorkContext.CompID && p.Id == memberDelayInfo.MemID);
               if (memCartInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员信息不存在");
               }
               memInfo = this._MemberAccountRepository.Find(p => p.CompID == this._WorkContext.CompID && p.MemID == memCartInfo.Id);
               if (memInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员账户信息不存在");
               }

               var memberDelaySer = new MemCardService(_WorkContext);
               data = memberDelaySer.CreateMemberDelayTicketMsg(memberDelayInfo, memCartInfo, memInfo);
               break;
            #endregion
            #region 售卡单（退卡，赠送）
            case TicketTypeEnum.RefundSellingCard:
               // Unlike the sale-card branch above, the refund branch stops with an error when the
               // card is missing.
               var sellingCardOdrInfo = this._SellingCardOrderRepository.Single(p =>p.CompID==this._WorkContext.CompID && p.Id == dto.OrderID, true);
               if (sellingCardOdrInfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               memCartInfo = this._MemCardRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == sellingCardOdrInfo.MemID);
               if (memCartInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员信息不存在");
               }
               var memCardService2 = new MemCardService(_WorkContext);
               data = memCardService2.CreateSellingCardTicketMsg(memCartInfo, sellingCardOdrInfo, dto.IsRest == 1);
               break;
            #endregion
            #region 提现
            case TicketTypeEnum.WithdrawMoney:
               var withdrawalOrderInfo = this._WithdrawalOrderRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == dto.OrderID);

               if (withdrawalOrderInfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               memCartInfo = this._MemCardRepository.Find(p =>p.CompID==this._WorkContext.CompID && p.Id == withdrawalOrderInfo.MemID);
               if (memCartInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员信息不存在");
               }
               memInfo = this._MemberAccountRepository.Find(p => p.CompID == this._WorkContext.CompID && p.MemID == memCartInfo.Id);
               if (memInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员账户信息不存在");
               }
               // The withdrawal and transfer branches both use WithdrawalOrderService, with
               // different builder methods.
               var withdrawalOrderService = new WithdrawalOrderService(_WorkContext); 
               data = withdrawalOrderService.CreateWithdrawalTicketMsg(withdrawalOrderInfo, memCartInfo, memInfo);
               break;
            #endregion
            #region 调账
            case TicketTypeEnum.TransferMoney:
               var moneyinfo = this._MoneyLogRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == dto.OrderID);
               if (moneyinfo == null)
               {
                  return new ToResultJson(0, "009905", "单据信息不存在");
               }
               // A transfer ticket follows the same money log, card, account chain as the point
               // and withdrawal branches.
               memCartInfo = this._MemCardRepository.Find(p => p.CompID == this._WorkContext.CompID && p.Id == moneyinfo.MemID);
               if (memCartInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员信息不存在");
               }
               memInfo = this._MemberAccountRepository.Find(p => p.CompID == this._WorkContext.CompID && p.MemID == memCartInfo.Id);
               if (memInfo == null)
               {
                  return new ToResultJson(0, "009905", "会员账户信息不存在");
               }
               var transferMoneySer = new WithdrawalOrderService(_WorkContext);
               data = transferMoneySer.CreateTransferTicketMsg(moneyinfo, memCartInfo, memInfo);
               break;
            #endregion
            #region 场地创建
            case TicketTypeEnum.VenueCreate:
               var orderLogService = new OrderLogService(this._WorkContext);
               // The OrderID string is passed straight to the service, which does its own lookup.
               data = orderLogService.GetInverseVenueCreateTicketMsg(dto.OrderID);


               break;
            #endregion
            #region 场地反结账
            case TicketTypeEnum.InverseVenueCreate:
               // For this type OrderID carries a URL-escaped JSON TicketVenueDto, not a record ID;
               // for example "%7B%22a%22%3A1%7D" is unescaped to {"a":1} before deserializing.
               var dt = JsonConvert.DeserializeObject<TicketVenueDto>(Microsoft.JScript.GlobalObject.unescape(dto.OrderID));

               var orderLogService1 = new OrderLogService(_WorkContext);
               // Builds the ticket directly from the deserialized object, without any repository
               // lookup in this method.
               data = orderLogService1.NewGetVenueCreateTicketMsg(dt);
               break;
            #endregion
            #region 班结统计
            case TicketTypeEnum.UserShiftStatistics:
               var userShiftTurnoverStatisticsService = new UserShiftTurnoverStatisticsService(_WorkContext);
               var userShiftInfo = userShiftTurnoverStatisticsService.UserShiftRePrint(dto.OrderID);
               // If the shift reprint does not return status 1, its result (e.g. 300901 for an
               // unknown shift) is returned as is, and no ticket is printed.
               if (userShiftInfo.status == 1)
               {
                  data = userShiftInfo.data;
               }
               else
               {
                  return userShiftInfo;
               }
               break;
            #endregion
            #region 销售付款码小票
            case TicketTypeEnum.PayCode:
               break;
            #endregion
            #region 出品联
            case TicketTypeEnum.ProductCopy:
               break;
            #endregion
            #region 退菜联
            case TicketTypeEnum.BackFoodCopy:

               break;
            #endregion
         }
         // Catches builders that return null; the message says there is no data to print.
         if (data == null)
         {
            return new ToResultJson(0, "009905", "无打印数据");
         }
         // Only IsCloudPrint equal to 1 selects the cloud printer; every other value goes to the
         // local tag path.
         if (dto.IsCloudPrint == 1)
         {
            if (!string.IsNullOrWhiteSpace(dto.EquipmentID))
            {
               var ex = new RestaurantEquipmentService(_WorkContext);
               // Loads the full device list and picks the entry whose Id equals EquipmentID; no
               // match returns the missing-device error.
               var equ = ex.GetAllList("").Find(it => it.Id == dto.EquipmentID);
               if (equ == null)
               {
                  return new ToResultJson(0, "009905", "缺少参数：设备信息不存在");
               }

               // Copies and lines fall back to 1 when the request value is zero or negative
               // (PrintNum 0 gives 1 copy, PrintNum 3 gives 3); voiceCnt is always 1; pageWidth is
               // 32 when the device's TicketSize is 0 and 46 for any other size.
               var info = new Luck.Utils.Printer.CloudPrinterDto()
               {
                  copies = dto.PrintNum <= 0 ? 1 : dto.PrintNum,
                  voiceCnt = 1,
                  line = dto.LineNum <= 0 ? 1 : dto.LineNum,
                  cut = dto.Cut,
                  ticketType = ticketType,
                  ticket = JsonConvert.SerializeObject(data),
                  VoiceType = equ.VoiceType,
                  brand = equ.Brand,
                  msn = equ.Number,
                  pageWidth = (equ.TicketSize == 0 ? 32 : 46),

               };
               // The whole result is replaced, so the cloud printer's status and message reach the
               // caller directly.
               result = LuckPrinter.CloudPrinter(info);
            }
            else
            {
               // A blank EquipmentID gives the same message as a device that cannot be found.
               return new ToResultJson(0, "009905", "缺少参数：设备信息不存在");
            }
         }
         else
         {
            // The local path takes the page width from the request's TicketPageWidth, cast to
            // eTicketPageWidth, and passes LineNum without the fallback to 1 used on the cloud
            // path.
            var msg = new TagPrinterDto()
            {
               ticketType = ticketType,
               ticketStr = JsonConvert.SerializeObject(data),
               pageWidth = (eTicketPageWidth)dto.TicketPageWidth,
               LineNum = dto.LineNum,
               Cut = dto.Cut,
               IsDetailSmall = dto.IsDetailSmall
            };
            // The value returned by PuchTicketMsg_Tag becomes the data of the success result
            // created at the start, so the caller receives status 1 along with that output.
            result.data = LuckPrinter.PuchTicketMsg_Tag(msg);
         }

         return result;
      }
      #endregion
	}
}
