namespace Luck.Utils.Printer
{
    /// <summary>Ticket sizes: an equipment TicketSize of 0 is 58 mm paper, printed 32 characters wide; 80 mm paper is 46 wide.</summary>
    public enum LuckPrinterSize
    {
        LuckPageSize58 = 0,
        SunmiPageSize58 = 32,
        SunmiPageSize80 = 46
    }
}
