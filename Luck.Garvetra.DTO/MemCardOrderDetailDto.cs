using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员卡充值订单详情
    /// </summary>
    public class MemCardOrderDetailDto
    {
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 订单流水号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 开单时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 卡ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 卡等级
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 充值金额
        /// </summary>
        public decimal CardMoney { get; set; }
        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 撤销备注
        /// </summary>
        public string RevokeRemark { get; set; }

        /// <summary>
        /// 撤销标记（0：没有撤销，1：撤销）
        /// </summary>
        public int RevokeState { get; set; }

        /// <summary>
        /// 撤销订单日期
        /// </summary>
        public long RevokeTime { get; set; }
        /// <summary>
        /// 撤销操作用户名称
        /// </summary>
        public string RevokeUserName { get; set; }

        /// <summary>
        /// 支付信息集合
        /// </summary>
        public List<OrderPaymentOutputDto> Payments { get; set; }

        /// <summary>
        /// 会员电话
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 会员图片
        /// </summary>
        public string Avatar { get; set; }

        /// <summary>
        /// 有效天数
        /// </summary>
        public string DelayTime { get; set; }

        /// <summary>
        /// 到期日期
        /// </summary>
        public string PassDate { get; set; }

        /// <summary>
        /// 订单类型[0:充值 3:充次 4：时间类]
        /// </summary>
        public int OrderType { get; set; }

    }
}
