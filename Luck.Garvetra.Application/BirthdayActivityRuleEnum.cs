namespace Luck.Garvetra.Application
{
    /// <summary>BirthdayActivityRule of the consume settings: 1 every birthday activity that matches is given.</summary>
    public enum BirthdayActivityRuleEnum
    {
        多个生日活动条件同时满足规则 = 1
    }
}
