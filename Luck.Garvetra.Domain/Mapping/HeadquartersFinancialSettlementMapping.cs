/*
 * Maps HeadquartersFinancialSettlement to tbl_headquarters_financial_settlement with Id as primary
 * key and CompID as a required, non-nullable column.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class HeadquartersFinancialSettlementMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.HeadquartersFinancialSettlement>
    {
        #region 构造函数

        public HeadquartersFinancialSettlementMapping()
        {
            ToTable("tbl_headquarters_financial_settlement");
            HasKey(l => l.Id);
            Property(l => l.CompID).IsRequired();
        }

        #endregion
    }
}
