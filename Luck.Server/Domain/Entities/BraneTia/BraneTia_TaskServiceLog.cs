namespace Luck.Server.Domain.Entities.BraneTia
{
    //TaskType 报表任务类型
    //1 单据记录表
    //2 储值卡记录
    //3 积分卡记录
    //4 会员记录表
    //5 员工记录表

    //TaskState 任务状态
    //0 任务创建
    //1 任务进行
    //2 任务完成-存在
    //3 任务完成-不存在数据
    //4 任务异常 

    //ReportType 报表类型 1、常规报表 2、明细分析报表
    //0 常规报表 合并导出到一个excel中
    //1 明细分析报表 数据较大情况下，导出csv文件（非可视化文件）
    //IsExportDetail 是否导出明细 0否 1是

    public class BraneTia_TaskServiceLog
    {
        //对应任务文件名称，即对应文件数据库表Id
        public string Id { get; set; }

        //任务类型
        public int TaskType { get; set; }

        //任务名称
        public string TaskName { get; set; }

        //任务企业
        public int CompID { get; set; }

        //任务展示文件目录名称
        public string DirPath { get; set; }

        //报表类型
        public int ReportType { get; set; }

        //是否导出明细
        public int IsExportDetail { get; set; }

        //主脚本
        public string OperationScript { get; set; }

        //子脚本
        public string OperationScriptSub { get; set; }

        //主报表列
        public string MainCloumns { get; set; }

        //子报表列
        public string ChildCloumns { get; set; }

        //任务状态
        public int TaskState { get; set; }

        //下载地址
        public string DownloadAddress { get; set; }

        //操作人编号
        public string MasterID { get; set; }

        //操作人名称
        public string MasterName { get; set; }

        //操作门店编号
        public string ShopID { get; set; }

        //操作门店名称
        public string ShopName { get; set; }

        //任务开始时间
        public long CreateTime { get; set; }

        //任务完成
        public long FinishTime { get; set; }
    }

    /// <summary>
    /// Snapshot of the member and operator fields that are copied into log rows. It has the same
    /// names as the trailing fields of BraneTia_PointLog.
    /// </summary>
    public class RedundantFieldsInfo 
    {
        //任务会员卡号
        public string CardID { get; set; }

        //任务会员姓名
        public string CardName { get; set; }

        //会员当前等级编号
        public string LevelID { get; set; }

        //会员等级名称
        public string LevelName { get; set; }

        //会员创建日期
        public long MemCreateTime { get; set; }

        //会员开卡门店
        public string MemShopID { get; set; }

        //会员门店名称
        public string MemShopName { get; set; }

        //操作门店名称
        public string ShopName { get; set; }

        //操作人名称
        public string MasterName { get; set; }
    }
}
