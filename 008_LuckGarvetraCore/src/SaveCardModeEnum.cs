namespace Luck.Garvetra.Core
{
    /// <summary>MemCard.State values the card actions compare: 1 locked (reported lost), 9 not activated.</summary>
    public static class SaveCardModeEnum
    {
        public const int _挂失 = 1;
        public const int _未激活 = 9;
    }
}
