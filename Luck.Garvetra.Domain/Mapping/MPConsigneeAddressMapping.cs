/*
 * Maps the MPConsigneeAddress entity to table mp_consignee_address, with the mp_ prefix, keyed by
 * Id.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MPConsigneeAddressMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MPConsigneeAddress>
    {
        public MPConsigneeAddressMapping()
        {
            ToTable("mp_consignee_address");
            HasKey(l => l.Id);
        }
    }
}
