namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Table record that carries only tenant and store scope besides the key from EntityBase.
    /// </summary>
    public class TablesInfo: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }
}
