/*
 * Entity Framework configuration that maps OilsOrderDetail to the tbl_order_oils_detail table,
 * with Id as the primary key and CompID marked as required.
 */
using Luck.Garvetra.Domain.Entities;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Garvetra.Domain.Mapping.Oils
{
    public class OilsOrderDetailMapping : EntityTypeConfiguration<OilsOrderDetail>
    {
        public OilsOrderDetailMapping()
        {
            this.ToTable("tbl_order_oils_detail");
            this.HasKey(l => l.Id);
            this.Property(l => l.CompID).IsRequired();
        }
    }
}
