using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using YKPrintService.Service;
using YKPrintService.Util;
using YKPrintService.VO;

namespace Luck.Utils.Printer
{
    /// <summary>
    /// Builds markup for the Xprinter cloud service, sends print jobs and registers printers. The
    /// tag helpers return an empty string for null or empty input, so a missing value adds no tags
    /// and no blank line.
    /// </summary>
    public class XpPrinter
    {

        #region 芯烨标签     
        /// <summary>
        /// 封装居左的换行数据 支持 16进制如【<L>AAC7B9ABBCABB7FECEEF</L>】转换成乱码
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftLineText(string value)
        {
            var sb = new StringBuilder();
            // Null or empty input yields an empty string, not an empty <L></L> pair. No <BR> is
            // added, so the next fragment continues on the same line.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<L>");
                sb.Append(value);
                sb.Append("</L>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装居左双倍字符 不换行
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftLineTextByDoubleSize(string value)
        {
            var sb = new StringBuilder();
            // The <B> pair carries no line break, so several calls can share one line.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<B>");
                sb.Append(value);
                sb.Append("</B>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装字符串居左输出带换行
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftText(string value)
        {
            // Same as SetLeftLineText, plus a trailing <BR>, so each call prints as its own line.
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<L>");
                sb.Append(value);
                sb.Append("</L>");
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装居中带 换行
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetCenterText(string value)
        {
            var sb = new StringBuilder();
            // Empty input returns an empty string, so an absent field drops out of the receipt and
            // does not leave an empty centred line.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<C>");
                sb.Append(value);
                sb.Append("</C>");
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装居右带 换行
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetRightText(string value)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<R>");
                sb.Append(value);
                sb.Append("</R>");
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装居左双倍字符 带换行
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetLeftTextByDoubleSize(string value)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<B>");
                sb.Append(value);
                sb.Append("</B>");
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 封装双倍字符并居中 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string SetCenterTextByDoubleSize(string value)
        {
            var sb = new StringBuilder();
            // <CB> combines centring and double size in one tag, so it is not built by nesting <C>
            // and <B>.
            if (!string.IsNullOrEmpty(value))
            {
                sb.Append("<CB>");
                sb.Append(value);
                sb.Append("</CB>");
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 切纸动作
        /// </summary>
        /// <returns></returns>
        public static string SetCutText()
        {
            return "<CUT>";
        }
        /// <summary>
        /// LOGO图片，当前不输出内容，返回空字符串
        /// </summary>
        /// <returns></returns>
        public static string SetLOGOIMG(string base64Str)
        {
            // The argument is ignored and the result is always empty, so callers can keep the LOGO
            // slot in their layout without printing anything.
            var sb = new StringBuilder();
            return sb.ToString();
        }
        //空开行数
        public static string NextLine(int lineNum = 1)
        {
            var sb = new StringBuilder();
            // Zero or a negative count returns an empty string. For example, NextLine(3) gives
            // "<BR><BR><BR>".
            for (int i = 0; i < lineNum; i++)
            {
                sb.Append("<BR>");
            }
            return sb.ToString();
        }
        #endregion

        #region 云打印 授权
        /// <summary>
        /// 组装打印设备请求 请求头数据
        /// </summary>
        /// <param name="request"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private static void createRequestHeader(RestRequest request, PrinterPushData model)
        {
            request.User = model.APPID;
            // This converts to Unix seconds. 621355968000000000 is the tick count of the Unix
            // epoch, and one second is 10,000,000 ticks. The value must be UTC, which is why
            // ToUniversalTime comes first.
            request.Timestamp = (DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L + "";
            // The signature covers the timestamp, so Timestamp must be set before this line.
            // Changing the timestamp afterwards would invalidate the signature.
            request.Sign = HashSignUtil.sign(model.APPID + model.APPKEY + request.Timestamp);
            request.Debug = "0";
        }

        /// <summary>
        /// 推送内容数据 用作打印小票
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static ToResultJson PushContent(PrinterPushData model)
        {
            PrintRequest request = new PrintRequest();
            createRequestHeader(request, model);
            request.Sn = model.SN;
            request.Content = model.Content;
            request.Copies = model.Copies;

            PrintService printService = new PrintService();
            ObjectRestResponse<string> result = printService.print(request);
            ToResultJson _result = new ToResultJson();
            // Only service code 0 counts as success. It is then mapped to status 1 and code
            // "000000". On failure, status keeps its default and code holds the service's numeric
            // code as text.
            if (result.Code == 0)
            {
                _result.status = 1;
                _result.code = "000000";
                _result.msg = result.Msg;
                _result.data = result.Data;
            }
            else
            {
                _result.code = result.Code.ToString();
                _result.msg = result.Msg;
            }
            // Logging runs after the result is built, and any failure is swallowed. A logging
            // error therefore never changes or hides the print result returned to the caller.
            try
            {
                CloudPrintLog log = new CloudPrintLog
                {
                    Printer = "Xprinter",
                    SN = model.SN,
                    PrinterPushData = JsonConvert.SerializeObject(model),
                    ResultData = JsonConvert.SerializeObject(result),
                    CreateTime = DateTime.Now.ToLongValue()
                };
                new CloudPrintLogService().PrintLog(log);
            }
            catch { }
            return _result;
        }
        /// <summary>
        /// 推送语音 已不支持，返回无效推送类型
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static ToResultJson PushVoice(PrinterPushData data)
        {
            // Always returns a result with only the message set and no success status, so callers
            // treat a voice push as failed.
            return new ToResultJson()
            {
                msg = "无效推送类型"
            };
        }
        #endregion
        #region 芯烨打印机授权
        /// <summary>
        /// 授权使用芯烨打印机
        /// </summary>
        /// <param name="msn"></param>
        /// <returns></returns>
        public static ResultData printerAdd(string msn)
        {
            // The result starts as a failure ("0") and only switches to "1" when the service
            // reports at least one successful printer.
            ResultData result = new ResultData()
            {
                code = "0",
                msg = "绑定失败",
            };
            // Exactly one printer is registered per call, and its serial number doubles as its
            // display name.
            AddPrinterRequestItem[] itemArry = new AddPrinterRequestItem[1];
            itemArry[0] = new AddPrinterRequestItem();
            itemArry[0].Sn = msn;
            itemArry[0].Name = msn;
            AddPrinterRequest request = new AddPrinterRequest();

            // Registration signs with the USER and UKEY settings, not with the APPID and APPKEY
            // carried by a push model.
            request.User = XpinterUrl.USER;
            request.Timestamp = DateTime.Now.DateTimeToUnixInt().ToString();
            // As with pushes, the signature includes the timestamp, so Timestamp is assigned
            // first.
            request.Sign = HashSignUtil.sign(XpinterUrl.USER + XpinterUrl.UKEY + request.Timestamp);
            request.Debug = "0";

            request.Items = itemArry;
            // The request and response are logged in full before the result is interpreted, so a
            // failed binding can be traced from the log.
            LoggerHelper.Info("芯烨云打印授权请求：" + JsonConvert.SerializeObject(request));
            PrintService printService = new PrintService();

            ObjectRestResponse<PrinterResult> response = printService.addPrinters(request);
            LoggerHelper.Info("芯烨云打印授权返回：" + JsonConvert.SerializeObject(response));
            // Success means a non-empty Success list. Otherwise the message shown is the first
            // entry of the Fail list, if there is one.
            if (response.Data != null && response.Data.Success != null && response.Data.Success.Count > 0)
            {
                result.code = "1";
                result.msg = "绑定成功";
            }
            else
            {
                result.msg = response.Data?.Fail?.FirstOrDefault() ?? result.msg;
            }
            return result;

        }
        #endregion

    }

    /// <summary>
    /// These static fields are read from app settings once, when the type is first used. Later
    /// configuration changes are not seen until the process restarts, and a missing key gives an
    /// empty string.
    /// </summary>
    public class XpinterUrl
    {
        public static string APPID = Configs.AppSettingsValue("XYAppID", "");
        public static string UKEY = Configs.AppSettingsValue("XYAppKey", "");

        public static string USER = Configs.AppSettingsValue("XYUSER", "");
        public const string domain = "https://open.xpyun.net";
        //网址
        public const string AddPrinterURL = domain + "/api/openapi/xprinter/addPrinters";//打印机绑定接口（添加打印机）
        /// <summary>
        /// Voice and receipt pushes post to the same print endpoint.
        /// </summary>
        public const string PushVoiceURL = domain + "/api/openapi/xprinter/print";//云喇叭推送广告接口
        public const string PushContentURL = domain + "/api/openapi/xprinter/print"; //小票打印接口
    }
    //当前芯烨 请求Code 主要返回这个对象
    public class ResultData
    {
        public string code { get; set; }
        public object data { get; set; }
        public string msg { get; set; }
        public string serverExecutedTime { get; set; }
    }
    /// <summary>
    /// 小票模板数据
    /// </summary>
    public class TicketMsg
    {
        /// <summary>
        /// 小票模板
        /// </summary>
        public TicketTemplateConfig template { get; set; }
        /// <summary>
        /// 占位符参数，可以为null
        /// </summary>
        public PrintOrderDto order { get; set; }
        /// <summary>
        /// 商品详情列表
        /// </summary>
        public List<OrderDetailPrintOutputDto> details { get; set; }
        /// <summary>
        /// 赠送的商品
        /// </summary>
        public List<GiveawayInfoOutputDto> giveaway { get; set; }
    }

    /// <summary>
    /// 订单信息
    /// </summary>
    public class PrintOrderDto
    {
        /// <summary>
        /// 水单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 手工单号
        /// </summary>
        public string HandCode { get; set; }
        /// <summary>
        /// 商品总数量
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 商品总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 活动优惠
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零优惠
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 单品优惠
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 支付方式列表
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CompID { get; set; }
        /// <summary>
        /// 会员余额
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 赠送余额
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 实收余额
        /// </summary>
        public decimal RealMoney { get; set; }
        /// <summary>
        /// 赠送积分
        /// </summary>
        public decimal GivePoint { get; set; }
        /// <summary>
        /// 规则类型 [1、按余额消费 2、按积分消费 3、按积分兑换物品]
        /// </summary>
        public int ChangeType { get; set; }
        /// <summary>
        /// 消费积分
        /// </summary>
        public decimal ChangePoint { get; set; }
        /// <summary>
        /// 剩余积分
        /// </summary>
        public decimal EndPoint { get; set; }
        /// <summary>
        /// 延期时间[年]
        /// </summary>
        public long DelayTime { get; set; }
        /// <summary>
        /// 延期后的日期[年]
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 金额【余额充值/提现、积分兑换等金额，不计算会员折扣】
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 金额类型[CoreMoenyType]
        /// </summary>
        public int MoneyType { get; set; }
        /// <summary>
        /// 提现额度
        /// </summary>
        public decimal WithdrawQuota { get; set; }
        /// <summary>
        /// 扣除额度
        /// </summary>
        public decimal DeductQuota { get; set; }
        /// <summary>
        /// 随机生成的流水编号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 1-3 快餐消费
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 卡内余额
        /// </summary>
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 找零金额
        /// </summary>
        public decimal RebateMoney { get; set; }
        /// <summary>
        /// 运费
        /// </summary>
        public decimal Postage { get; set; }
        /// <summary>
        /// 是否主单 0子单 1主单
        /// </summary>
        public int OrderMain { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 语音播报
        /// </summary>
        public string voice { get; set; }
        /// <summary>
        /// 关联原单号
        /// </summary>
        public string WaterBillCode { get; set; }
        /// <summary>
        /// 【1-挂单，2-工作台使用】
        /// </summary>
        public int IsResting { get; set; }
}
    /// <summary>
    /// 支付方式打印对象
    /// </summary>
    public class OrderPaymentPrintOutputDto
    {
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string PaymentName { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 支付流水号
        /// </summary>
        public string PayContent { get; set; }
    }
    /// <summary>
    /// 赠送商品对象（赠送券数据）
    /// </summary>
    public class GiveawayInfoOutputDto
    {
        /// <summary>
        /// 商品名称（优惠券名称）
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品类型【优惠券为13】
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 赠送数量
        /// </summary>
        public decimal GiveawayNum { get; set; }
    }
    /// <summary>
    /// 订单商品打印输出
    /// </summary>
    public class OrderDetailPrintOutputDto
    {
        public OrderDetailPrintOutputDto()
        {
            // The default of 1 means "normal". Because JSON deserialization runs this constructor,
            // input that omits IsLimit keeps 1 rather than 0.
            IsLimit = 1;//1-正常 2-限次 5-限额 6-限量
        }
        /// <summary>
        /// 商品类型 1快餐类|2药品类|3其他类|4餐饮类|5住客类[菜品]|6车辆类|7场地类|8赠品类|9充值金额类|10充值次数类|11充值余额类|12充值时效类|13优惠券类
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 折后单价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 折后金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 商品规格
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 行业对象标识
        /// </summary>
        public string IndustryObjectID { get; set; }
        /// <summary>
        /// 超出数量
        /// </summary>
        public decimal OverCount { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 是否称量 1是
        /// </summary>
        public int IsWeighable { get; set; }
        /// <summary>
        /// 场地名称
        /// </summary>
        public string VenueName { get; set; }
        /// <summary>
        /// 零售价【返回给前端核算差价用】
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 细项列表包含品项列表、SKU列表、多重属性列表
        /// </summary>
        public List<OrderDetailPrintOutputDto> Details { get; set; }
        /// <summary>
        /// 开始时间[场地]
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间[场地]
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 油枪编号[场地、酒店、玩家]
        /// </summary>
        public string OilGunNum { get; set; }
        /// <summary>
        /// 活动优惠
        /// </summary>
        public string ActivityInfo { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        public string TimeLength { get; set; }
        /// <summary>
        /// 超出金额
        /// </summary>
        public string OutTotalMoney { get; set; }
        /// <summary>
        /// 超出时长
        /// </summary>
        public string OutTimeLength { get; set; }
        /// <summary>
        /// 总时长 
        /// </summary>
        public string TotalTimeLength { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal SumTotalMoney { get; set; }
        /// <summary>
        /// 是否已支付 1-已支付（结算后的记录）
        /// </summary>
        public int IsPay { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        /// <summary>
        /// 是否是限制次数 1-正常 2-限次 5-限额 6-限量
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 充电时长【新能源汽车充电枪使用时长】
        /// </summary>
        public string ChargingDuration { get; set; }
        /// <summary>
        /// 组合商品详情
        /// </summary>
        public List<ComboGoodsDetailPrinterDto> ComboGoodsDetail { get; set; }

    }
    /// <summary>
    /// 组合商品详情
    /// </summary>
    public class ComboGoodsDetailPrinterDto
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }
        /// <summary>
        /// 是否是限制次数 1-正常 2-限次 5-限额 6-限量
        /// </summary>
        public int IsLimit { get; set; }
    }
    /// <summary>
    /// 小票模板配置
    /// </summary>
    public class TicketTemplateConfig
    {
        /// <summary>
        /// LOGO
        /// </summary>
        public TicketField logo { get; set; }
        /// <summary>
        /// 头部字段，如单号、桌号等字段
        /// </summary>
        public List<TicketField> header { get; set; }
        /// <summary>
        /// 头部下方字段，小计、金额等字段，仅收银系统和团购核销模板有
        /// </summary>
        public List<TicketField> top { get; set; }
        /// <summary>
        /// 明细与头部之间的字段，配送方式等字段
        /// </summary>
        public List<TicketField> centre { get; set; }
        /// <summary>
        /// 底部字段，除页脚信息外的其他字段
        /// </summary>
        public List<TicketField> bottom { get; set; }
        /// <summary>
        /// 页脚信息
        /// </summary>
        public TicketField footer { get; set; }
        /// <summary>
        /// 可以打印二维码的字段
        /// </summary>
        public TicketField qrcode { get; set; }
        /// <summary>
        /// 技术支持
        /// </summary>
        public TicketField support { get; set; }
    }
    /// <summary>
    /// 小票字段
    /// </summary>
    public class TicketField
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 字段key
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 大小
        /// </summary>
        public int size { get; set; }
        /// <summary>
        /// 对齐方式
        /// </summary>
        public string align { get; set; }
        /// <summary>
        /// 值
        /// </summary>
        public string value { get; set; }
        /// <summary>
        /// 是否加粗
        /// </summary>
        public int bold { get; set; }
        /// <summary>
        /// 是否是自定义字段
        /// </summary>
        public int iscustom { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        public int enable { get; set; }
    }
    /// <summary>
    /// 商品列表样式配置
    /// </summary>
    public class CentreDetailSetting
    {
        public CentreDetailSetting()
        {
            // These defaults apply whenever a setting is missing from stored or deserialized
            // configuration: style 4, all columns shown at size 9, one-line layout, units shown,
            // quantity first and combo details printed.
            StyleType = 4;
            GoodsNameShow = 1;
            GoodsNameSize = 9;
            PriceSize = 9;
            NumberSize = 9;
            SubtotalSize = 9;
            PriceShow = 1;
            NumberShow = 1;
            SubtotalShow = 1;
            IsOneLineShow = 1;
            IsUnitShow = 1;
            IsNumInFront = 1;
            IsPrintComboDetail = 1;
        }
        /// <summary>
        /// 类型 1，2，3，4
        /// </summary>
        public int StyleType { get; set; }
        /// <summary>
        /// 商品名称是否显示【商品列表合并商品不能配置商品名称】
        /// </summary>
        public int GoodsNameShow { get; set; }
        /// <summary>
        /// 商品名称字符大小【商品列表合并商品不能配置商品名称】
        /// </summary>
        public int GoodsNameSize { get; set; }
        /// <summary>
        /// 价格是否显示
        /// </summary>
        public int PriceShow { get; set; }
        /// <summary>
        /// 价格字符大小
        /// </summary>
        public int PriceSize { get; set; }
        /// <summary>
        /// 数量是否显示
        /// </summary>
        public int NumberShow { get; set; }
        /// <summary>
        /// 数量字符大小
        /// </summary>
        public int NumberSize { get; set; }
        /// <summary>
        /// 小计是否显示
        /// </summary>
        public int SubtotalShow { get; set; }
        /// <summary>
        /// 小计字符大小
        /// </summary>
        public int SubtotalSize { get; set; }
        /// <summary>
        /// 是否一行显示
        /// </summary>
        public int IsOneLineShow { get; set; }
        /// <summary>
        /// 是否显示单位
        /// </summary>
        public int IsUnitShow { get; set; }
        /// <summary>
        /// 数量是否前置
        /// </summary>
        public int IsNumInFront { get; set; }
        /// <summary>
        /// 是否显示组合商品详情
        /// </summary>
        public int IsPrintComboDetail { get; set; }

        /// <summary>
        /// 小票类型
        /// </summary>
        public TicketTypeEnum TicketType { get; set; }
    }

    /// <summary>
    /// 打印小票标签
    /// </summary>
    public enum PrintTicketTagEnum
    {
        /// <summary>
        /// The numeric values may be stored or exchanged, so existing numbers should not be
        /// changed.
        /// </summary>
        br = 1,
        line = 2,
        log = 3,
        qrcode = 4,
        cut = 5,
    }

    /// <summary>
    /// 小票类型
    /// </summary>
    public enum TicketTypeEnum
    {
        QuickConsume = 1,//快速消费 【支持套打】
        GoodsConsume = 2,//商品消费  【支持套打】
        ReturnGoods = 3,//退货 【支持套打】
        RedeemGift = 4,//积分兑换赠品【支持套打】
        VenueConsume = 5,//场地消费
        OilsConsume = 6,//油气消费【支持套打】
        TopUp = 7,//会员充值【支持套打】
        RechargeCount = 8,//充次【支持套打】
        ConsumeResting = 9,//挂单【支持套打】
        PointAdjust = 10,//积分调整
        MemberDelay = 11,//会员延期【支持套打】
        MemberMoneyWithdrawal = 12,//会员提现【支持套打】
        MoneyTransfer = 13,//余额转赠【支持套打】
        QuickCount = 14,//次数快消【支持套打】
        SellingCard = 15,//售卡【支持套打】
        MpConsume = 16,//公众号买单【支持套打】
        MpGroup = 17,//公众号拼团【支持套打】
        WxMallConsume = 18,//超市零售-小程序订单【支持套打】
        WxRedeemGift = 19,//积分兑换赠品小程【序支持套打】
        QuickPay = 20,//快速消费（新版）【支持套打】
        SelfPay = 21,//顾客终端【支持套打】
        /// <summary>
        /// The values are not contiguous (90 and 91 sit among the 1–28 range). They are matched by
        /// number, so new members need unused values rather than renumbering.
        /// </summary>
        OnlineOrder = 90,//线上订单【叮咚、饿了么、美团订单支持套打】
        ShiftTurnOver = 91,//交班报表【支持套打】
        Restaurant=22,//餐饮消费【参考快速消费类型支持套打】
        Chowline =23,//排队小票【支持套打】
        RestaurantOrder =24,//餐饮预订小票
        ReservationOrder=25,//预约订单58和80mm小票
        VenueDeposit=26,//场地押金充值小票
        VenueInventory=27,
        MemLevelUp =28,
        会员充值小票 = TopUp,
        Ticket = Chowline,
        // the tickets under the names the quick-pay pieces print with
        快速消费单 = QuickConsume,
        player = TopUp,
        预约订单打印 = ReservationOrder, OilMemberConsumptionTicket = OilsConsume,//预约订单、自助加油的会员消费小票
        // The ticket kinds BusinessService.NewPrintTicket switches on: the tickets above where one stands
        // there (sale, consume, return, top-up, count recharge, card sale, points, withdrawal, transfer, shift), else their own number.
        Sale = GoodsConsume, Consume = QuickConsume, ReverseSale = ReturnGoods, BalanceStorage = TopUp, FrequencyStorage = RechargeCount,
        OpenSellingCard = SellingCard, AddPoint = PointAdjust, WithdrawMoney = MemberMoneyWithdrawal, TransferMoney = MoneyTransfer,
        UserShiftStatistics = ShiftTurnOver,
        OpenCard = 101, BanlanceRecharge = 102, ManualAdjust = 103, ReverseConsume = 104, CloudBankroll = 105, CloudBillingPayCode = 106,
        CloudBillingPayCodeReverse = 107, CloudBankrollTips = 108, BanlanceTransfer = 109, ReverseBanlanceTransfer = 110, CloudAccount = 111,
        ReverseCloudAccount = 112, CloudBankrollAppOnlineVip = 113, RefundSellingCard = 114, VenueCreate = 115, InverseVenueCreate = 116,
        PayCode = 117, ProductCopy = 118, BackFoodCopy = 119,
    }

    /// <summary>
    /// 云打印机厂家
    /// </summary>
    public enum eCloudPrinter
    {
        Sunmi = 1,
        Xprinter = 2,
        Feie = 3,
        HK504 = 4,
        Trendit = 5,
        // the short names of the cloud-printer registration
        XY = Xprinter,
        FE = Feie
    }

    /// <summary>
    /// 小票纸宽
    /// </summary>
    public enum eTicketPageWidth
    {
        /// <summary>
        /// 58mm纸
        /// </summary>
        P58MM = 32,
        /// <summary>
        /// 80mm纸
        /// </summary>
        P80MM = 46,
    }

    /// <summary>
    /// 商品明细各列字符数
    /// </summary>
    public class PrintOrderDetailColumnCharNumDto
    {
        /// <summary>
        /// 商品名称字符数
        /// </summary>
        public int gCharNum { get; set; }
        /// <summary>
        /// 价格字符数
        /// </summary>
        public int pCharNum { get; set; }
        /// <summary>
        /// 数量字符数
        /// </summary>
        public int nCharNum { get; set; }
        /// <summary>
        /// 总计字符数
        /// </summary>
        public int tCharNum { get; set; }

    }
    /// <summary>
    /// 交班统计
    /// </summary>
    public class UserShiftTurnoverStatisticsDto : PerformanceStatisticsDto
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 主账号名称
        /// </summary>
        public string MasterName { get; set; }
        /// <summary>
        /// 统计时间
        /// </summary>
        public long StatisticalTime { get; set; }
        /// <summary>
        /// 开卡明细
        /// </summary>
        public List<OpenCardDetail> OpenCardDetail { get; set; }
        /// <summary>
        /// 消费笔数
        /// </summary>
        public int ConsumeCount { get; set; }
        /// <summary>
        /// 会员消费笔数
        /// </summary>
        public int MemberConsumeNum { get; set; }
        /// <summary>
        /// 散客消费笔数
        /// </summary>
        public int SankeConsumeNum { get; set; }

        /// <summary>
        /// 会员充值笔数
        /// </summary>
        public int MemberTopUpCount { get; set; }
        /// <summary>
        /// 会员充次笔数
        /// </summary>
        public int MemberRechargeCount { get; set; }
        /// <summary>
        /// 交班时间
        /// </summary>
        public long TurnOverTime { get; set; }
        /// <summary>
        /// 开始和结束交班时间备注
        /// </summary>
        public string Remark { get; set; }
    }
    /// <summary>
    /// 绩效统计表
    /// </summary>
    public class PerformanceStatisticsDto
    {
        /// <summary>
        /// 开卡数量
        /// </summary>
        public int OpenCardNum { get; set; }
        /// <summary>
        /// 销售卡卡券金额
        /// </summary>
        public decimal SaleCardAmount { get; set; }
        /// <summary>
        /// 会员延期收取现金金额
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }
        /// <summary>
        /// 会员延期使用储值余额金额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }
        /// <summary>
        /// 售卡明细，如[{"WX":10},{"ZFB":20}]
        /// </summary>
        public List<ConsumeDetail> SaleCardDetail { get; set; }
        /// <summary>
        /// 会员延期
        /// </summary>
        public decimal MemberDelayTotalAmount { get; set; }
        /// <summary>
        /// 会员延期明细，如[{"WX":10},{"ZFB":20}]
        /// </summary>
        public List<ConsumeDetail> MemberDelayDetail { get; set; }
        /// <summary>
        /// 消费总收入
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }
        /// <summary>
        /// 消费快递费总收入
        /// </summary>
        public decimal PostageTotalAmount { get; set; }
        /// <summary>
        /// 消费明细 如[{"name":"交通银行"},{"AliPay":{"code":"3030504562","amount":20}}]
        /// </summary>
        public List<ConsumeDetail> ConsumeDetail { get; set; }
        /// <summary>
        /// 优惠明细
        /// </summary>
        public PreferentialData PreferentialDetail { get; set; }
        /// <summary>
        /// 兑换积分亏损成本
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }
        /// <summary>
        /// 消费总收入
        /// </summary>
        public decimal ConsumeInCome { get; set; }
        /// <summary>
        /// 充值总收入
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }
        /// <summary>
        /// 充值明细
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }
        /// <summary>
        /// 余额提现支出
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }
        /// <summary>
        /// 赠送金额亏损成本
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }
        /// <summary>
        /// 充值消费支出差价
        /// </summary>
        public decimal TopUpInCome { get; set; }
        /// <summary>
        /// 充次总收入
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }
        /// <summary>
        /// 充次明细
        /// </summary>
        public List<ConsumeDetail> RechargeCountDetail { get; set; }
        /// <summary>
        /// 充次优惠明细,暂时根据实际付款金额统计不看优惠金额
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }
        /// <summary>
        /// 充次赠送的次数转换差价=实付金额-零售价
        /// </summary>
        public decimal RechargeCountInCome { get; set; }
        /// <summary>
        /// 退货退款
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }
        /// <summary>
        /// 退货退款明细
        /// </summary>
        public List<ConsumeDetail> ReturnGoodsDetail { get; set; }
        /// <summary>
        /// 退货支出
        /// </summary>
        public decimal ReturnGoodsOutCome { get; set; }
        /// <summary>
        /// 总收入
        /// </summary>
        public decimal TotalInCome { get; set; }
        /// <summary>
        /// 总收入详情
        /// </summary>
        public List<ConsumeDetail> TotalInComeDetail { get; set; }
    }
    /// <summary>
    /// 交班明细*消费
    /// </summary>
    public class ConsumeDetail
    {
        /// <summary>
        /// 只有消费会返回交易流水码
        /// </summary>
        public string code { get; set; }
        /// <summary>
        /// 支付方式名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 交易金额
        /// </summary>
        public decimal amount { get; set; }
    }
    /// <summary>
    /// 优惠数据
    /// </summary>
    public class PreferentialData
    {
        /// <summary>
        /// 活动优惠
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 抹零优惠
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 单品优惠
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 折扣优惠|全单折扣优惠
        /// </summary>
        public decimal DiscountAmount { get; set; }
    }
    /// <summary>
    /// 开卡明细
    /// </summary>
    public class OpenCardDetail
    {
        /// <summary>
        /// 会员等级
        /// </summary>
        public string level { get; set; }
        /// <summary>
        /// 会员类型名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 开卡数量
        /// </summary>
        public int num { get; set; }
    }

    /// <summary>
    /// 排队信息
    /// </summary>
    public class ChowlineOrderTicketDto
    {
        /// <summary>
        /// 排队点单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 排队号
        /// </summary>
        public string ChowlineNo { get; set; }
        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 订餐人数
        /// </summary>
        public int PeopleCount { get; set; }
        /// <summary>
        /// 排队人数
        /// </summary>
        public int BeforeOrderCount { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 签到二维码链接
        /// </summary>
        public string Qrcode { get; set; }

        /// <summary>
        /// 小票内容模板
        /// </summary>
        public string TicketContent { get; set; }

    }

    /// <summary>
    /// 预约订单小票信息
    /// </summary>
    public class ReservationOrderTicketDto
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 下单账号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 预约单号
        /// </summary>
        public string ResCode { get; set; }

        /// <summary>
        /// 预约用户手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 预约用户姓名
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 服务地址
        /// </summary>
        public string CustomerAddress { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 服务技师
        /// </summary>
        public string TecNickName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 预约时段
        /// </summary>
        public string TimeSlot { get; set; }

        /// <summary>
        /// 预约服务日期
        /// </summary>
        public string ResDate { get; set; }
        /// <summary>
        /// 服务日期【几日周几】
        /// </summary>
        public string ResDateWeeks { get; set; }

        /// <summary>
        /// 服务方式【1服务到店，2到店服务】
        /// </summary>
        public int ServiceMode { get; set; }
        /// <summary>
        /// 预约人数
        /// </summary>
        public int CustomerNum { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
    }
}
