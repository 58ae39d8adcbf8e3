namespace Luck.Garvetra.Application
{
    /// <summary>State of a member card: 0 normal (1 lost, 2 cancelled, 3 disabled).</summary>
    public enum EnumGeneral
    {
        Normal = 0
    }
}
