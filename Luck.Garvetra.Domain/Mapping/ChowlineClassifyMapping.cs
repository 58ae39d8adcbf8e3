/*
 * Maps the ChowlineClassify entity to table tbl_chowline_classify, using its Id property as the
 * primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class ChowlineClassifyMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.ChowlineClassify>
    {
        public ChowlineClassifyMapping()
        {
            ToTable("tbl_chowline_classify");
            HasKey(l => l.Id);
        }
    }
}
