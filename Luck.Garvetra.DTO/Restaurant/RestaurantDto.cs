using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Restaurant
{
    /// <summary>
    /// Call-number rule input; Id is a long here, while most other config Ids are strings.
    /// </summary>
    public class RestaurantRuleInputDto
    {
        public long Id { get; set; }
        /// <summary>
        /// 叫号后缀规则（1：随机/2：递增/3：固定）
        /// </summary>
        public int RulesOrderNo { get; set; }
        /// <summary>
        /// 叫号前缀
        /// </summary>
        public string RulesOrderNoStart { get; set; }
    }
    /// <summary>
    /// Call-number rule state kept in Redis. CallNoList holds numbers already handed out under the
    /// increasing rule, so the next number can skip them. CallNo is used only by the fixed rule.
    /// </summary>
    public class RedisCacheRestaurantCallNoRulsDto
    {
        /// <summary>
        /// 叫号后缀规则（1：随机/2：递增/3：固定）
        /// </summary>
        public int RulesType { get; set; }
        /// <summary>
        /// 叫号前缀规则
        /// </summary>
        public string RulesOrderNoStart { get; set; }
        /// <summary>
        /// 固定叫号
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 叫号创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 自动加1格式叫号，下一次进来需要排重
        /// </summary>
        public List<string> CallNoList { get; set; }
    }

    /// <summary>
    /// Keeps the table-ordering config and the pickup-calling config apart. Each one's Pattern is 1
    /// or 2.
    /// </summary>
    public class RestaurantConfigDtos
    {
        public RestaurantConfigDto Desk { get; set; }
        public RestaurantConfigDto Calling { get; set; }
    }
    /// <summary>
    /// 扫码模式
    /// </summary>
    public class RestaurantConfigDto
    {
        /// <summary>
        /// 模块（1:餐桌点餐/2:取餐叫号）
        /// </summary>
        public int Pattern { get; set; }
        /// <summary>
        /// 设置账单号规则
        /// </summary>
        public int RulesOrderNo { get; set; }
        /// <summary>
        /// 账单号规则前缀
        /// </summary>
        public string RulesOrderNoStart { get; set; }
        /// <summary>
        /// 开启取餐叫号
        /// </summary>
        public int CallNo { get; set; }
        /// <summary>
        /// 自动接单
        /// </summary>
        public int AutoReceive { get; set; }
        /// <summary>
        /// 模式：1：堂食和外卖模式，2：外卖快餐模式
        /// </summary>
        public int DiningMode { get; set; }
        /// <summary>
        /// 开启自动打印
        /// </summary>
        public int AutoReceivePrint { get; set; }
        /// <summary>
        /// 开启先付后吃
        /// </summary>
        public int EatForPay { get; set; }
        /// <summary>
        /// 自动接单打印 JSON
        /// </summary>
        public string PrintInfo { get; set; }
        /// <summary>
        /// Parsed form of PrintInfo; it has to be kept in step with the JSON string when either one
        /// changes.
        /// </summary>
        public List<PrintInfoDto> PrintInfoObj { get; set; }
        /// <summary>
        /// 叫号打印 JSON
        /// </summary>
        public string CallInfo { get; set; }
        /// <summary>
        /// Parsed form of CallInfo, with the same matching rule as PrintInfoObj.
        /// </summary>
        public List<PrintInfoDto> CallInfoObj { get; set; }
    }

    /// <summary>
    /// The lower-case names follow the JSON keys stored in PrintInfo and CallInfo, so renaming them
    /// changes what gets read and written.
    /// </summary>
    public class PrintInfoDto
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        public string equipmentid { get; set; }
        /// <summary>
        /// 打印份数
        /// </summary>
        public int quanity { get; set; }
    }


    /// <summary>
    /// 打印机设备
    /// </summary>
    public class RestaurantEquipmentDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 设备类型：（1：易联云/2：飞鹅云）
        /// </summary>
        public int Classify { get; set; }
        /// <summary>
        /// 打印机编号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 打印机类型（自动识别品牌：3、茜子，7、领酷，11、易联云，19、芯烨，23、佳博、飞鹅）
        /// </summary>
        public string Brand { get; set; }
        /// <summary>
        /// 语音类型（1：新单，2：新单（第二次），3：改单，4：退款）
        /// </summary>
        public int VoiceType { get; set; }
        /// <summary>
        /// 小票尺寸（5：58mm/6：60mm/7：76mm/8：80mm/9：110mm）
        /// </summary>
        public int TicketSize { get; set; }
    }
    /// <summary>
    /// 打码器
    /// </summary>
    public class RestaurantCodesDto
    {
        /// <summary>
        /// 打码器ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 打码器名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 打码器编号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 打码器二维码
        /// </summary>
        public string Qrcode { get; set; }
        /// <summary>
        /// 模块（1:餐桌点餐/2:取餐叫号）
        /// </summary>
        public int Pattern { get; set; }
        /// <summary>
        /// 台位分类 （100：小程序/300：商家版）
        /// </summary>
        public int Classify { get; set; }
    }

    /// <summary>
    /// Table code that also carries company and store, so one code resolves on its own. Classify
    /// here allows 200 and 400, which RestaurantCodesDto does not list.
    /// </summary>
    public class V8RestaurantCodesDto
    {
        /// <summary>
        /// 打码器ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 台位号
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 台位分类 （100：小程序，200：微商城/300：商家版/400：收银机）
        /// </summary>
        public int Classify { get; set; }
    }
    /// <summary>
    /// Paged order search; Page is the current page and PageSize the number of rows.
    /// </summary>
    public class SearchRestaurantOrderLogPageDto
    {
        /// <summary>
        /// 订单搜索状态
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 订单搜索key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// 小程序用户openId
        /// </summary>
        public string OpenId { get; set; }
        /// <summary>
        /// Page size; checking that it is a positive value is left to the query code.
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// 当前页
        /// </summary>
        public int Page { get; set; }
    }

    /// <summary>
    /// Refund of part of one order line; Quanity is a decimal, so fractional quantities are
    /// allowed.
    /// </summary>
    public class RestaurantOrderRefundDto
    {
        /// <summary>
        /// 订单详情Id
        /// </summary>
        public string OrderItemId { get; set; }
        /// <summary>
        /// 订单商品数量
        /// </summary>
        public decimal Quanity { get; set; }
    }

    /// <summary>
    /// Order log entry; Type is worked out from DeskNo and is never stored.
    /// </summary>
    public class RestaurantOrderLogDto
    {
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 餐饮状态
        /// </summary>
        public int RestaurantStatus { get; set; }
        /// <summary>
        /// 订单标签（数据拼接：滑动页面,顾客备注）
        /// </summary>
        public string OrderFlag { get; set; }
        /// <summary>
        /// 餐桌台位号
        /// </summary>
        public string DeskNo { get; set; }
        /// <summary>
        /// 叫号号码
        /// </summary>
        public string CallNo { get; set; }
        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }
        /// <summary>
        /// 订单编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 订单状态 (1预下单 2下单 3取消 4完成)
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 订单类型（0：叫号订单，1：餐桌订单）
        /// </summary>
        public int Type { get { return !string.IsNullOrWhiteSpace(DeskNo) ? 1 : 0; } }


    }
}
