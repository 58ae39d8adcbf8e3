/*
 * Maps MpSignRule to table mp_sign_rule; Entity Framework identifies each row by its Id key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class MpSignRuleMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.MpSignRule>
    {
        public MpSignRuleMapping()
        {
            ToTable("mp_sign_rule");
            HasKey(l => l.Id);
        }
    }
}
