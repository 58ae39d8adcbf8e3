namespace Luck.Garvetra.Core
{
    /// <summary>MemCard.State values the card actions compare: 1 locked (reported lost), 9 not activated.</summary>
    public enum SaveCardModeEnum
    {
        _挂失 = 1,
        _未激活 = 9
    }
}
