namespace Luck.Garvetra.Domain.Entities
{
    public class WxArticleCategory : GarvetraCreateEntityBase
    {
        public string Description { get; set; }
        public string Image { get; set; }
        public int IsShow { get; set; }
        public int Sort { get; set; }
        public string Title { get; set; }
    }
}
