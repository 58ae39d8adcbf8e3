namespace Luck.Garvetra.Application
{
    /// <summary>
    /// OrderFlag of a restaurant order by where it was taken: 0 at the back office, 1 by a scanner
    /// at the cashier, 2 the mini program's shared table order (the collective order).
    /// </summary>
    public static class OrderSourceFlag
    {
        public const int SystemScanCode = 0;
        public const int SweepCode4InApp = 1;
        public const int MiniAppSetMeal = 2;
    }
}
