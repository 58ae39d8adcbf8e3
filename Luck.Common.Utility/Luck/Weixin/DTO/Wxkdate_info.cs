namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 卡券有效期（type 为 DATE_TYPE_FIX_TIME_RANGE 或 DATE_TYPE_FIX_TERM）
    /// </summary>
    public class Wxkdate_info
    {
        public string type { get; set; }
        public int begin_timestamp { get; set; }
        public int end_timestamp { get; set; }
    }
}
