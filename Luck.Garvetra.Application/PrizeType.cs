namespace Luck.Garvetra.Application
{
    /// <summary>PrizeType of a game prize (tbl_marketing_game_prize): 1 thank you for playing, 2 a real prize.</summary>
    public enum PrizeType
    {
        谢谢参与 = 1,
        其他 = 2
    }
}
