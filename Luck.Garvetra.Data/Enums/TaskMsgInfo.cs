/*
 * Two fixed error messages shared as string constants.
 */
namespace Luck.Garvetra.Data.Enums
{
    public class TaskMsgInfo
    {
        public const string Error1 = "已存在进行中的任务，请等待完成";
        public const string Error2 = "正在进行数据处理，暂停消费";
    }
}
