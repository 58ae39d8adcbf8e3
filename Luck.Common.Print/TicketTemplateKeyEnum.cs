namespace Luck.Common.Print
{
    /// <summary>
    /// Keys of ticket template fields, compared by name with TicketField.key.
    /// </summary>
    public enum TicketTemplateKeyEnum
    {
        Remark
    }
}
