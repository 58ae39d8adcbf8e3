/*
 * Maps SMSMsgTemplate to table tbl_sms_msg_template and makes Id the primary key.
 */
namespace Luck.Garvetra.Domain.Mapping
{
    public class SMSMsgTemplateMapping : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<Entities.SMSMsgTemplate>
    {
        public SMSMsgTemplateMapping()
        {
            ToTable("tbl_sms_msg_template");
            HasKey(l => l.Id);
        }
    }
}
