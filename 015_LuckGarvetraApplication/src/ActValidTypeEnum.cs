namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ValidType of an activity: 4 the member's birthday (the valid type the activity checks treat as the birthday one).
    /// </summary>
    public enum ActValidTypeEnum
    {
        DateRangeBirthday = 4
    }
}
