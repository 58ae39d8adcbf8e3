namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 只含公共字段的回复（如转发到客服）
    /// </summary>
    public class Send_Base : Send_Msg
    {
    }
}
