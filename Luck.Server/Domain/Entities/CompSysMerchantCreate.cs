/*
 * Stores one creation request. CreateData is an unparsed string and CreateTime a long, so callers
 * must parse or convert them.
 */
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 生成新大陆收款龙小程序
    /// </summary>
    public class CompSysMerchantCreate 
    {
       public int Id { get; set; }
		public string Msgid { get; set; }
		public string CompCode { get; set; }
		public string IndustryName { get; set; }
		public string DeviceSN { get; set; }
		public string CreateData { get; set; }
		public long CreateTime { get; set; }
		public string MerchantShopNum { get; set; }
    }
}
