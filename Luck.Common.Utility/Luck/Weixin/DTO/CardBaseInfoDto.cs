namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 卡券基本信息（card/create 的 base_info）
    /// </summary>
    public class CardBaseInfoDto
    {
        public string logo_url { get; set; }
        public string code_type { get; set; }
        public string brand_name { get; set; }
        public string title { get; set; }
        public string color { get; set; }
        public string notice { get; set; }
        public string service_phone { get; set; }
        public string description { get; set; }
        /// <summary>
        /// date_info and sku start null; nothing in this class fills them.
        /// </summary>
        public Wxkdate_info date_info { get; set; }
        public Wxksku sku { get; set; }
        /// <summary>
        /// Being int, get_limit and use_limit cannot be left unset; an unassigned one reads 0.
        /// </summary>
        public int get_limit { get; set; }
        public int use_limit { get; set; }
        public bool use_custom_code { get; set; }
        public bool can_give_friend { get; set; }
        public string custom_url_name { get; set; }
        public string custom_url { get; set; }
        /// <summary>
        /// The custom_url and promotion_url fields each come as name, link and subtitle.
        /// </summary>
        public string custom_url_sub_title { get; set; }
        public string promotion_url_name { get; set; }
        public string promotion_url { get; set; }
        public string promotion_url_sub_title { get; set; }
    }
}
