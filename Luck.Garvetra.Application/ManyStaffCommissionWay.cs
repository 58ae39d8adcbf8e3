namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ManyStaffCommissionWay of the settings: 1 several staff share one commission evenly.
    /// </summary>
    public enum ManyStaffCommissionWay
    {
        Average = 1
    }
}
