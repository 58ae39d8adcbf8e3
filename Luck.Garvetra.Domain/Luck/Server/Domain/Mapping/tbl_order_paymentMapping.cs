/*
 * Maps OrderPayment to tbl_order_payment with a composite key of Id then CreateTime, so a key
 * lookup such as Find needs both values in that order.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class tbl_order_paymentMapping : EntityTypeConfiguration<OrderPayment>
    {
        public tbl_order_paymentMapping()
        {
            ToTable("tbl_order_payment");
            HasKey(l => new { l.Id, l.CreateTime });
        }
    }
}
