namespace Luck.Garvetra.Application
{
    /// <summary>The 1/0 switches of limits and SMS templates: 1 yes.</summary>
    public enum EnumYesNoType
    {
        No = 0,
        Yes = 1
    }
}
