namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 操作员 of a company still on the old system's database ([Master] table, read by account).
    /// </summary>
    public class Master_BraneTia
    {
        public string Id { get; set; }
        public string MasterAccount { get; set; }
        public string ShopID { get; set; }
        public int State { get; set; }
        public int CompID { get; set; }
    }
}
