/*
 * Maps WxMallConsigneeAddress to wx_mall_consignee_address with Id as primary key. Only CompID is
 * marked required.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Mapping
{
    public class WxMallConsigneeAddressMapping : EntityTypeConfiguration<WxMallConsigneeAddress>
    {

        public WxMallConsigneeAddressMapping()
        {
            this.ToTable("wx_mall_consignee_address");
            this.HasKey(f=>f.Id);
            this.Property(f => f.CompID).IsRequired(); 
        }

    }
}
