namespace Luck.Utils.Printer
{
    /// <summary>Ticket sizes: an equipment TicketSize of 0 is 58 mm paper, printed 32 characters wide; 80 mm paper is 46 wide.</summary>
    public static class LuckPrinterSize
    {
        public const int LuckPageSize58 = 0;
        public const int SunmiPageSize58 = 32;
        public const int SunmiPageSize80 = 46;
    }
}
