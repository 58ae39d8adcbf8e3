/*
 * Points the Express entity at the sys_express table and keys it on Id; other columns are left to
 * EF here.
 */
using System.Data.Entity.ModelConfiguration;
using Luck.Server.Domain.Entities;

namespace Luck.Server.Domain.Mapping
{
    public class ExpressMapping : EntityTypeConfiguration<Express>
    {
        public ExpressMapping()
        {
            this.ToTable("sys_express");
            this.HasKey(l => l.Id);
        }
    }
}
