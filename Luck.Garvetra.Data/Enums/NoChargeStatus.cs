namespace Luck.Garvetra.Data.Enums
{
    /// <summary>OrderVenueDetail.NoCharge: 1 a line not billed by time.</summary>
    public enum NoChargeStatus
    {
        YesService = 1
    }
}
