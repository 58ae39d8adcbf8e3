namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 供应商
    /// </summary>
    public class JJK_SupplierInfo
    {
        /// <summary>
        /// id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 供应商地址
        /// </summary>
        public string SupplierAddress { get; set; }
        /// <summary>
        /// 供应商联系人
        /// </summary>
        public string SupplierLink { get; set; }
        /// <summary>
        /// 供应商电话
        /// </summary>
        public string SupplierTelephone { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否已经删除
        /// </summary>
        public byte IsDelete { get; set; }
        /// <summary>
        /// 公司id
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 职员编号
        /// </summary>
        public string MasterID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 职员名称
        /// </summary>
        public string MasterName { get; set; }
        /// <summary>
        /// 数据来源
        /// </summary>
        public string OnlineUserKey { get; set; }
    }
}
