namespace Luck.Garvetra.Application
{
    /// <summary>The 1/0 switches of activities and settings: 1 yes, 0 no.</summary>
    public enum IsYesEnum
    {
        否 = 0,
        是 = 1
    }
}
