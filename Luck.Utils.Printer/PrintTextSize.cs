namespace Luck.Utils.Printer
{
    /// <summary>
    /// Font sizes of the ticket template's detail columns.
    /// </summary>
    public static class PrintTextSize
    {
        /// <summary>
        /// The largest size printed in the normal font (the template's size 9); a column set
        /// larger prints double, as the other builders test with "> 9".
        /// </summary>
        public const int Size26 = 9;
    }
}
