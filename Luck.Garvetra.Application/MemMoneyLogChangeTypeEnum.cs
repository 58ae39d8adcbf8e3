namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ChangeType of a balance log: 6 the balance an activity gives.
    /// </summary>
    public enum MemMoneyLogChangeTypeEnum
    {
        赠送红利 = 6
    }
}
