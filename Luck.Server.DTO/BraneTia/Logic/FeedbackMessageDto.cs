/*
 * Two shapes of a feedback reply message, where the output form is the input form plus ID and the
 * remaining fields match one to one.
 */
using System;

namespace BraneTia.Logic
{
    public class FeedbackMessageDto
    {
        public int FID { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
        public int KeFuID { get; set; }
        public string KeFuName { get; set; }
        public DateTime ReplyTime { get; set; }
    }

    public class FeedbackMessageOutputDto
    {
        /// <summary>
        /// ID is the only member FeedbackMessageDto lacks; FID is present in both and is a separate
        /// value.
        /// </summary>
        public int ID { get; set; }
        public int FID { get; set; }
        public string Message { get; set; }
        public int Type { get; set; }
        public int KeFuID { get; set; }
        public string KeFuName { get; set; }
        /// <summary>
        /// ReplyTime is a non-nullable DateTime, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime ReplyTime { get; set; }
    }
}
