using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 餐厅商品订单类
    /// </summary>
    public class RestaurantGoodsConsumeBillDto : ConsumeBillBaseDto
    {
        /// <summary>
        /// 订单
        /// </summary>
        public ConsumeOrderInputDto Order { get; set; }

        /// <summary>
        /// 订单明细
        /// </summary>
        public List<ConsumeOrderDetailInputDto> Details { get; set; }

        /// <summary>
        /// 操作明细
        /// </summary>
        public List<RestaurantGoodsConsumeOrderDetailDto> OperateDetails { get; set; }

        /// <summary>
        /// 退款列表
        /// </summary>
        public List<RegressionDepositDto> RegressionDepositList { get; set; }

        /// <summary>
        /// 接口API版本号（用于管理系统增加接口时向下兼容处理）
        /// </summary>
        public int APIVersionNumber { get; set; }

        /// <summary>
        /// 会员密码
        /// </summary>
        public string MemberPwd { get; set; }
        /// <summary>
        /// 美容师ID
        /// </summary>
        public string DaughterID { get; set; }

        /// <summary>
        /// 是否开启小票小票打印
        /// @CRQ:20210403002
        /// </summary>
        public string IotReceiptSend { get; set; }

        /// <summary>
        /// 设备ID
        /// @CRQ:20210403002
        /// </summary>
        public string IotDeviceID { get; set; }

        /// <summary>
        /// 动态参数
        /// @CRQ:20210403002
        /// </summary>
        public string IotFtoken { get; set; }

        /// <summary>
        /// 支付宝id
        /// @CRQ:20210403002
        /// </summary>
        public string IotAlipayUID { get; set; }
    }
    /// <summary>
    /// 餐厅商品订单类
    /// </summary>
    public class RestaurantGoodsConsumeOrderDetailDto:ConsumeOrderDetailInputDto
    {
        /// <summary>
        /// 操作类型
        /// 1：商品结算价
        /// 0：手动调价
        /// 2：打包
        /// 3.参考价
        /// </summary>
        public int OperateType { get; set; }
    }
}
