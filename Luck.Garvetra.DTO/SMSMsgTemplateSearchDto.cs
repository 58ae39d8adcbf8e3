/*
 * Template filters and an enable toggle. TempType, IsAble and the time bounds are nullable, so an
 * omitted value stays null and can be told apart from 0. SMSMsgTemplateSetIsAbleDto uses a plain
 * int IsAble instead.
 */
using System;

namespace Luck.Garvetra.DTO
{
    public class SMSMsgTemplateSearchDto
    {
        public int? TempType { get; set; }
        public int? IsAble { get; set; }
    }

    public class SMSMsgTemplateFilterDto
    {
        public string TempName { get; set; }
        public string TempKey { get; set; }
        public int? TempType { get; set; }
        public int? IsAble { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
    }

    public class SMSMsgTemplateSetIsAbleDto
    {
        public string Id { get; set; }
        public int IsAble { get; set; }
    }

}
