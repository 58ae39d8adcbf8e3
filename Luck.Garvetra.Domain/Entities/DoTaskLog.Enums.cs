namespace Luck.Garvetra.Domain.Entities
{
    public partial class DoTaskLog
    {
        /// <summary>TaskType of a task row: 1 an export; 10 the batch goods delete, which carries the goods ids in MainCloumns.</summary>
        public enum TaskTypeEnum
        {
            Export = 1,
            ImportGoodsInfo = 10
        }

        /// <summary>TaskState of a task row: 1 waiting to run.</summary>
        public enum TaskStateEnum
        {
            Ready = 1
        }

        /// <summary>ReportType of a task row: 0 when the task belongs to no report.</summary>
        public enum ReportTypeEnum
        {
            关闭 = 0
        }
    }
}
