namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// Email reminder view, a trimmed form of BraneTia_EmailInfo.
    /// </summary>
    public class EmailData
    {
        public string Id { get; set; }
        public string EmailPhoe { get; set; }
        public string EmailTitle { get; set; }
        public string EmailConcent { get; set; }
        public string Emailsendee { get; set; }
        public long EmailSendTime { get; set; }
    }
}
