/*
 * Routes printer binding, printing and voice broadcast requests to the vendor helper for the
 * chosen printer type, and returns that helper's result unchanged. For Sunmi and FeiE printing,
 * the returned JSON is parsed only to decide whether to log. A Sunmi code other than 10000, or a
 * FeiE ret other than 0, is written to the error log together with the ticket and broadcast
 * details. Any printer type a method does not handle falls through and returns that method's
 * default result.
 */
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using BroadcastDto = Luck.Utils.Printer.BroadcastDto;

namespace Luck.Common.Print
{
    public class CloudPrinter
    {
        /// <summary>
        /// 添加打印机
        /// </summary>
        public static ResultData AddPrinter(PrintType printType, SMPrinterModel smModel, XYPrinterModel xyModel)
        {
            // This is the default reply for printer types without a binding helper, so FeiE or
            // HK504 get code 0 and a failure message rather than null.
            ResultData result = new ResultData() { code = "0", msg = "绑定失败" };

            switch (printType)
            {
                case PrintType.Sunmi:
                    result = SunmiFunc.AddSMPrinter(smModel);
                    break;
                case PrintType.Xprinter:
                    result = XYFunc.AddXYPrinter(xyModel);
                    break;
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 打印调用
        /// </summary>
        /// <param name="printType">打印机类型</param>
        /// <param name="ticketType">小票类型</param>
        /// <param name="ticketMsg">小票内容</param>
        /// <param name="width">纸张宽度</param>
        /// <param name="smModel">商米打印机</param>
        /// <param name="xyModel">芯烨打印机</param>
        /// <param name="bdto">播报对象</param>
        /// <param name="feModel">飞鹅打印机</param>
        /// <returns>打印结果</returns>
        public static string Print(PrintType printType, TicketTypeEnum ticketType, string ticketMsg, eTicketPageWidth width,
              SMPrinterModel smModel, XYPrinterModel xyModel, FEPrinterModel feModel, BroadcastDto bdto = null)
        {
            string result = "";

            switch (printType)
            {
                case PrintType.Sunmi:
                    result = SunmiFunc.PrinterData(ticketType, ticketMsg, width, smModel, bdto);
                    // Parsing drives logging only. A reply that is not valid JSON, or that
                    // deserialises to null, throws inside the try and is ignored, and the raw
                    // string is still returned.
                    try
                    {
                        SMPrintMsg msg = JsonConvert.DeserializeObject<SMPrintMsg>(result);
                        if (msg.code != "10000")
                        {
                            Luck.Common.Log4Net.LoggerHelper.Error($"Sunmi云打印调用失败：\n{result}\nticketType：{ticketType.ToString()}\nticketMsg:{ticketMsg}\nfeModel:{JsonConvert.SerializeObject(feModel)}\nbdto:{JsonConvert.SerializeObject(bdto)}", null);
                        }
                    }
                    catch { }
                    break;
                case PrintType.Xprinter:
                    // Xprinter replies are returned without any check or logging.
                    result = XYFunc.PrinterData(ticketType, ticketMsg, width, xyModel);
                    break;
                case PrintType.FeiE:
                    result = FeiEFunc.PrinterData(ticketType, ticketMsg, width, feModel, bdto);
                    try
                    {
                        FEPrintMsg msg = JsonConvert.DeserializeObject<FEPrintMsg>(result);
                        if (msg.ret != "0")
                        {
                            Luck.Common.Log4Net.LoggerHelper.Error($"FeiE云打印调用失败：\n{result}\nticketType：{ticketType.ToString()}\nticketMsg:{ticketMsg}\nfeModel:{JsonConvert.SerializeObject(feModel)}\nbdto:{JsonConvert.SerializeObject(bdto)}", null);
                        }
                    }
                    catch { }
                    break;
                // Any other type returns an empty string without calling a printer.
                default:
                    break;
            }

            return result;
        }

        /// <summary>
        /// 播报调用
        /// </summary>
        /// <param name="printType">打印机类型</param>
        /// <param name="bdto">播报对象</param>
        /// <param name="smModel">商米</param>
        /// <param name="feModel">飞鹅</param>
        /// <returns>播报结果</returns>
        public static string Call(PrintType printType,BroadcastDto bdto, SMPrinterModel smModel,FEPrinterModel feModel, string hk504_sn)
        {
            // hk504_sn is read only by the HK504 branch. Xprinter and any other type return an
            // empty string and nothing is sent.
            string result = "";

            switch (printType)
            {
                case PrintType.Sunmi:
                    result = SunmiFunc.Broadcast(bdto, smModel);
                    break;
                case PrintType.FeiE:
                    result = FeiEFunc.Broadcast(bdto, feModel);
                    break;
                case PrintType.HK504:
                    result = HK504CloudSpeaker.Broadcast(bdto, hk504_sn);
                    break;
                default:
                    break;
            }

            return result;
        }
    }
}
