using Luck.Common.Core;

namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// One exchanged gift within an exchange bill. Several rows can share a BillCode, and BatchCode
    /// groups lines of one exchange batch.
    /// </summary>
    public class BraneTia_GiftList : BraneTiaEntityBase
    {
        /// <summary>
        /// 兑换单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 兑换批次
        /// </summary>
        public string BatchCode { get; set; }
        /// <summary>
        /// 三级分类
        /// </summary>
        public string GiftID { get; set; }
        /// <summary>
        /// 礼品类型
        /// </summary>
        public byte GiftType { get; set; }
        /// <summary>
        /// 礼品码
        /// </summary>
        public string GiftCode { get; set; }
        /// <summary>
        /// 礼品名称
        /// </summary>
        public string GiftName { get; set; }
        /// <summary>
        /// 消耗积分
        /// </summary>
        public decimal GiftPoint { get; set; }
        /// <summary>
        /// 兑换数量
        /// </summary>
        public decimal ExcNum { get; set; }
        /// <summary>
        /// 加盟商ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
    }
    /// <summary>
    /// Display form of a gift line, adding the category image.
    /// </summary>
    public class GiftListShow
    {
        public string Id { get; set; }
        /// <summary>
        /// 兑换单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 兑换批次
        /// </summary>
        public string BatchCode { get; set; }
        /// <summary>
        /// 三级分类
        /// </summary>
        public string GiftID { get; set; }
        /// <summary>
        /// 礼品类型
        /// </summary>
        public byte GiftType { get; set; }
        /// <summary>
        /// 礼品码
        /// </summary>
        public string GiftCode { get; set; }
        /// <summary>
        /// 礼品名称
        /// </summary>
        public string GiftName { get; set; }
        /// <summary>
        /// 消耗积分
        /// </summary>
        public decimal GiftPoint { get; set; }
        /// <summary>
        /// 兑换数量
        /// </summary>
        public decimal ExcNum { get; set; }
        /// <summary>
        /// 加盟商ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
        /// <summary>
        /// 三级分类图片
        /// </summary>
        public string Images { get; set; }
    }
    /// <summary>
    /// Temporary gift line without batch or shop; rows here are staged before final gift list rows
    /// are written.
    /// </summary>
    public class BraneTia_GiftLists_tem : BraneTiaEntityBase
    {
        /// <summary>
        /// 兑换单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 三级分类
        /// </summary>
        public string GiftID { get; set; }
        /// <summary>
        /// 礼品类型
        /// </summary>
        public byte GiftType { get; set; }
        /// <summary>
        /// 礼品码
        /// </summary>
        public string GiftCode { get; set; }
        /// <summary>
        /// 礼品名称
        /// </summary>
        public string GiftName { get; set; }
        /// <summary>
        /// 消耗积分
        /// </summary>
        public decimal GiftPoint { get; set; }
        /// <summary>
        /// 兑换数量
        /// </summary>
        public decimal ExcNum { get; set; }
        /// <summary>
        /// 加盟商ID
        /// </summary>
        public int CompID { get; set; }
    }
}
