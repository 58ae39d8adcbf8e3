/*
 * Input form of an SMS template, with the same fields as SMSMsgTemplateOutputDto except CreateTime
 * and TempModel.
 */
namespace Luck.Garvetra.DTO
{
    public class SMSMsgTemplateInputDto
    {
        public string Id { get; set; }
        public string TempName { get; set; }
        public string TempKey { get; set; }
        public int TempCode { get; set; }
        public int TempType { get; set; }
        public string TempContent { get; set; }
        public int IsAble { get; set; }
        public int State { get; set; }
        public int IsSys { get; set; }
        public string Reason { get; set; }
    }
}
