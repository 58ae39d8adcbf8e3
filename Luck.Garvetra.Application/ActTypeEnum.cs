namespace Luck.Garvetra.Application
{
    /// <summary>ActType of an activity: 1 consumption, 2 top-up (the mall's top-up activities are ActType 2), 5 oil.</summary>
    public enum ActTypeEnum
    {
        消费 = 1,
        充值 = 2,
        油品 = 5
    }
}
