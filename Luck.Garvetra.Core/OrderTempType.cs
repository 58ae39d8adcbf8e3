namespace Luck.Garvetra.Core
{
    /// <summary>The temp-order types SaveOrderTemp treats apart, as OrderTypeEnum numbers them: 11 top-up, 14 appointment payment.</summary>
    public enum OrderTempType
    {
        TopupOrder = 11,
        AppointmentTimeCardOrder = 14
    }
}
