namespace Luck.Garvetra.Application
{
    /// <summary>ValidType of an activity: 4 the member's birthday (ActValidTypeEnum).</summary>
    public enum ActivityValidTypeEnum
    {
        生日月 = 4
    }
}
