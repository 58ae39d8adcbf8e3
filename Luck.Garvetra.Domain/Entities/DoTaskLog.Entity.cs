namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// Log row for one background export or stored-procedure task; TaskState moves from 0 to 1 on
    /// success or 2 on error, and FinishTime, DownloadAddress, ErrorInfo and ErrorPath are set only
    /// when the task ends.
    /// </summary>
    public partial class DoTaskLog: Luck.Common.Core.EntityBase<string>
    {
        /// <summary>
        /// 任务类型 1查询生成导出表 2调用存储过程
        /// </summary>
        public int TaskType { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }
        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 路径
        /// </summary>
        public string DirPath { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public int ReportType { get; set; }
        /// <summary>
        /// 是否汇总统计 1不汇总
        /// </summary>
        public  int IsExportDetail { get; set; }

        /// <summary>
        /// 执行脚本或存储过程名
        /// </summary>
        public string OperationScript { get; set; }

        /// <summary>
        /// 执行脚本或存储过程名（明细）
        /// </summary>
        public string OperationScriptSub { get; set; }


        /// <summary>
        /// SQL语句
        /// </summary>
        public string MainCloumns { get; set; }

        /// <summary>
        /// SQL语句（明细）
        /// </summary>
        public string ChildCloumns { get; set; }

        /// <summary>
        /// 为0表示处理中, 为1,表示处理完成, 为2表示处理出错
        /// </summary>
        public int TaskState { get; set; }
        /// <summary>
        /// 下载页面URL
        /// </summary>
        public string DownloadAddress { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string CreateUid { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 任务提交时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 任务完成时间
        /// </summary>
        public long FinishTime { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorInfo { get; set; }
        /// <summary>
        /// 错误下载的路径
        /// </summary>
        public string ErrorPath { get; set; }
    }
}
