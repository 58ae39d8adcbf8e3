using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 房间开单订单输出DTO
    /// </summary>
    public class RoomOpenOrdertListDto
    {
        /// <summary>
        /// 房间ID
        /// </summary>
        public string RoomID { get; set; }

        /// <summary>
        /// 房间名
        /// </summary>
        public string RoomName { get; set; }

        /// <summary>
        /// 是否在编辑 0不在 1编辑中
        /// </summary>
        public int RoomStatus { get; set; }

        /// <summary>
        /// 房间总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 房间订单列表
        /// </summary>
        public List<RoomOpenOrderOutputDto> OrderList { get; set; }

    }
    /// <summary>
    /// 房间休息订单输出DTO
    /// </summary>
    public class RoomOpenOrderOutputDto
    {
        /// <summary>
        /// 订单编号
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 流水号
        /// </summary>
        public string BillCode { get; set; }

        /// <summary>
        /// 订单类型
        /// </summary>
        public int OrderType { get; set; }

        /// <summary>
        /// 手牌号
        /// </summary>
        public string HandCode { get; set; }

        /// <summary>
        /// 开单日期
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalMoney { get; set; }
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
        /// <summary>
        /// 关联卡ID
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员卡名称
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        public string UseTime { get; set; }
        /// <summary>
        /// 房间ID
        /// </summary>
        public string RoomID { get; set; }
        /// <summary>
        /// 员工类别
        /// </summary>
        public List<OrderCommissionOutputDto> comList { get; set; }
        /// <summary>
        /// 订单项
        /// </summary>
        public List<OrderDetailOutputDto> detailList { get; set; }
        /// <summary>
        /// 是否预收定金标识
        /// </summary>
        public bool IsAdvanceCharge { get; set; }
       
    }
  

}
