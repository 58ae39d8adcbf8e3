/*
 * Carries one stored evaluation for display: the text, three integer scores, image data as one
 * string, and the reviewer's member id, card name and avatar.
 */
namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 评价
    /// </summary>
    public class MPEvaluateLogDto
    {
        public string Id { get; set; }
        public string Content { get; set; }
        public int OverallScore { get; set; }
        public int ServiceAttitude { get; set; }
        public int LogisticsService { get; set; }
        public long CreateTime { get; set; }
        public string EvaluateImgs { get; set; }
        public string MemID { get; set; }
        public string CardName { get; set; }
        public string Avatar { get; set; }
    }
}
