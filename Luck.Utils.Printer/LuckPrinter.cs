/*
 * Builds receipt text and voice prompts for cloud receipt printers and cloud speakers, then hands
 * them to the per-brand printer classes that push them to the devices. CloudPrinter and PushVoice
 * turn a request DTO into a PrinterPushData with the device serial, brand credentials and page
 * width. PuchTicketMsg then deserializes the ticket JSON, composes Content (and sometimes Voice)
 * through the layout helpers, and sends it through PushContent. The layout helpers switch on the
 * printer enum so that each brand's own formatting routine produces the markup. Several steps
 * write into the shared PrinterPushData and into the template objects they are given. Content and
 * Voice are filled in first and read later by the push call.
 */
using Luck.Garvetra.Core;
using System.Collections.Generic;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Newtonsoft.Json;
using System.Text;
using System;
using System.Linq;

namespace Luck.Utils.Printer
{
    public partial class LuckPrinter
    {
        /// <summary>
        /// Entry point for printing one ticket. It picks the page width, fills a PrinterPushData
        /// for the brand string in dto.brand with that brand's credentials and device serial, and
        /// hands it to PuchTicketMsg. Exceptions thrown while building, rendering or pushing are
        /// caught here and turned into a ToResultJson with status 0 instead of reaching the caller.
        /// </summary>
        public static ToResultJson CloudPrinter(CloudPrinterDto dto)
        {
            try
            {
                // A pageWidth of zero or below means "not given", so the ticket uses the 58 mm
                // layout.
                eTicketPageWidth width = eTicketPageWidth.P58MM;
                if (dto.pageWidth > 0)
                {
                    // Any positive number is cast straight to the enum with no range check. The
                    // numeric value later also sets how many dashes PrintSplitLine asks for.
                    width = (eTicketPageWidth)dto.pageWidth;
                }

                PrinterPushData pushData = null;
                switch (dto.brand)
                {
                    case "商米":
                        {
                            // This brand's request carries copies, voice count, feed lines, cut
                            // mode and voice type from the DTO, along with the app id and key held
                            // in SunmiUrl.
                            pushData = new PrinterPushData
                            {
                                Copies = dto.copies,
                                VoiceCnt = dto.voiceCnt,
                                printer = eCloudPrinter.Sunmi,
                                pageWidth = width,
                                APPID = SunmiUrl.APPID,
                                APPKEY = SunmiUrl.APPKEY,
                                SN = dto.msn,
                                Line = dto.line,
                                Cut = dto.cut,
                                VoiceType = dto.VoiceType
                            };
                           
                            break;
                        }
                    case "芯烨":
                        {
                            pushData = new PrinterPushData
                            {
                                Copies = dto.copies,
                                VoiceCnt = dto.voiceCnt,
                                printer = eCloudPrinter.Xprinter,
                                pageWidth = width,
                                APPID = XpinterUrl.USER,
                                APPKEY = XpinterUrl.UKEY,
                                SN = dto.msn,
                                Line = dto.line,
                                Cut = dto.cut,
                                VoiceType = dto.VoiceType
                            };
                           
                            break;
                        }
                    case "飞鹅":
                        // For this brand the serial field may hold more than one value separated
                        // by '|', and only the part before the first '|' becomes SN. A value with
                        // no '|' is used whole.
                        pushData = new PrinterPushData
                        {
                            Copies = dto.copies,
                            VoiceCnt = dto.voiceCnt,
                            printer = eCloudPrinter.Feie,
                            pageWidth = width,
                            APPID = FeieUrl.USER,
                            APPKEY = FeieUrl.UKEY,
                            SN = dto.msn.Split('|')[0],
                            Line = dto.line,
                            Cut = dto.cut,
                            VoiceType = dto.VoiceType
                        };
                    
                        break;
                    case "大趋":
                        {
                            // The key slot of PrinterPushData is filled from
                            // TrenditUrl.APPSECRECT, so APPKEY carries a secret rather than a key
                            // for this brand.
                            pushData = new PrinterPushData
                            {
                                Copies = dto.copies,
                                VoiceCnt = dto.voiceCnt,
                                printer = eCloudPrinter.Trendit,
                                pageWidth = width,
                                APPID = TrenditUrl.APPID,
                                APPKEY = TrenditUrl.APPSECRECT,
                                SN = dto.msn,
                                Line = dto.line,
                                Cut = dto.cut,
                                VoiceType = dto.VoiceType
                            };
                        
                            break;
                        }
                }
                // Rendering and pushing happen here, so JSON parse errors and network errors
                // raised during the push both fall into the catch blocks below.
                return PuchTicketMsg(dto.ticketType, dto.ticket, pushData);
            }
            catch (System.Net.Http.HttpRequestException e)
            {
                // HTTP transport failures get their own result code, 000005, so callers can tell a
                // network failure apart from other errors. The request DTO is logged as JSON for
                // diagnosis.
                LoggerHelper.Error($"CloudPrinter云打印网络异常,CloudPrinterDto:\n{JsonConvert.SerializeObject(dto)}", e);
                return new ToResultJson(0, "000005", e.Message);
            }
            catch (Exception e)
            {
                // Any other failure, such as bad ticket JSON or a null field, is logged with the
                // DTO and reported with code 000001 and the exception message.
                LoggerHelper.Error($"CloudPrinter云打印异常,CloudPrinterDto:\n{JsonConvert.SerializeObject(dto)}", e);
                return new ToResultJson(0, "000001", e.Message);
            }
        }

        /// <summary>
        /// 语音类型，type=1:语音播报;type=2无语音播报;缺省为语音播报
        /// </summary>
        /// <param name="cpdto"></param>
        /// <param name="bdto"></param>
        /// <returns></returns>
        public static ToResultJson PushVoice(CloudPrinterDto cpdto, BroadcastDto bdto)
        {

            // Starts out as the status 1 / 000000 result. The muted early return hands this back
            // unchanged, and each device branch replaces it with the device's own result.
            var res = new ToResultJson(1, "000000");
            // VoiceType 2 means no voice announcement, so the call returns the starting result
            // without contacting any device.
            if (cpdto.VoiceType == 2)
            {
                return res;
            }
            // This rewrites the caller's BroadcastDto in place. When the device is set to
            // VoiceType 1, a BroadcastType of 2 is lowered to 1 before the text is built.
            if(bdto.BroadcastType==2&& cpdto.VoiceType == 1)
            {
                bdto.BroadcastType = 1;
            }
            PrinterPushData pushData = null;
            switch (cpdto.brand)
            {
                case "商米":
                    {
                        // A voice-only push still goes through a PrinterPushData. The page width
                        // is fixed at 58 mm because no receipt is laid out, and Line and Cut are
                        // left unset.
                        pushData = new PrinterPushData
                        {
                            Copies = cpdto.copies,
                            VoiceCnt = cpdto.voiceCnt,
                            printer = eCloudPrinter.Sunmi,
                            pageWidth = eTicketPageWidth.P58MM,
                            APPID = SunmiUrl.APPID,
                            APPKEY = SunmiUrl.APPKEY,
                            SN = cpdto.msn,
                            VoiceType = cpdto.VoiceType
                        };
                        // The announcement text is built from the broadcast request and the
                        // printer enum, so each brand gets text in its own format.
                        pushData.Voice = GetConsumeCallContent(pushData.printer, bdto);
                        res = SunmiPrinter.PushVoice(pushData);
                        break;
                    }

                case "飞鹅":
                    // As in CloudPrinter, only the part of msn before the first '|' is used as
                    // this brand's serial.
                    pushData = new PrinterPushData
                    {
                        Copies = cpdto.copies,
                        VoiceCnt = cpdto.voiceCnt,
                        printer = eCloudPrinter.Feie,
                        pageWidth = eTicketPageWidth.P58MM,
                        APPID = FeieUrl.USER,
                        APPKEY = FeieUrl.UKEY,
                        SN = cpdto.msn.Split('|')[0],
                        VoiceType = cpdto.VoiceType
                    };
                    // For this brand, the voice text is filled in only when VoiceType
                    // is 0. With VoiceType 1, the push goes out with no Voice set.
                    if (cpdto.VoiceType == 0)
                    {
                        pushData.Voice = GetConsumeCallContent(pushData.printer, bdto);
                    }
                    res = FeiePrinter.PushVoice(pushData);
                    break;
                case "HK504云音箱":
                    {
                        // The speaker request carries only the device type, voice count, serial
                        // and voice type; it has no credentials, copies or page width.
                        pushData = new PrinterPushData
                        {
                            printer = eCloudPrinter.HK504,
                            VoiceCnt = cpdto.voiceCnt,
                            SN = cpdto.msn,
                            VoiceType = cpdto.VoiceType
                        };
                        pushData.Voice = GetConsumeCallContent(pushData.printer, bdto);
                        res = HK504CloudSpeaker.PushVoice(pushData);
                        break;
                    }
                case "大趋":
                    {
                        pushData = new PrinterPushData
                        {
                            Copies = cpdto.copies,
                            VoiceCnt = cpdto.voiceCnt,
                            printer = eCloudPrinter.Trendit,
                            pageWidth = eTicketPageWidth.P58MM,
                            APPID = TrenditUrl.APPID,
                            APPKEY = TrenditUrl.APPSECRECT,
                            SN = cpdto.msn,
                            VoiceType = cpdto.VoiceType
                        };
                        if (cpdto.VoiceType != 2)
                        {
                            pushData.Voice = GetConsumeCallContent(pushData.printer, bdto);
                        }
                        // For this brand the voice prompt goes through the same PushContent call
                        // used for receipts, with the text carried in Voice.
                        res = TrenditPrinter.PushContent(pushData);
                        break;
                    }
                default:
                    // Only msg is changed here, so the returned status and code are the ones set
                    // when res was created above.
                    res.msg = "设备类型不支持语音播报";
                    break;

            }
            return res;
        }

        #region 设备管理

        /// <summary>
        /// Binds a device serial on the matching brand's cloud service and returns that service's
        /// response. Printers without a case here, HK504 among them, get the preset code "0"
        /// response with no remote call.
        /// </summary>
        public static ResultData AddPrinter(eCloudPrinter printer, string sn)
        {
            // Returned as-is when the printer enum matches no case.
            ResultData response = new ResultData { code = "0", msg = "绑定失败" };
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    response = SunmiPrinter.printerAdd(sn);
                    break;
                case eCloudPrinter.Xprinter:
                    response = XpPrinter.printerAdd(sn);
                    break;
                case eCloudPrinter.Feie:
                    response = FeiePrinter.printerAdd(sn);
                    break;
                case eCloudPrinter.Trendit:
                    response = TrenditPrinter.printerAdd(sn);
                    break;

            }
            return response;
        }

        /// <summary>
        /// Unbinds a device. Only the Trendit branch makes a call; for every other printer the
        /// preset code "0" response is returned.
        /// </summary>
        public static ResultData DelPrinter(eCloudPrinter printer, string sn)
        {
            ResultData response = new ResultData { code = "0", msg = "绑定失败" };
            switch (printer)
            {
                case eCloudPrinter.Trendit:
                    response = TrenditPrinter.printerDel(sn);
                    break;
            }
            return response;
        }
        #endregion

        #region 打印格式方法

        /// <summary>
        /// 换行后左对齐
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SetLeftAlignLineText(eCloudPrinter printer, bool Isdoublesize, string value)
        {
            // Chooses the brand's line-start left-aligned routine, in double or normal size
            // depending on Isdoublesize. Printers with no case here (Trendit, HK504) get an empty
            // string.
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    if (Isdoublesize)
                    {
                        // Interpolating the value means a null value is passed on as an empty
                        // string for this brand, whereas the other brands receive the value as it
                        // is.
                        res = SunmiPrinter.SetLeftLineTextByDoubleSize($"{value}");
                    }
                    else
                    {
                        res = SunmiPrinter.SetLeftLineText($"{value}");
                    }
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        if (Isdoublesize)
                        {
                            res = XpPrinter.SetLeftLineTextByDoubleSize(value);
                        }
                        else
                        {
                            res = XpPrinter.SetLeftLineText(value);
                        }
                        break;
                    }
                case eCloudPrinter.Feie:
                    if (Isdoublesize)
                    {
                        res = FeiePrinter.SetLeftLineTextByDoubleSize(value);
                    }
                    else
                    {
                        res = FeiePrinter.SetLeftLineText(value);
                    }
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        /// 左对齐文字
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SetLeftAlignText(eCloudPrinter printer, string value)
        {
            // Base left-aligned line used by most receipt rows, such as payment and total lines.
            // Brands without a case produce an empty string, so their ticket text from these
            // helpers is empty.
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetLeftText($"{value}");
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetLeftText(value);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.SetLeftText(value);
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        /// 居中文本(字体大小5号)
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SetCenterAlignText(eCloudPrinter printer, string value)
        {
            // Normal-size centred text. Used for header, footer and support fields whose align is
            // forced to "center".
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetCenterText($"{value}");
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetCenterText(value);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.SetCenterText(value);
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        ///  右对齐文本(字体大小5号)
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SetRightAlignText(eCloudPrinter printer, string value)
        {
            // Normal-size right-aligned text, reached when a template field's align is "right".
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetRightText($"{value}");
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetRightText(value);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.SetRightText(value);
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        /// 双倍字体(左对齐)
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SetLeftTextByDoubleSize(eCloudPrinter printer, string value)
        {
            // Double-size left-aligned text. The double-size field printers use it for their
            // non-centre alignments.
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetLeftTextByDoubleSize($"{value}");
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetLeftTextByDoubleSize(value);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.SetLeftTextByDoubleSize(value);
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        /// 居中双倍字体
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SetCenterTextByDoubleSize(eCloudPrinter printer, string value)
        {
            // Double-size centred text, used by PrintNoTitleTicketFieldByDoubleSize when align is
            // "center".
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetCenterTextByDoubleSize($"{value}");
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetCenterTextByDoubleSize(value);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.SetCenterTextByDoubleSize(value);
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        ///设置切刀方式
        /// </summary>
        /// <param name="printer"></param>
        /// <returns></returns>
        private static string SetCutText(eCloudPrinter printer)
        {
            // Returns the brand's paper-cut markup. The Feie branch leaves res empty, as do brands
            // with no case.
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetCutText();
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetCutText();
                        break;
                    }
                case eCloudPrinter.Feie:
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        /// 设置Logo
        /// </summary>
        /// <param name="printer"></param>
        /// <param name="base64Str"></param>
        /// <returns></returns>
        private static string SetLOGOIMG(eCloudPrinter printer, string base64Str)
        {
            // Embeds a base64 image in the ticket. The same routine is used for both the template
            // logo and the bottom QR code.
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.SetLOGOIMG(base64Str);
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.SetLOGOIMG(base64Str);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.SetLOGOIMG(base64Str);
                    break;
            }
            return res.ToString();
        }
        /// <summary>
        /// 走纸换行
        /// </summary>
        /// <param name="lineNum">走纸换行行数</param>
        /// <returns></returns>
        private static string NextLine(eCloudPrinter printer, int lineNum = 1)
        {
            // Emits lineNum paper-feed lines in the brand's format; the default is one line.
            string res = "";
            switch (printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.NextLine(lineNum);
                    break;
                case eCloudPrinter.Xprinter:
                    {
                        res = XpPrinter.NextLine(lineNum);
                        break;
                    }
                case eCloudPrinter.Feie:
                    res = FeiePrinter.NextLine(lineNum);
                    break;
            }
            return res.ToString();
        }

        /// <summary>
        /// 分割线
        /// </summary>
        /// <param name="model"></param>
        private static string PrintSplitLine(PrinterPushData model)
        {
            // A separator row: PadRightChar is called on an empty string with the page width's
            // numeric value and '-', and the result is printed left-aligned.
            string value = "";
            value = value.PadRightChar((int)model.pageWidth, '-');
            return SetLeftAlignText(model.printer, value);
        }
        /// <summary>
        /// 打印无标题设置信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private static string PrintNoTitleTicketField(PrinterPushData model, TicketField field)
        {
            // Prints a field's value without its name. It returns an empty string when the field
            // is disabled (enable other than 1) or when its value is null, empty or whitespace.
            string content = string.Empty;
            if (field.enable == 1)
            {
                if (string.IsNullOrWhiteSpace(field.value))
                {
                    return "";
                }
                // Any align other than "right" or "center", including null, falls back to left
                // alignment.
                switch (field.align)
                {
                    case "right":
                        content = SetRightAlignText(model.printer, field.value);
                        break;
                    case "center":
                        content = SetCenterAlignText(model.printer, field.value);
                        break;
                    default:
                        content = SetLeftAlignText(model.printer, field.value);
                        break;
                }

            }
            return content;
        }
        /// <summary>
        /// 打印无标题设置信息(加倍字体大小)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private static string PrintNoTitleTicketFieldByDoubleSize(PrinterPushData model, TicketField field)
        {
            // Same gating as PrintNoTitleTicketField (enable must be 1 and the value must not be
            // blank), but rendered in double size. Callers choose this variant when the field's
            // size is above 9.
            string content = string.Empty;
            if (field.enable == 1)
            {
                if (string.IsNullOrWhiteSpace(field.value))
                {
                    return "";
                }
                switch (field.align)
                {
                    case "right":
                        content = SetLeftTextByDoubleSize(model.printer, field.value);
                        break;
                    case "center":
                        content = SetCenterTextByDoubleSize(model.printer, field.value);
                        break;
                    default:
                        content = SetLeftTextByDoubleSize(model.printer, field.value);
                        break;
                }

            }
            return content;
        }
        /// <summary>
        /// 打印设置信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private static string PrintTicketField(PrinterPushData model, TicketField field)
        {
            // 小票设置页中名称栏，用此内容组合为 字段名称 + “：” + 字段内容（如“订单编号：202209150001”).

            string content = string.Empty;
            if (field.enable == 1)
            {
                if (string.IsNullOrWhiteSpace(field.value))
                {
                    return "";
                }

                // Forms the row "name：value" with a full-width colon. For example, name "订单编号" and
                // value "202209150001" give "订单编号：202209150001".
                var conetnt = $"{field.name}：{field.value}";
                switch (field.align)
                {
                    case "right":
                        content = SetRightAlignText(model.printer, conetnt);
                        break;
                    case "center":
                        content = SetCenterAlignText(model.printer, conetnt);
                        break;
                    default:
                        content = SetLeftAlignText(model.printer, conetnt);
                        break;
                }
            }
            return content;
        }

        /// <summary>
        /// 打印设置信息(加倍字体大小)
        /// </summary>
        /// <param name="model"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private static string PrintTicketFieldByDoubleSize(PrinterPushData model, TicketField field)
        {
            // 小票设置页中名称栏，用此内容组合为 字段名称 + “：” + 字段内容（如“订单编号：202209150001”).

            string content = string.Empty;
            // Double-size version of PrintTicketField, chosen by callers when size is above 9. It
            // uses the same enable and blank-value gating and the same "name：value" row.
            if (field.enable == 1)
            {
                if (string.IsNullOrWhiteSpace(field.value))
                {
                    return "";
                }

                var conetnt = $"{field.name}：{field.value}";
                switch (field.align)
                {
                    case "right":
                        content = SetLeftTextByDoubleSize(model.printer, conetnt);
                        break;
                    case "center":
                        content = SetLeftTextByDoubleSize(model.printer, conetnt);
                        break;
                    default:
                        content = SetLeftTextByDoubleSize(model.printer, conetnt);
                        break;
                }
            }
            return content;
        }
        #endregion

        /// <summary>
        /// 小票内容打印 
        /// </summary>
        /// <param name="ticketType"></param>
        /// <param name="ticketStr"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson PuchTicketMsg(TicketTypeEnum ticketType, string ticketStr, PrinterPushData model)
        {
            // Fills model.Content (and for some types model.Voice) from the ticket JSON according
            // to the ticket type, then always finishes by pushing model through PushContent. The
            // JSON shape it expects depends on the type: TicketMsg for most types, and dedicated
            // DTOs for shift turnover, chowline and reservation tickets.
            switch (ticketType)
            {
                case TicketTypeEnum.QuickConsume:
                case TicketTypeEnum.GoodsConsume:
                case TicketTypeEnum.ReturnGoods:
                case TicketTypeEnum.RedeemGift:
                case TicketTypeEnum.VenueConsume:
                case TicketTypeEnum.OilsConsume:
                case TicketTypeEnum.TopUp:
                case TicketTypeEnum.RechargeCount:
                case TicketTypeEnum.ConsumeResting:
                case TicketTypeEnum.PointAdjust:
                case TicketTypeEnum.MemberDelay:
                case TicketTypeEnum.MemberMoneyWithdrawal:
                case TicketTypeEnum.MoneyTransfer:
                case TicketTypeEnum.QuickCount:
                case TicketTypeEnum.SellingCard:
                case TicketTypeEnum.MpConsume:
                case TicketTypeEnum.MpGroup:
                case TicketTypeEnum.QuickPay:
                case TicketTypeEnum.SelfPay:
                case TicketTypeEnum.Restaurant://餐饮
                case TicketTypeEnum.VenueDeposit:
                case TicketTypeEnum.VenueInventory:
                case TicketTypeEnum.MemLevelUp:
                case TicketTypeEnum.OnlineOrder:
                    {
                        // All the listed types share the TicketMsg shape: template, order, details
                        // and giveaway. PrintTicketContent then chooses the middle section by
                        // type.
                        TicketMsg msg = JsonConvert.DeserializeObject<TicketMsg>(ticketStr);
                        model.Content = PrintTicketContent(ticketType, msg, model);

                        string OilGunNum = "";
                        if (ticketType == TicketTypeEnum.OilsConsume)
                        {
                            // For fuel tickets the pump number is read from the first detail row
                            // and passed into the announcement.
                            OilGunNum = msg.details[0].OilGunNum;
                        }

                        // Voice is cleared first, so a ticket that does not qualify for an
                        // announcement is pushed with empty voice text rather than with whatever
                        // the model held.
                        model.Voice = string.Empty;
                        if (model.printer == eCloudPrinter.Feie)
                        {
                            // For this brand, VoiceType 1 means no announcement, and VoiceType 2
                            // maps to BroadcastType 1. For example, VoiceCnt 1 with VoiceType 2
                            // builds a BroadcastType 1 prompt. VoiceCnt 1 with VoiceType 0 builds
                            // BroadcastType 2. VoiceType 1 leaves Voice empty.
                            if ( model.VoiceCnt > 0&&model.VoiceType != 1)
                            {
                                model.Voice = GetConsumeCallContent(model.printer, new BroadcastDto { BroadcastType = (model.VoiceType == 2) ? 1 : 2, Payment = msg.order.Payments, OilGunNum = OilGunNum });
                            }
                        }
                        else
                        {
                            // For the other brands the meaning is the other way round. VoiceType 2
                            // means no announcement, VoiceType 1 gives BroadcastType 1, and
                            // VoiceType 0 gives BroadcastType 2. The order's payments and the pump
                            // number are passed to the announcement in both branches.
                            if (model.VoiceCnt > 0&&model.VoiceType != 2)
                            {
                                model.Voice = GetConsumeCallContent(model.printer, new BroadcastDto { BroadcastType = (model.VoiceType == 1) ? 1 : 2, Payment = msg.order.Payments, OilGunNum = OilGunNum });
                            }
                        }
                        break;
                    }
                case TicketTypeEnum.ShiftTurnOver:
                    {
                        // Shift handover tickets use their own statistics DTO and layout, and no
                        // voice is set for them.
                        UserShiftTurnoverStatisticsDto msg = JsonConvert.DeserializeObject<UserShiftTurnoverStatisticsDto>(ticketStr);
                        model.Content = PrintShiftTurnOverTicketContent(msg, model);
                        break;
                    }
                case TicketTypeEnum.Chowline:
                    {
                        // Chowline tickets are rendered from their own DTO with no voice handling.
                        ChowlineOrderTicketDto msg = JsonConvert.DeserializeObject<ChowlineOrderTicketDto>(ticketStr);
                        model.Content = PrintChowlineContent(msg, model);
                        break;
                    }
                case TicketTypeEnum.RestaurantOrder://菜品订单
                    {
                        // Dish orders use their own layout. When voice is allowed, a BroadcastType
                        // 1 prompt with empty CallContent is queued, using the same per-brand
                        // VoiceType rules as above.
                        TicketMsg msg = JsonConvert.DeserializeObject<TicketMsg>(ticketStr);
                        model.Content = PrintRestaurantConsumeTicketContent(msg, model);
                        model.Voice = string.Empty;
                        if (model.printer == eCloudPrinter.Feie)
                        {
                            if ( model.VoiceCnt > 0&&model.VoiceType != 1)
                            {
                                model.Voice = GetConsumeCallContent(model.printer, new BroadcastDto { BroadcastType = 1, CallContent = ""});
                            }
                        }
                        else
                        {
                            if (model.VoiceCnt > 0&&model.VoiceType != 2)
                            {
                                model.Voice = GetConsumeCallContent(model.printer, new BroadcastDto { BroadcastType = 1, CallContent = "" });
                            }
                        }
                        break;
                    }
                case TicketTypeEnum.ReservationOrder:
                    {
                        ReservationOrderTicketDto msg = JsonConvert.DeserializeObject<ReservationOrderTicketDto>(ticketStr);
                        model.Content = ReservationOrderTicketContent(msg, model);
                        model.Voice = string.Empty;
                        // Reservation orders are announced whenever VoiceCnt is above zero,
                        // whatever VoiceType is set, with a fixed new-reservation message.
                        if (model.VoiceCnt > 0)
                        {
                            model.Voice = GetConsumeCallContent(model.printer, new BroadcastDto { BroadcastType = 1, CallContent = "您有一笔新的预约订单" });
                        }
                        break;
                    }
                // These types and any unlisted type build no Content here; the model is still
                // pushed below as it arrived.
                case TicketTypeEnum.WxMallConsume:
                case TicketTypeEnum.WxRedeemGift:
                default:
                    break;

            }
            // Every ticket type ends here, including those that built no content.
            return PushContent(model);
        }
        #region 打印内容推送

        /// <summary>
        /// 推送云打印小票
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static ToResultJson PushContent(PrinterPushData model)
        {
            // Sends the prepared model to the brand's cloud service. An unknown printer leaves a
            // default ToResultJson with only msg set.
            ToResultJson res = new ToResultJson();
            switch (model.printer)
            {
                case eCloudPrinter.Sunmi:
                    res = SunmiPrinter.PushContent(model);
                    break;
                case eCloudPrinter.Xprinter:
                    res = XpPrinter.PushContent(model);
                    break;
                case eCloudPrinter.Feie:
                    res = FeiePrinter.PushContent(model);
                    break;
                case eCloudPrinter.Trendit:
                    res = TrenditPrinter.PushContent(model);
                    break;
                default:
                    res.msg = "未知的设备类型";
                    break;
            }
            // Any status other than 1 is treated as a failure and logged with the failure message
            // and the whole push model serialized to JSON.
            if (res.status!=1)
            {
                LoggerHelper.Redis("云打印调用失败：\n"+res.msg + "\npushdata：" + JsonConvert.SerializeObject(model));
            }
            return res;
        }
        #endregion

        #region 公用打印方法

        /// <summary> 小票中间内容打印信息处理 </summary>
        /// <param name="centre">中间内容设置</param>
        /// <param name="ticketType">打印类型</param>
        /// <param name="IsDetailSmall">明细是否使用小字体</param>
        /// <returns></returns>
        private static CentreDetailSetting PrintTicketCentre(List<TicketField> centre, TicketTypeEnum ticketType, int IsDetailSmall)
        {
            // Turns the template's centre field list into a CentreDetailSetting that controls how
            // detail rows are printed. An empty or null list yields a default setting with only
            // TicketType set.
            CentreDetailSetting centreDetailSetting = null;
            Dictionary<string, int> centdic = new Dictionary<string, int>();
            if (centre != null && centre.Any())
            {
                foreach (var a in centre)
                {
                    // Each field contributes key → enable. Dictionary.Add throws if two fields
                    // share a key, or if a field's key is one of the generated size keys.
                    centdic.Add(a.key, a.enable);
                    if (a.key == "GoodsNameShow")
                    {
                        // The four column fields also record their font size under a companion
                        // "…Size" key, for example "GoodsNameShow" also adds "GoodsNameSize".
                        centdic.Add("GoodsNameSize", a.size);
                    }
                    else if (a.key == "PriceShow")
                    {
                        centdic.Add("PriceSize", a.size);
                    }
                    else if (a.key == "NumberShow")
                    {
                        centdic.Add("NumberSize", a.size);
                    }
                    else if (a.key == "SubtotalShow")
                    {
                        centdic.Add("SubtotalSize", a.size);
                    }
                }

                // The dictionary is serialized and read back as JSON so that each key fills the
                // CentreDetailSetting property of the same name. Keys that have no matching
                // property are dropped by the deserializer.
                centreDetailSetting = JsonConvert.DeserializeObject<CentreDetailSetting>(JsonConvert.SerializeObject(centdic));

                // StyleType picks the detail-row layout from the column flags: 3 when both price
                // and quantity are shown, 4 when both are shown and IsNumInFront is 1, 1 for price
                // only, 2 for quantity only, 0 for neither.
                centreDetailSetting.StyleType = 0;
                if (centreDetailSetting.PriceShow == 1 && centreDetailSetting.NumberShow == 1)
                {
                    centreDetailSetting.StyleType = 3;
                    if (centreDetailSetting.IsNumInFront == 1)
                    {
                        centreDetailSetting.StyleType = 4;
                    }
                }
                else if (centreDetailSetting.PriceShow == 1)
                {
                    centreDetailSetting.StyleType = 1;
                }
                else if (centreDetailSetting.NumberShow == 1)
                {
                    centreDetailSetting.StyleType = 2;
                }

                centreDetailSetting.TicketType = ticketType;

                // When small detail text is requested, all four column sizes are forced to 9,
                // which is the largest size that the callers here treat as normal rather than
                // double.
                if (IsDetailSmall == 1)
                {
                    centreDetailSetting.GoodsNameSize = 9;
                    centreDetailSetting.PriceSize = 9;
                    centreDetailSetting.NumberSize = 9;
                    centreDetailSetting.SubtotalSize = 9;
                }
            }
            else
            {
                // With no centre fields at all, the layout uses CentreDetailSetting's own
                // defaults.
                centreDetailSetting = new CentreDetailSetting();
                centreDetailSetting.TicketType = ticketType;
            }
            return centreDetailSetting;
        }

        /// <summary>
        /// 打印小票内容
        /// </summary>
        /// <param name="ticketType">打印类型</param>
        /// <param name="ticketMsg">小票消息</param>
        /// <param name="model">打印请求实体类</param>
        /// <returns></returns>
        private static string PrintTicketContent(TicketTypeEnum ticketType, TicketMsg ticketMsg, PrinterPushData model)
        {
            // Assembles the full receipt in a fixed order: top section, the type-specific middle
            // section, a separator, the bottom section, one feed line, then model.Line extra feed
            // lines.
            StringBuilder content = new StringBuilder();

            content.Append(PrintTopContent(ticketMsg, model));

            // The centre setting is built once from the template with small-detail off, then
            // passed to the middle-section printers that take it.
            CentreDetailSetting centreDetailSetting = PrintTicketCentre(ticketMsg.template.centre, ticketType, 0);
            switch (ticketType)
            {
                case TicketTypeEnum.QuickConsume://散客购物结算
                case TicketTypeEnum.GoodsConsume://商品消费
                case TicketTypeEnum.SelfPay:
                case TicketTypeEnum.Restaurant:
                case TicketTypeEnum.OnlineOrder:
                    // Shop-style sales share one consume layout covering the order and its detail
                    // rows.
                    content.Append(PrintConsumeOrderContent(ticketMsg.order, ticketMsg.details, model, centreDetailSetting));
                    break;
                case TicketTypeEnum.RedeemGift://兑换赠品
                    content.Append(PrintRedeemGiftTicketContent(ticketMsg.order, ticketMsg.details, model, centreDetailSetting));
                    break;
                case TicketTypeEnum.VenueConsume://场地消费
                case TicketTypeEnum.VenueDeposit://场地押金
                case TicketTypeEnum.VenueInventory://场地盘点
                    content.Append(PrintVenueConsumeTicketContent(ticketMsg.order, ticketMsg.details, model, centreDetailSetting));
                    break;
                case TicketTypeEnum.OilsConsume://加油消费
                    content.Append(PrintOilsTicketContent(ticketMsg.order, ticketMsg.details, ticketMsg.giveaway, model));
                    break;
                case TicketTypeEnum.TopUp://会员储值
                    content.Append(PrintTopUpTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.RechargeCount://充次
                    content.Append(PrintRechargeCountTicketContent(ticketMsg.order, ticketMsg.details, model, centreDetailSetting));
                    break;
                case TicketTypeEnum.ConsumeResting://消费员休
                    content.Append(PrintConsumeRestingTicketContent(ticketMsg.order, ticketMsg.details, model, centreDetailSetting));
                    break;
                case TicketTypeEnum.PointAdjust://积分调整
                    content.Append(PrintPointAdjustTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.MemberDelay://会员延期
                    content.Append(PrintMemberDelayTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.MemLevelUp://会员升级
                    content.Append(PrintSellingCardTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.MemberMoneyWithdrawal://会员取现
                    content.Append(PrintMemberMoneyWithdrawalTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.MoneyTransfer://余额转让
                    content.Append(PrintMoneyTransferTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.QuickCount://计次消费
                    content.Append(PrintQuickCountTicketContent(ticketMsg.details, model, centreDetailSetting));
                    break;
                case TicketTypeEnum.SellingCard://售卡
                    content.Append(PrintSellingCardTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.MpConsume://公众号自助消费
                case TicketTypeEnum.MpGroup://公众号多人消费
                    content.Append(PrintMpGoodsConsumeTicketContent(ticketMsg.order, ticketMsg.details, model, centreDetailSetting));

                    break;
                case TicketTypeEnum.QuickPay://公众号闪付结算
                    content.Append(PrintMpQuickPayTicketContent(ticketMsg.order, model));
                    break;
                case TicketTypeEnum.ReturnGoods://商品退货
                    // A return ticket, and the types below with no middle section, print only the
                    // top and bottom sections around the separator.
                    break;
                case TicketTypeEnum.WxMallConsume:
                case TicketTypeEnum.WxRedeemGift:
                case TicketTypeEnum.Chowline:
                    break;
                case TicketTypeEnum.RestaurantOrder:
                    break;
                case TicketTypeEnum.ReservationOrder:
                    break;
                case TicketTypeEnum.ShiftTurnOver:
                    break;
                default:
                    break;
            }
            // The separator is printed even when the type produced no middle section.
            content.Append(PrintSplitLine(model));
            content.Append(PrintBottomContent(ticketMsg, model));
            content.Append(NextLine(model.printer, 1));
            if (model.Line > 0)
            {
                content.Append(NextLine(model.printer, model.Line));
            }

            return content.ToString();
        }

        /// <summary>
        /// 打印小票顶部
        /// </summary>
        /// <param name="ticketMsg">小票消息</param>
        /// <param name="model">打印请求实体类</param>
        /// <returns></returns>
        private static string PrintTopContent(TicketMsg ticketMsg, PrinterPushData model)
        {
            // Builds the receipt head: an optional logo image, the header fields, then the titled
            // top fields. A separator follows the header group and the top group, each only when
            // that group has entries.
            StringBuilder content = new StringBuilder();

            #region 顶部设置打印信息

            // Logo 图片内容为 base64 字符串，可用于直接生成图片。
            if (ticketMsg.template.logo != null && ticketMsg.template.logo.enable == 1 && !string.IsNullOrEmpty(ticketMsg.template.logo.value))
            {
                // The logo is printed only when it exists, is enabled and carries a non-empty
                // base64 value.
                content.Append(SetLOGOIMG(model.printer, ticketMsg.template.logo.value));
            }


            if (ticketMsg.template.header != null && ticketMsg.template.header.Count > 0)
            {
                foreach (var a in ticketMsg.template.header)
                {
                    // This overwrites align on the template's own header objects, so header lines
                    // are always centred whatever the template says.
                    a.align = "center";
                    // Size above 9 switches the field to double-size text; 9 and below print at
                    // normal size.
                    if (a.size > 9)
                    {
                        content.Append(PrintNoTitleTicketFieldByDoubleSize(model, a));
                    }
                    else
                    {
                        content.Append(PrintNoTitleTicketField(model, a));
                    }
                }
                //分割线
                content.Append(PrintSplitLine(model));
            }

            if (ticketMsg.template.top != null && ticketMsg.template.top.Count > 0)
            {
                foreach (var a in ticketMsg.template.top)
                {
                    if (a.size > 9)
                    {
                        // Top fields print as "name：value" rows, using the same size threshold as
                        // the header.
                        content.Append(PrintTicketFieldByDoubleSize(model, a));
                    }
                    else
                    {
                        content.Append(PrintTicketField(model, a));
                    }
                }
                //分割线
                content.Append(PrintSplitLine(model));
            }
            #endregion
            return content.ToString();
        }

        /// <summary>
        /// 打印小票底部内容
        /// </summary>
        /// <param name="ticketMsg">小票消息</param>
        /// <param name="model">打印请求实体类</param>
        /// <returns></returns>
        private static string PrintBottomContent(TicketMsg ticketMsg, PrinterPushData model)
        {
            // Builds the receipt tail: titled bottom fields with a separator, a centred footer, an
            // optional QR image, the support line, and one closing feed line.
            StringBuilder content = new StringBuilder();
            #region 底部设置打印信息
            if (ticketMsg.template.bottom != null && ticketMsg.template.bottom.Count > 0)
            {
                foreach (var a in ticketMsg.template.bottom)
                {
                    if (a.size > 9)
                    {
                        content.Append(PrintTicketFieldByDoubleSize(model, a));
                    }
                    else
                    {
                        content.Append(PrintTicketField(model, a));
                    }
                }

                //分割线
                content.Append(PrintSplitLine(model));
            }
            if (ticketMsg.template.footer != null)
            {
                // The footer's align is forced to centre on the template object itself before it
                // is printed.
                ticketMsg.template.footer.align = "center";
                if (ticketMsg.template.footer.size > 9)
                {
                    content.Append(PrintNoTitleTicketFieldByDoubleSize(model, ticketMsg.template.footer));
                }
                else
                {
                    content.Append(PrintNoTitleTicketField(model, ticketMsg.template.footer));
                }
            }


            // qrcode 图片内容为 base64 字符串，可用于直接生成图片。
            if (ticketMsg.template.qrcode != null && ticketMsg.template.qrcode.enable == 1 && !string.IsNullOrEmpty(ticketMsg.template.qrcode.value))
            {
                // The QR code is embedded through the same image routine as the logo, under the
                // same enabled and non-empty checks.
                content.Append(SetLOGOIMG(model.printer, ticketMsg.template.qrcode.value));

            }
            //底部服务热线
            if (ticketMsg.template.support != null)
            {
                // A blank line separates the support text from what comes before. The support
                // field is always normal size and centred.
                content.Append(NextLine(model.printer, 1));
                ticketMsg.template.support.align = "center";
                content.Append(PrintNoTitleTicketField(model, ticketMsg.template.support));
            }

            #endregion

            // The final feed is appended even when the template has no bottom content at all.
            content.Append(NextLine(model.printer, 1));
            return content.ToString();
        }

        /// <summary>
        /// 支付信息内容（现金支付时另打印找零金额）
        /// </summary>
        /// <param name="payments"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static string PrintPaymentContent(List<OrderPaymentPrintOutputDto> payments, PrinterPushData model)
        {
            // Prints one line per payment method. A null or empty list produces an empty string.
            StringBuilder content = new StringBuilder();
            if (payments != null && payments.Count > 0)
            {
                foreach (var a in payments)
                {
                    if (a.PaymentName == "现金")
                    {
                        decimal zero = 0;
                        if (!string.IsNullOrEmpty(a.PayContent))
                        {
                            // For cash, PayContent holds the change amount as text and is parsed
                            // with Convert.ToDecimal, which throws on text that is not a number.
                            // Empty text counts as zero change.
                            zero = Convert.ToDecimal(a.PayContent);
                        }
                        // The cash line shows the amount handed over, which is PayAmount plus
                        // change. For example, PayAmount 95 and PayContent "5" print a cash
                        // payment of 100 and then a change line of 5.
                        content.Append(SetLeftAlignText(model.printer, $"{a.PaymentName}支付:{(a.PayAmount + zero).RemoveZero()}"));

                        if (zero > 0)
                        {
                            content.Append(SetLeftAlignText(model.printer, $"{a.PaymentName}找零:{zero.RemoveZero()}"));
                        }
                    }
                    else
                    {
                        // Methods other than cash print PayAmount as it is, with no change line.
                        content.Append(SetLeftAlignText(model.printer, $"{a.PaymentName}支付:{a.PayAmount.RemoveZero()}"));
                    }
                }
            }
            return content.ToString();
        }

        /// <summary> 消费订单打印基础信息 </summary>
        /// <param name="order"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static string PrintConsumeBaseContent(PrintOrderDto order, PrinterPushData model)
        {
            // Prints the order totals. Each discount line appears only when its amount is
            // positive, and the amount actually paid is always printed last.
            StringBuilder baseInfo = new StringBuilder();
            baseInfo.Append(SetLeftAlignText(model.printer, $"{"订单总额"}:{order.TotalMoney.RemoveZero()}"));
            // DiscountMoney is the amount after the discount, so the discount itself is TotalMoney
            // minus DiscountMoney. For example, 100 − 90 = 10.
            var zk = order.TotalMoney - order.DiscountMoney;
            if (zk > 0)
            {
                baseInfo.Append(SetLeftAlignText(model.printer, $"{"折扣优惠"}:{zk.RemoveZero()}"));
            }
            if (order.ActivityAmount > 0)
            {
                baseInfo.Append(SetLeftAlignText(model.printer, $"{"活动优惠"}:{order.ActivityAmount.RemoveZero()}"));
            }
            if (order.SingleAmount > 0)
            {
                baseInfo.Append(SetLeftAlignText(model.printer, $"{"整单优惠"}:{order.SingleAmount.RemoveZero()}"));
            }
            if (order.ZeroAmount > 0)
            {
                baseInfo.Append(SetLeftAlignText(model.printer, $"{"抹零优惠"}:{order.ZeroAmount.RemoveZero()}"));
            }
            if (order.CouponAmount > 0)
            {
                baseInfo.Append(SetLeftAlignText(model.printer, $"{"优惠券优惠"}:{order.CouponAmount.RemoveZero()}"));
            }
            // The amount paid starts from the discounted total and takes off every other
            // deduction. For example, DiscountMoney 90, activity 5, coupon 3, whole-order 0 and
            // rounding 0.2 give 90 − 5 − 3 − 0 − 0.2 = 81.8.
            var realIncomeAmount = order.DiscountMoney - order.ActivityAmount - order.CouponAmount - order.SingleAmount - order.ZeroAmount;
            baseInfo.Append(SetLeftAlignText(model.printer, $"{"实付金额"}:{realIncomeAmount.RemoveZero()}"));

            return baseInfo.ToString();
        }

        #endregion

    }
}
