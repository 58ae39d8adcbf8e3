namespace Luck.Garvetra.Application
{
    /// <summary>GiveType of a game reward line (tbl_marketing_game_detail), in the order of the prize's Is* switches: balance, points, coupon, gift.</summary>
    public enum GiveType
    {
        余额赠送 = 1,
        积分赠送 = 2,
        优惠券赠送 = 3,
        礼品赠送 = 4
    }
}
