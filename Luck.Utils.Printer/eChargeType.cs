namespace Luck.Utils.Printer
{
    /// <summary>
    /// IsLimit of a count line: 1 a limited number of times (the remaining count is printed),
    /// 0 unlimited.
    /// </summary>
    public enum eChargeType
    {
        NotTime = 0,
        HaveTime = 1
    }
}
