namespace Luck.Garvetra.Enums
{
    /// <summary>A 1/0 flag: 1 yes.</summary>
    public enum EBool
    {
        否 = 0,
        是 = 1
    }
}
