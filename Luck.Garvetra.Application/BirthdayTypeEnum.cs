namespace Luck.Garvetra.Application
{
    /// <summary>
    /// BirthdayType of a member: 0 solar, 1 lunar.
    /// </summary>
    public enum BirthdayTypeEnum
    {
        LunarBirthday = 1
    }
}
