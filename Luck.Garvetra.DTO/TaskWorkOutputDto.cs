/*
 * One task as listed: its user and shop names, CreateTime and FinishTime as longs, its int state,
 * a download address, and error text with an error file path.
 */
namespace Luck.Garvetra.DTO
{
    public class TaskWorkOutputDto
    {
        public string Id { get; set; }
        public string TaskName { get; set; }
        public string DownloadAddress { get; set; }
        public string UserName { get; set; }
        public string ShopName { get; set; }
        public long CreateTime { get; set; }
        public long FinishTime { get; set; }
        public int TaskState { get; set; }
        public string ErrorInfo { get; set; }
        public string ErrorPath { get; set; }
    }
}
