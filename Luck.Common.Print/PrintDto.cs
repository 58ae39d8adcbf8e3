using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using BroadcastDto = Luck.Utils.Printer.BroadcastDto;

namespace Luck.Common.Print
{
    /// <summary>
    /// 订单日志打印输出dto
    /// </summary>
    public class OrderLogPrintOutputDto
    {
        /// <summary>
        /// 订单小票编码
        /// </summary>
        public string HandCode { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 流水编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 订单总金额
        /// </summary> 
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        /// 消耗积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 活动优惠金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 零售优惠金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 单品优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 邮费
        /// </summary>
        public decimal Postage { get; set; }
        /// <summary>
        /// 支付方式
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        /// <summary>
        /// 商品总数
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }   // 小票打印: 0：消费 1：积分兑换 2：充值卡 3：绿豆帮 4：充值，99：测试打印
    }

    /// <summary>
    /// 云打印模板
    /// </summary>
    public class TicketCloudTemplateConfig
    {
        /// <summary>
        /// 图片
        /// </summary> 
        public TicketField logo { get; set; }
        /// <summary>
        /// 页眉-顶部
        /// </summary> 
        public List<TicketField> header { get; set; }
        /// <summary>
        /// 页头-顶部下方
        /// </summary> 
        public List<TicketField> top { get; set; }
        /// <summary>
        /// 页脚 -底部上方
        /// </summary> 
        public List<TicketField> bottom { get; set; }
        /// <summary>
        /// 页脚 - 底部
        /// </summary> 
        public TicketField footer { get; set; }
        /// <summary>
        /// 二维码
        /// </summary> 
        public TicketField qrcode { get; set; }
        /// <summary>
        /// 支持声明
        /// </summary> 
        public TicketField support { get; set; }
    }

    /// <summary>
    /// 订单详情输出dto
    /// </summary>
    public class OrderDetailPrintOutputDto
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public OrderDetailPrintOutputDto()
        {
            //默认不需要按照时间计费
            this.IsLimit = 1;
        }
        /// <summary>
        /// 商品类型（0：商品，1：卡项，2：加油）
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 商品名
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 折扣价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 总计（商品：（单价-折扣） * 数量，卡项：未知（传过来多少用多少），加油：升 * 单价）
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 行业对象Id
        /// </summary>
        public string IndustryObjectID { get; set; }
        /// <summary>
        /// 故障量
        /// </summary>
        public decimal OverCount { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// 是否称重商品
        /// </summary>
        public int IsWeighable { get; set; }
        /// <summary>
        /// 场馆名称
        /// </summary>
        public string VenueName { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 赠送明细
        /// </summary>
        public List<OrderDetailPrintOutputDto> Details { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 油枪号
        /// </summary>
        public string OilGunNum { get; set; }
        /// <summary>
        /// 活动信息
        /// </summary>
        public string ActivityInfo { get; set; }
        /// <summary>
        /// 时长
        /// </summary>
        public string TimeLength { get; set; }
        /// <summary>
        /// 出场总计
        /// </summary>
        public string OutTotalMoney { get; set; }
        /// <summary>
        /// 出场时长
        /// </summary>
        public string OutTimeLength { get; set; }
        /// <summary>
        /// 总计时长
        /// </summary>
        public string TotalTimeLength { get; set; }
        /// <summary>
        /// 总计
        /// </summary>
        public decimal SumTotalMoney { get; set; }
        /// <summary>
        /// 是否支付(0未支付，1已支付)
        /// </summary>
        public int IsPay { get; set; }
        /// <summary>
        /// 实收
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        /// <summary>
        /// 是否需要按时间计费
        /// </summary>
        public int IsLimit { get; set; }
        /// <summary>
        /// 停车时长
        /// </summary>
        public string ChargingDuration { get; set; }
    }

    /// <summary>
    /// 印喜打印机推送信息
    /// </summary>
    public class SMPrinterModel
    {
        /// <summary>
        /// 商家应用URL地址
        /// </summary>
        public string addurl { get; set; }

        /// <summary>
        /// 签名，用于验证推送信息来源是否合法
        /// </summary>
        public string sign { get; set; }

        /// <summary>
        /// 商户应用id
        /// </summary>
        public string app_id { get; set; }

        /// <summary>
        /// 终端机器码
        /// </summary>
        public string msn { get; set; }

        /// <summary>
        /// 13位时间戳
        /// </summary>
        public string timestamp { get; set; }

        /// <summary>
        /// 第三方的id 订单中的mealCode
        /// </summary>
        public string shop_id { get; set; }

        /// <summary>
        /// 打印机授权成功后返回的api_key
        /// </summary>
        public string app_key { get; set; }

        /// <summary>
        /// 订单打印走纸量（走6行纸，填6）
        /// </summary>
        public int line { get; set; }

        /// <summary>
        /// 4787传值4：走纸后切一刀
        /// 4788传值4&amp;1：走纸后切一刀＋响一声
        /// 只有401-O机型才能响声
        /// </summary>
        public int cut { get; set; }
    }

    /// <summary>
    /// 芯烨打印机推送信息
    /// </summary>
    public class XYPrinterModel
    {
        /// <summary>
        /// 所需打印机的UserKEY
        /// </summary>
        public string UserKEY { set; get; }
        /// <summary>
        /// 打印机的终端号 (9位纯数字的那个)
        /// </summary>
        public string sn { set; get; }

        /// <summary>
        /// Carries no attribute or comment in this class, so its meaning rests only with whatever
        /// serializes or reads this model.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// 订单打印走纸量（走6行纸，填6）
        /// </summary>
        public int line { get; set; }

        /// <summary>
        /// 打印完之后是否切纸:1表示切纸，0表示不切纸
        /// </summary>
        public int cut { get; set; }

        /// <summary>
        /// 是否发出声音:-1表示不响，各个数值表示响几声
        /// </summary>
        public int voiceType { get; set; }
    }

    /// <summary>
    /// 有线网络打印机推送信息
    /// </summary>
    public class NetworkPrinterModel
    {
        /// <summary>
        /// 打印机“IP+逗号+端口”默认9100
        /// </summary>
        public string IpPort { get; set; }
    }

    /// <summary>
    /// 飞鹅打印机推送信息
    /// </summary>
    public class FEPrinterModel
    {
        /// <summary>
        /// 飞鹅wifi打印机用户账户
        /// </summary>
        public string user { get; set; }

        /// <summary>
        /// 飞鹅wifi打印机UKEY
        /// </summary>
        public string ukey { get; set; }

        /// <summary>
        /// 飞鹅wifi打印机SN
        /// </summary>
        public string sn { get; set; }

        /// <summary>
        /// 打印次数
        /// </summary>
        public string times { get; set; }

        /// <summary>
        /// 飞鹅打印机API地址
        /// </summary>
        public string apiurl { get; set; }
    }

    /// <summary>
    /// 飞鹅打印机返回
    /// </summary>
    public class FEPrintMsg
    {
        /// <summary>
        /// The field names match the printer API's JSON keys, so renaming them breaks
        /// deserialization unless a JsonProperty attribute is added.
        /// </summary>
        public string msg { get; set; }
        public string ret { get; set; }
        public string data { get; set; }
        public string serverExecutedTime { get; set; }
    }

    /// <summary>
    /// 印喜打印机返回
    /// </summary>
    public class SMPrintMsg
    {
        /// <summary>
        /// The field names are matched to the returned JSON keys, so keep the lowercase spelling.
        /// </summary>
        public string code { get; set; }
        public string data { get; set; }
        public string msg { get; set; }
    }

    /// <summary>
    /// 订单打印输出dto
    /// </summary>
    public class PrintOrderDto
    {
        /// <summary>
        /// 流水编码
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 订单小票编码
        /// </summary>
        public string HandCode { get; set; }

        /// <summary>
        /// 商品总数
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 订单总金额
        /// </summary> 
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 活动优惠金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        /// 优惠券优惠金额
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        /// 零售优惠金额
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 单品优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// 支付方式
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }

        /// <summary>
        /// 用户编号
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 商户编号
        /// </summary>
        public string CompID { get; set; }
        /// <summary>
        /// 当前积分
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 实际金额
        /// </summary>
        public decimal RealMoney { get; set; }
        /// <summary>
        /// 赠送积分
        /// </summary>
        public decimal GivePoint { get; set; }
        /// <summary>
        /// 变动类型
        /// </summary>
        public int ChangeType { get; set; }
        /// <summary>
        /// 变动积分
        /// </summary>
        public decimal ChangePoint { get; set; }
        /// <summary>
        /// 结束积分
        /// </summary>
        public decimal EndPoint { get; set; }
        /// <summary>
        /// 过期时长
        /// </summary>
        public long DelayTime { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public long PassDate { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 金额类型
        /// </summary>
        public int MoneyType { get; set; }
        /// <summary>
        /// 可提现额度
        /// </summary>
        public decimal WithdrawQuota { get; set; }
        /// <summary>
        /// 可抵扣额度
        /// </summary>
        public decimal DeductQuota { get; set; }
        /// <summary>
        /// 卡编号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int Type { get; set; }   // 小票打印: 0：消费 1：积分兑换 2：充值卡 3：绿豆帮 4：充值，99：测试打印
        /// <summary>
        /// 卡内余额
        /// </summary>
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 本次返利金额
        /// </summary>
        public decimal RebateMoney { get; set; }

        /// <summary>
        /// 邮费
        /// </summary>
        public decimal Postage { get; set; }

        /// <summary>
        /// 是否为总单(0分单，1总单)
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
        /// 语音
        /// </summary>
        public string voice { get; set; }

        /// <summary>
        /// 关联会员流水号，退单用到
        /// </summary>
        public string WaterBillCode { get; set; }

        /// <summary>
        /// 云喇叭播报模式(0:语音 1:文字转语音)
        /// </summary>
        public int IsResting { get; set; }
    }

    /// <summary>
    /// 订单支付明细输出Dto
    /// </summary>
    public class OrderPaymentPrintOutputDto
    {
        /// <summary>
        /// 付款方式名称
        /// </summary>
        public string PaymentName { get; set; }
        /// <summary>
        /// 支付金额
        /// </summary>
        public decimal PayAmount { get; set; }
        /// <summary>
        /// 支付内容
        /// </summary>
        public string PayContent { get; set; }
    }

    /// <summary>
    /// 打印云通用数据model
    /// </summary>
    public class ResultData
    {
        /// <summary>
        /// Generic envelope for print-cloud replies; data is object because its shape differs per
        /// call, so callers must convert it themselves.
        /// </summary>
        public string code { get; set; }
        public object data { get; set; }
        public string msg { get; set; }
        public string serverExecutedTime { get; set; }
    }

    /// <summary>
    /// 小票云打印信息
    /// </summary>
    public class TicketCloudTemplateConfigDto
    {
        /// <summary>
        /// 模板
        /// </summary>
        public TicketCloudTemplateConfig template { get; set; }
        /// <summary>
        /// 订单
        /// </summary>
        public OrderLogPrintOutputDto order { get; set; }
        /// <summary>
        /// 订单详情
        /// </summary>
        public List<OrderDetailPrintOutputDto> details { get; set; }
    }

    /// <summary>
    /// 云打印模板
    /// </summary>
    public class TicketField
    {
        /// <summary>
        /// 名称
        /// </summary> 
        public string name { get; set; }
        /// <summary>
        /// 键
        /// </summary> 
        public string key { get; set; }
        /// <summary>
        /// 大小
        /// </summary> 
        public int size { get; set; }
        /// <summary>
        /// 排列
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
        /// 是否可以自定义
        /// </summary>
        public int iscustom { get; set; }
        /// <summary>
        /// 是否展示
        /// </summary>
        public int enable { get; set; }
    }

    /// <summary>
    /// 小票云打印信息
    /// </summary>
    public class TicketMsg
    {
        /// <summary>
        /// 模板
        /// </summary>
        public TicketTemplateConfig template { get; set; }
        /// <summary>
        /// 订单
        /// </summary>
        public PrintOrderDto order { get; set; }
        /// <summary>
        /// 订单详情
        /// </summary>
        public List<OrderDetailPrintOutputDto> details { get; set; }
        /// <summary>
        /// 赠品
        /// </summary>
        public List<GiveawayInfoOutputDto> giveaway { get; set; }
    }

    /// <summary>
    /// 小票赠品输出dto
    /// </summary>
    public class GiveawayInfoOutputDto
    {
        /// <summary>
        /// 商品名
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品类型 0:商品,1:卡项,2:加油
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 赠品数量
        /// </summary>
        public decimal GiveawayNum { get; set; }
    }

    /// <summary>
    /// 云打印模板
    /// </summary>
    public class TicketTemplateConfig
    {
        /// <summary>
        /// 图片
        /// </summary> 
        public TicketField logo { get; set; }
        /// <summary>
        /// 页眉-顶部
        /// </summary> 
        public List<TicketField> header { get; set; }
        /// <summary>
        /// 页头-顶部下方
        /// </summary> 
        public List<TicketField> top { get; set; }
        /// <summary>
        /// 页脚 -底部上方
        /// </summary> 
        public List<TicketField> bottom { get; set; }
        /// <summary>
        /// 页脚 - 底部
        /// </summary> 
        public TicketField footer { get; set; }
        /// <summary>
        /// 二维码
        /// </summary> 
        public TicketField qrcode { get; set; }
        /// <summary>
        /// 支持声明
        /// </summary> 
        public TicketField support { get; set; }
    }

    /// <summary>
    /// 商户员工交班/日统计输出dto
    /// </summary>
    public class UserShiftTurnoverStatisticsDto : PerformanceStatisticsDto
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 收银名称
        /// </summary>
        public string MasterName { get; set; }
        /// <summary>
        /// 统计时间
        /// </summary>
        public long StatisticalTime { get; set; }
        /// <summary>
        /// 交班时间
        /// </summary>
        public long TurnOverTime { get; set; }
        /// <summary>
        /// 办卡信息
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
        /// 会员充值卡笔数
        /// </summary>
        public int MemberTopUpCount { get; set; }
        /// <summary>
        /// 会员充值笔数
        /// </summary>
        public int MemberRechargeCount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }


    /// <summary>
    /// 绩效小票数据
    /// </summary>
    public class PerformanceStatisticsDto
    {
        /// <summary>
        /// 办卡数量
        /// </summary>
        public int OpenCardNum { get; set; }
        /// <summary>
        /// 办卡总额
        /// </summary>
        public decimal SaleCardAmount { get; set; }
        /// <summary>
        /// 会员延时总现金
        /// </summary>
        public decimal MemberDelayTotalCash { get; set; }
        /// <summary>
        /// 会员延时总金额
        /// </summary>
        public decimal MemberDelayTotalMoney { get; set; }
        /// <summary>
        /// 办卡明细
        /// </summary>
        public List<ConsumeDetail> SaleCardDetail { get; set; }
        /// <summary>
        /// 会员延时总次数
        /// </summary>
        public decimal MemberDelayTotalAmount { get; set; }
        /// <summary>
        /// 会员延时明细
        /// </summary>
        public List<ConsumeDetail> MemberDelayDetail { get; set; }
        /// <summary>
        /// 总消费额
        /// </summary>
        public decimal ConsumeTotalAmount { get; set; }
        /// <summary>
        /// 总邮费
        /// </summary>
        public decimal PostageTotalAmount { get; set; }
        /// <summary>
        /// 消费明细
        /// </summary>
        public List<ConsumeDetail> ConsumeDetail { get; set; }
        /// <summary>
        /// 消费优惠
        /// </summary>
        public PreferentialData PreferentialDetail { get; set; }
        /// <summary>
        /// 兑换积分
        /// </summary>
        public decimal RedeemTotalPoint { get; set; }
        /// <summary>
        /// 消费收入
        /// </summary>
        public decimal ConsumeInCome { get; set; }
        /// <summary>
        /// 充值总额
        /// </summary>
        public decimal TopUpTotalAmount { get; set; }
        /// <summary>
        /// 充值明细
        /// </summary>
        public List<ConsumeDetail> TopUpDetail { get; set; }
        /// <summary>
        /// 余额取现
        /// </summary>
        public decimal WithdrawalCashTotalAmount { get; set; }
        /// <summary>
        /// 充值赠送
        /// </summary>
        public decimal TopUpGiveAmount { get; set; }
        /// <summary>
        /// 充值收入
        /// </summary>
        public decimal TopUpInCome { get; set; }
        /// <summary>
        /// 充值卡总额
        /// </summary>
        public decimal RechargeCountTotalAmount { get; set; }
        /// <summary>
        /// 充值卡明细
        /// </summary>
        public List<ConsumeDetail> RechargeCountDetail { get; set; }
        /// <summary>
        /// 充值卡优惠
        /// </summary>
        public PreferentialData RechargeCountPreferentialDetail { get; set; }
        /// <summary>
        /// 充值卡收入
        /// </summary>
        public decimal RechargeCountInCome { get; set; }
        /// <summary>
        /// 退货总额
        /// </summary>
        public decimal ReturnGoodsTotalAmount { get; set; }
        /// <summary>
        /// 退货明细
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
        /// 总收入明细
        /// </summary>
        public List<ConsumeDetail> TotalInComeDetail { get; set; }
    }

    /// <summary>
    /// 消费明细
    /// </summary>
    public class ConsumeDetail
    {
        /// <summary>
        /// The lowercase names follow the JSON sent to the receipt template, so renaming them
        /// changes the serialized keys.
        /// </summary>
        public string code { get; set; }
        public string name { get; set; }
        public decimal amount { get; set; }
    }

    /// <summary>
    /// 优惠数据
    /// </summary>
    public class PreferentialData
    {
        /// <summary>
        /// Groups the same five discount kinds that appear as separate amounts on the order DTOs,
        /// so each can be totalled per statistic block.
        /// </summary>
        public decimal ActivityAmount { get; set; }

        public decimal CouponAmount { get; set; }

        public decimal ZeroAmount { get; set; }

        public decimal SingleAmount { get; set; }

        public decimal DiscountAmount { get; set; }
    }
    /// <summary>
    /// 办卡明细
    /// </summary>
    public class OpenCardDetail
    {
        /// <summary>
        /// The lowercase names are the keys the template reads; num counts the cards opened at this
        /// level.
        /// </summary>
        public string level { get; set; }
        public string name { get; set; }
        public int num { get; set; }
    }

    /// <summary>
    /// Sends a payment announcement to a cloud speaker identified by its serial number and returns
    /// the raw reply body, or "HttpState:" plus the status code when the reply is not 200.
    /// </summary>
    public class HK504CloudSpeaker
    {
        /// <summary>
        /// BroadcastType 1 speaks CallContent as given; any other value treats CallContent as a
        /// JSON array of payments and builds the spoken text from it.
        /// </summary>
        public static string Broadcast(BroadcastDto bdto, string sn)
        {
            System.Collections.Generic.IDictionary<string, string> parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("id", sn);
            parameters.Add("token", "YOUR_SPEAKER_TOKEN");
            parameters.Add("version", "3");
            // A new GUID in "N" format (32 hex digits, no dashes) is generated per call, so each
            // push carries its own trace number even when the content repeats.
            parameters.Add("trace_no", System.Guid.NewGuid().ToString("N"));
            //文字转语音
            if (bdto.BroadcastType == 1)
            {
                // Text-to-speech mode passes CallContent through unchanged, even when it is null
                // or empty.
                parameters.Add("message", bdto.CallContent);
            }
            //语音推送
            else
            {
                // An empty or blank payload skips JSON parsing and falls back to the generic
                // new-order sentence.
                if (!string.IsNullOrWhiteSpace(bdto.CallContent))
                {
                    // Invalid JSON here throws out of Broadcast; nothing in this method catches
                    // it.
                    var list = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<OrderPaymentPrintOutputDto>>(bdto.CallContent);
                    // A literal "null" or an empty array also falls back to the generic sentence
                    // rather than sending an empty message.
                    if (list != null && list.Any())
                    {
                        string payment = "";
                        if (!string.IsNullOrWhiteSpace(bdto.OilGunNum))
                        {
                            // The pump number is spoken first, e.g. "3号枪," when OilGunNum is "3".
                            payment = bdto.OilGunNum + "号枪,";
                        }
                        // Each payment adds one clause ending in a comma, so the message keeps a
                        // trailing comma; e.g. cash 20 and points 5 give "现金收款20元,积分抵扣5元,".
                        foreach (var item in list)
                        {
                            // PaymentName must not be null here, since Equals is called on it
                            // directly.
                            if (item.PaymentName.Equals("积分"))
                            {//积分抵扣
                                // Points are announced as a deduction ("抵扣") rather than as money
                                // received.
                                payment += item.PaymentName + "抵扣" + item.PayAmount.ToString() + "元,";
                            }
                            else
                            {
                                // PayAmount is written with decimal.ToString(), so trailing zeros
                                // stored in the value are spoken as well (20.00 reads as "20.00").
                                payment += item.PaymentName + "收款" + item.PayAmount.ToString() + "元,";
                            }
                        }
                        // The message key is added in exactly one branch; a second Add of the same
                        // key would throw ArgumentException.
                        parameters.Add("message", payment);
                    }
                    else
                    {
                        parameters.Add("message", "您有一笔新的订单请注意查收");
                    }
                }
                else
                {
                    parameters.Add("message", "您有一笔新的订单请注意查收");
                }
            }

            // The timeout argument is 600 * 1000, which is ten minutes if the helper takes
            // milliseconds, so a stalled speaker service can hold this call for that long.
            var response = HttpWebResponseUtility.CreatePostHttpResponse("https://speaker.17laimai.cn/notify.php", parameters, 600 * 1000, null, System.Text.Encoding.UTF8, null);
            // A non-200 status returns a readable state string instead of the body, so callers
            // cannot tell it apart from a body by type alone.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return "HttpState:" + response.StatusCode.ToString();
            }
            // The response and reader are not disposed here; the whole body is read as UTF-8 and
            // returned as is.
            return new System.IO.StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8).ReadToEnd();
        }
    }
}
