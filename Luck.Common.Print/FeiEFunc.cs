using System.Collections.Generic;
using Luck.Garvetra.Core;
using Luck.Utils.Printer;
using Newtonsoft.Json;
using BroadcastDto = Luck.Utils.Printer.BroadcastDto;

namespace Luck.Common.Print
{
    /// <summary>
    /// 飞鹅函数: prints tickets and announcements on a Feie printer with the account and printer
    /// of the model. The ticket and the voice are built and sent by Luck.Utils.Printer's Feie
    /// printer (FeiePrinter, LuckPrinter); the answer is given back in Feie's own reply form
    /// (ret "0" on success, msg, data).
    /// </summary>
    public static class FeiEFunc
    {
        /// <summary>
        /// 打印小票; with bdto the payments are announced as well (BroadcastType 1: the custom call).
        /// </summary>
        public static string PrinterData(TicketTypeEnum ticketType, string ticketMsg, eTicketPageWidth pageWidth, FEPrinterModel model, BroadcastDto bdto)
        {
            PrinterPushData pushData = CreatePushData(model, (Luck.Utils.Printer.eTicketPageWidth)(int)pageWidth);
            if (bdto != null)
            {
                pushData.VoiceCnt = 1;
                pushData.VoiceType = bdto.BroadcastType == 1 ? 2 : 0;
            }
            ToResultJson result = LuckPrinter.PuchTicketMsg((Luck.Utils.Printer.TicketTypeEnum)(int)ticketType, ticketMsg, pushData);
            return ToFEPrintMsg(result);
        }

        /// <summary>
        /// 语音播报: BroadcastType 1 is the custom call; otherwise CallContent carries the payments
        /// as JSON, as for the other printers.
        /// </summary>
        public static string Broadcast(BroadcastDto bdto, FEPrinterModel model)
        {
            if (bdto.BroadcastType != 1 && bdto.Payment == null && !string.IsNullOrWhiteSpace(bdto.CallContent))
            {
                bdto.Payment = JsonConvert.DeserializeObject<List<Luck.Utils.Printer.OrderPaymentPrintOutputDto>>(bdto.CallContent);
            }
            PrinterPushData pushData = CreatePushData(model, Luck.Utils.Printer.eTicketPageWidth.P58MM);
            pushData.Voice = LuckPrinter.GetConsumeCallContent(eCloudPrinter.Feie, bdto);
            return ToFEPrintMsg(FeiePrinter.PushVoice(pushData));
        }

        private static PrinterPushData CreatePushData(FEPrinterModel model, Luck.Utils.Printer.eTicketPageWidth pageWidth)
        {
            int copies;
            return new PrinterPushData
            {
                printer = eCloudPrinter.Feie,
                pageWidth = pageWidth,
                APPID = model.user,
                APPKEY = model.ukey,
                SN = model.sn,
                Copies = int.TryParse(model.times, out copies) && copies > 0 ? copies : 1
            };
        }

        private static string ToFEPrintMsg(ToResultJson result)
        {
            return JsonConvert.SerializeObject(new FEPrintMsg
            {
                ret = result.status == 1 ? "0" : result.code,
                msg = result.msg,
                data = result.data == null ? null : result.data.ToString()
            });
        }
    }
}
