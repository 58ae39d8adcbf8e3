namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of a self-service top-up's temporary order: card opening or card top-up on the
    /// merchant side.
    /// </summary>
    public enum SysSmsSource
    {
        自助充值B端_开卡 = 1,
        自助充值B端_会员卡充值 = 2
    }
}
