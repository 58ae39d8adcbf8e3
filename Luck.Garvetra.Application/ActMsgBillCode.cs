namespace Luck.Garvetra.Application
{
    /// <summary>SMS template keys of the member activity notices, sent by name: HYGSSDTZ the card lock (loss) notice.</summary>
    public enum ActMsgBillCode
    {
        HYGSSDTZ
    }
}
