using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 房间开单订单信息DTO
    /// </summary>
    public class RoomOpenOrdertInfoDto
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
        /// 房间订单列表
        /// </summary>
        public List<RoomRestingOrderOutputDto> OrderList { get; set; }

    }
    /// <summary>
    /// 房间休息订单输出DTO
    /// </summary>
    public class RoomRestingOrderOutputDto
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
        /// 会员卡名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 关联卡ID
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 使用时间
        /// </summary>
        public string UseTime { get; set; }
        /// <summary>
        /// 流水单号
        /// </summary>
        public string WaterBillCode { get; set; }
    }
   
}
