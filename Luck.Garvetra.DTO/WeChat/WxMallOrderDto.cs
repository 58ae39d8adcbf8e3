using System.Collections.Generic;
using System.Runtime.Serialization;
using Luck.Server.DTO;
using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 小程序 客户端 订单筛选  数据传输对象
    /// </summary>
    [PageDataSourceExcel, DataContract]
    public class WxMallOrderFilterDto
    {
        /// <summary>
        /// 单号
        /// </summary>
        [DataMember]
        [PageIndex(0)]
        [ExcelExport(ColumnName = "单号", Sort = 9, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public string BillCode { get; set; }

        /// <summary>
        /// Order status filter; kept as a string here although the output DTOs carry it as a
        /// number.
        /// </summary>
        [DataMember]
        [PageIndex(1)]
        [ExcelExport(IfExport=0)]
        public string Status { get; set; }

        /// <summary>
        /// 订单类型(0客户下单,1备货下单)
        /// </summary>
        [DataMember]       
        [ExcelExport(IfExport=0)] 
        public int? OrderType { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        [PageIndex(2)]
        [ModelConvert(ModelType.TIMESTAMP, BIsEndTime = false)]
        [ExcelExport(IfExport=0)]
        public long BTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        [PageIndex(3)]
        [ModelConvert(ModelType.TIMESTAMP, BIsEndTime = true)]
        [ExcelExport(IfExport=0)]
        public long ETime { get; set; }

        /// <summary>
        /// Excluded from the data contract, so the paging position is never read from or written to
        /// the serialized form.
        /// </summary>
        [IgnoreDataMember]
        public int Page { get; set; }

        /// <summary>
        /// Page size, excluded from the data contract like Page.
        /// </summary>
        [IgnoreDataMember]
        public int Rows { get; set; }

        /// <summary>
        /// Order source filter; not exported to the spreadsheet.
        /// </summary>
        [DataMember]       
        [ExcelExport(IfExport=0)]
        public string Source { get; set; }
    }

    /// <summary>
    ///  小程序-订单 输出 数据传输对象
    /// </summary>
    [DataContract]
    public class WxMallOrderOutputDto
    {
        /// <summary>
        /// Order key.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Member avatar shown beside the order.
        /// </summary>
        [DataMember]
        public string Avatar { get; set; }

        [DataMember]
        public string CardName { get; set; }

        /// <summary>
        /// Member card number for the order.
        /// </summary>
        [DataMember]
        public string CardID { get; set; }

        [DataMember]
        public string Mobile { get; set; }

        /// <summary>
        /// Creation time as a numeric timestamp, matching the BTime/ETime filter range.
        /// </summary>
        [DataMember]
        public long CreateTime { get; set; }

        [DataMember]
        public string BillCode { get; set; }

        /// <summary>
        /// Member discount amount taken off the order.
        /// </summary>
        [DataMember]
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// Total quantity as a decimal, so fractional units are allowed.
        /// </summary>
        [DataMember]
        public decimal TotalNum { get; set; }

        /// <summary>
        /// Order status code; see MallOrderQueryDto for the values.
        /// </summary>
        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public int Source { get; set; }

        /// <summary>
        /// 0 for a customer order, 1 for a stocking order, as on the filter.
        /// </summary>
        [DataMember]
        public int OrderType { get; set; }
        
        // 拼团
        [DataMember]
        public int GroupState { get; set; }

        /// <summary>
        /// Free text note on the order.
        /// </summary>
        [DataMember]
        public string Remark { get; set; }

        [DataMember]
        public string RefundReason { get; set; }

        [DataMember]
        public string RefundRemark { get; set; }

        /// <summary>
        /// Refund voucher as stored text.
        /// </summary>
        [DataMember]
        public string RefundVoucher { get; set; }

        /// <summary>
        /// Refund time as a numeric timestamp; 0 when no refund time is set.
        /// </summary>
        [DataMember]
        public long RefundTime { get; set; }

        /// <summary>
        /// Team flag, 0 no and 1 yes, as on MallOrderDetailApiOutputDto.
        /// </summary>
        [DataMember]
        public int IsTroupe { get; set; }
    }

    /// <summary>
    /// 微信消息状态数 数据传输对象
    /// </summary>
    public class MicroMallOrderLogMessageDto
    {
        /// <summary>
        /// 全部订单数量
        /// </summary>
        public int ALLCount { get; set; }

        /// <summary>
        /// 待支付
        /// </summary>
        public int NoPayCount { get; set; }

        /// <summary>
        /// 待发货
        /// </summary>
        public int NODeliverCount { get; set; }

        /// <summary>
        /// 待收货
        /// </summary>
        public int ReceivingCount { get; set; }

        /// <summary>
        /// 待作业
        /// </summary>
        public int EvaluateCount { get; set; }
        /// <summary>
        /// 作业中
        /// </summary>
        public int OrderCount { get; set; }
    }

    /// <summary>
    /// 微信-订单日志 数据传输对象
    /// </summary>
    public class WxMallOrderLogData
    {
        /// <summary>
        /// Order key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 订单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 收货人
        /// </summary>
        public string Consignee { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 会员折扣金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        /// Write-off time as a numeric timestamp.
        /// </summary>
        public long WriteOffTime { get; set; }


        /// <summary>
        /// 配送时间
        /// </summary>
        public long DeliveryTime { get; set; }


        /// <summary>
        /// 物流方式（0=快递 1=线下自提  2=同城）
        /// </summary>
        public byte LogisticsWay { get; set; }

        /// <summary>
        /// Order lines; each carries its own write-off flag.
        /// </summary>
        public List<MallOrderDetailDto> OrderDetail { get; set; }

        /// <summary>
        /// Order status code; byte here, int on the other order DTOs.
        /// </summary>
        public byte Status { get; set; }

        /// <summary>
        /// 订单类型(0客户下单,1备货下单)
        /// </summary>
        public byte OrderType { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string ExpressNo { get; set; }

        /// <summary>
        /// 快递公司编码
        /// </summary>
        public string ExpressCode { get; set; }

        /// <summary>
        /// 快递公司名称
        /// </summary>
        public string ExpressName { get; set; }
    }

    /// <summary>
    /// 微信-订单明细 数据传输对象
    /// </summary>
    public class MallOrderDetailDto
    {
        /// <summary>
        /// Order line key.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Goods key for the line.
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// Goods image for the line as stored text.
        /// </summary>
        public string Images { get; set; }

        /// <summary>
        /// Goods name for the line.
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 折扣价格
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        ///  是否核销 0未核销 1已核销
        /// </summary>
        public byte IsWriteOff { get; set; }
    }

    /// <summary>
    /// 微信-订单状态 数据传输对象
    /// </summary>
    public class OrderStatusDto
    {
        /// <summary>
        /// Order key whose status is being set.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// New status code; see MallOrderQueryDto for the values.
        /// </summary>
        public byte Status { get; set; }
    }

    /// <summary>
    /// 微信-订单核销 数据传输对象
    /// </summary>
    public class OrderWriteOffDto
    {

        /// <summary>
        /// Order key for the write-off.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 收货地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string LinkMobile { get; set; }

        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 实际支付总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalNum { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 核销码
        /// </summary>
        public string WriteOffCode { get; set; }
    }

    /// <summary>
    /// 商品订单查询条件数据传输对象
    /// </summary>
    public class MallOrderQueryDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        ///  状态（0未支付 1配货中（已支付）  2 待自提（待发货）3 已取货、已收货  5 退款  6 取消  7 退货 8 自动确认收货）
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// 商品订单明细查询条件数据传输对象
    /// </summary>
    public class MallOrderDetailQueryDto
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// 开放API订单明细输出数据传输对象
    /// </summary>
    public class MallOrderDetailApiOutputDto
    {
        /// <summary>
        /// 主键Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 单号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// Passed through as text with no local meaning.
        /// </summary>
        public string User_version { get; set; }
        /// <summary>
        /// Flag for whether the order belongs to the master shop.
        /// </summary>
        public int IsMasterShop { get; set; }
        /// <summary>
        /// Order source code.
        /// </summary>
        public int Source { get; set; }
        /// <summary>
        /// 0 for a customer order, 1 for a stocking order.
        /// </summary>
        public int OrderType { get; set; }
        /// <summary>
        /// 总数量
        /// </summary>
        public decimal TotalNum { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// Member discount amount.
        /// </summary>
        public decimal DiscountMoney { get; set; }
        /// <summary>
        ///累积积分 
        /// </summary>
        public decimal TotalPoint { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 状态  （0订单未完成 1 已支付、已入场 6 退款  7 取消 8 取消退款）
        /// </summary>
        public int Status { get; set; }
        /// <summary>
        /// 联系人
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 订单预留手机号
        /// </summary>
        public string Mobile { get; set; }
        /// <summary>
        /// 会员手机号。Mobile为空，则取会员手机号，否则取订单预留手机号
        /// </summary>
        public string MemMobile { get; set; }
        /// <summary>
        /// Delivery address; empty for self pickup.
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 物流方式（0=快递 1=线下自提2=Web配送3同城配送  4=三方物流）
        /// </summary>
        public byte LogisticsWay { get; set; }
        /// <summary>
        /// 物流单号
        /// </summary>
        public string ExpressNo { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public string ExpressName { get; set; }
        /// <summary>
        /// 快递公司编码
        /// </summary>
        public string ExpressCode { get; set; }
        /// <summary>
        /// 发货时间
        /// </summary>
        public long ConsignorTime { get; set; }
        /// <summary>
        /// 配送时间
        /// </summary>
        public long DeliveryTime { get; set; }
        /// <summary>
        /// 配送员
        /// </summary>
        public string DeliveryName { get; set; }
        /// <summary>
        /// 同城配送开始时间
        /// </summary>
        public long CityExpressStartTime { get; set; }

        /// <summary>
        /// 同城配送结束时间
        /// </summary>
        public long CityExpressEndTime { get; set; }
        /// <summary>
        ///核销开始时间
        /// </summary>
        public long WriteOffStartTime { get; set; }
        /// <summary>
        ///核销结束时间
        /// </summary>
        public long WriteOffEndTime { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 卡名
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 图像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 会员等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 订单细单
        /// </summary>
        public List<MallOrderDetailApiDetailsOutputDto> Details { get; set; }
        /// <summary>
        /// 订单付款方式
        /// </summary>
        public List<OrderPaymentPrintOutputDto> Payments { get; set; }
        /// <summary>
        /// 订单退款方式
        /// </summary>
        public List<OrderPaymentPrintOutputDto> RefundPayments { get; set; }
        /// <summary>
        /// 邮费
        /// </summary>
        public decimal Postage { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 退款原因
        /// </summary>
        public string RefundReason { get; set; }
        /// <summary>
        /// 退款备注
        /// </summary>
        public string RefundRemark { get; set; }
        /// <summary>
        ///退款凭证 
        /// </summary>
        public string RefundVoucher { get; set; }
        /// <summary>
        /// 退款时间
        /// </summary>
        public long RefundTime { get; set; }
        /// <summary>
        ///优惠活动金额
        /// </summary>
        public decimal ActivityAmount { get; set; }
        /// <summary>
        ///优惠券金额 
        /// </summary>
        public decimal CouponAmount { get; set; }
        /// <summary>
        ///0元购红包金额 
        /// </summary>
        public decimal ZeroAmount { get; set; }
        /// <summary>
        /// 单品减金额
        /// </summary>
        public decimal SingleAmount { get; set; }
        /// <summary>
        /// 拼团状态：0拼团失败，1拼团成功，2团已满员等待成团，3待成团,4普通订单
        /// </summary>
        public int GroupState { get; set; }
        /// <summary>
        /// 拼团组数（开团数量|如开团，则拼团ID = 0）
        /// </summary>
        public int GroupNumber { get; set; }
        /// <summary>
        /// 拼团会员表
        /// </summary>
        public List<GroupMemberDto> GroupMember { get; set; }

        /// <summary>
        /// 是否是团 0否 1是
        /// </summary>
        public int IsTroupe { get; set; }
    }

    /// <summary>
    /// 商城订单支付
    /// </summary>
    public class MallOrderPayDto
    {
        /// <summary>
        /// Order key being paid.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///实际支付总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 优惠金额
        /// </summary>
        public decimal DiscountMoney { get; set; }

        /// <summary>
        ///优惠券消费
        /// </summary>
        public decimal CouponAmount { get; set; }

        /// <summary>
        /// 累积积分
        /// </summary>
        public decimal TotalPoint { get; set; }

        /// <summary>
        /// Paid lines; each line's TotalMoney and DiscountAmount belong to that line only.
        /// </summary>
        public List<MallOrderDetailPayDto> OrderDetail { get; set; }

        /// <summary>
        /// 单品优惠金额
        /// </summary>
        public decimal SingleAmount { get; set; }
    }

    /// <summary>
    ///  商城订单明细支付
    /// </summary>
    public class MallOrderDetailPayDto
    {
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        ///商品类型(0商品1卡项2次卡3礼品)  
        /// </summary>
        public int GoodsType { get; set; }

        /// <summary>
        ///商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 实际价格
        /// </summary>
        public decimal DiscountPrice { get; set; }

        /// <summary>
        /// 商品数量
        /// </summary>
        public decimal Number { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        ///优惠 
        /// </summary>
        public decimal DiscountAmount { get; set; }
    }

    /// <summary>
    /// 开放API订单明细输出数据传输对象
    /// </summary>
    public class MallOrderDetailApiDetailsOutputDto
    {
        /// <summary>
        ///商品类型(0商品1卡项2次卡3礼品)  
        /// </summary>
        public int GoodsType { get; set; }
        /// <summary>
        /// 商品类型
        /// </summary>
        public string GoodsTypeName { get; set; }
        /// <summary>
        ///商品编码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        ///商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 规格名
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsId { get; set; }
        /// <summary>
        /// 商品价
        /// </summary>
        public decimal DiscountPrice { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Number { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        ///商品图片 
        /// </summary>
        public string Images { get; set; }
        /// <summary>
        /// 核销状态（0未核销1已核销）
        /// </summary>
        public int IsWriteOff { get; set; }
        /// <summary>
        /// 核销码
        /// </summary>
        public string WriteOffCode { get; set; }
        /// <summary>
        /// 主键Id
        /// </summary>
        public string Id { get; set; }
    }

    /// <summary>
    /// 商城订单发货
    /// </summary>
    public class MallDeliverOrderDto
    {
        /// <summary>
        ///订单ID 
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// 物流单号
        /// </summary>
        public string ExpressNo { get; set; }

        /// <summary>
        ///快递公司编码
        /// </summary>
        public string ExpressCode { get; set; }

        /// <summary>
        /// 快递公司名称
        /// </summary>
        public string ExpressName { get; set; }
    }

    /// <summary>
    /// 核销商品订单
    /// </summary>
    public class WriteOffMallOrderDto
    {
        /// <summary>
        ///价格类型 0正价 1折扣 2特价 3扣积分    
        /// </summary>
        public int WriteOffType { get; set; }
        /// <summary>
        /// 核销ID
        /// </summary>
        public string WriteOffId { get; set; }
        /// <summary>
        /// 核销人员信息
        /// </summary>
        public List<OrderStaffCommissionDto> Staffs { get; set; }
    }


    /// <summary>
    /// Mp 订单其他状态个数
    /// </summary>
    public class MpOrderLogMessageDto
    {
        /// <summary>
        /// 全部订单数量
        /// </summary>
        public int ALLCount { get; set; }

        /// <summary>
        /// 待支付
        /// </summary>
        public int NoPayCount { get; set; }

        /// <summary>
        /// 待发货
        /// </summary>
        public int NODeliverCount { get; set; }

        /// <summary>
        /// 待收货
        /// </summary>
        public int ReceivingCount { get; set; }

        /// <summary>
        /// 已完成
        /// </summary>
        public int EvaluateCount { get; set; }

        /// <summary>
        /// 退款
        /// </summary>
        public int RefundCount { get; set; }

    }
}
