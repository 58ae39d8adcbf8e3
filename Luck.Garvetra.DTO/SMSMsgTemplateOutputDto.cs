/*
 * An SMS template as returned to callers. Its flags IsAble, State and IsSys are ints, and so are
 * TempType and TempCode.
 */
namespace Luck.Garvetra.DTO
{
    public class SMSMsgTemplateOutputDto
    {
        public string Id { get; set; }
        public string TempName { get; set; }
        public string TempKey { get; set; }
        public int TempCode { get; set; }
        public int TempType { get; set; }
        public string TempContent { get; set; }
        public int IsAble { get; set; }
        /// <summary>
        /// CreateTime is a long, not a DateTime, unlike the filter's BeginTime and EndTime.
        /// </summary>
        public long CreateTime { get; set; }
        public string TempModel { get; set; }

        public int State { get; set; }

        /// <summary>
        /// 是否系统模版 0：不是 1：是
        /// </summary>
        public int IsSys { get; set; }

        public string Reason { get; set; }
    }
}
