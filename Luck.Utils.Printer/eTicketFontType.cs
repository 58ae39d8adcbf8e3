namespace Luck.Utils.Printer
{
    /// <summary>
    /// Font size of a ticket template field: Tag_N is the normal size (9); a larger size prints
    /// double, as in the plain builders.
    /// </summary>
    public enum eTicketFontType
    {
        Tag_N = 9
    }
}
