namespace Luck.Utils.Printer
{
    /// <summary>
    /// Type of a venue consume order as the venue ticket reads it: 0 a normal order (the plain
    /// builder compares with 0), 1 an order still resting (added to, paid in part).
    /// </summary>
    public enum eConsumeOrderType
    {
        Normal = 0,
        Resting = 1,
        append = 1
    }
}
