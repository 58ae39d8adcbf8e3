namespace Luck.Garvetra.Application
{
    /// <summary>
    /// A 1/0 setting: 1 on.
    /// </summary>
    public enum YesNoEnum
    {
        Yes = 1
    }
}
