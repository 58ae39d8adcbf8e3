namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 服务器数据库表
    /// </summary>
    public class DBServer_BraneTia
    {
       
        /// <summary>
        /// Same layout as DBServer but with no IsCustomized field and an int DbStatus.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 服务器名称/IP地
        /// </summary>
        public string ServerName { get; set; }

        /// <summary>
        /// 内网连接字符串
        /// </summary>
        public string DBInfo { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 外网连接字符串
        /// </summary>
        public string DBInfoOutside { get; set; }

        /// <summary>
        /// 权重
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 僵尸表存储服务器内网连接字符串
        /// </summary>
        public string DeadDBInfo { get; set; }

        /// <summary>
        /// 快照库存储服务器内网连接字符串
        /// </summary>
        public string SnapshotDBInfo { get; set; }

        /// <summary>
        /// 用户操作日志数据库内网连接字符串
        /// </summary>
        public string UserLogDBInfo { get; set; }

        /// <summary>
        /// 数据库状态
        /// </summary>
        public int DbStatus { get; set; }

        /// <summary>
        /// 用户操作日志表名
        /// </summary>
        public string UserLogTable { get; set; }

        /// <summary>
        /// 用户操作日志历史表名
        /// </summary>
        public string UserLogHisTable { get; set; }

        /// <summary>
        /// 僵尸表存储服务器外网连接字符串
        /// </summary>
        public string DeadDBInfoOutSide { get; set; }

        /// <summary>
        /// 快照库存储服务器外网连接字符串
        /// </summary>
        public string SnapshotDBInfoOutSide { get; set; }

        /// <summary>
        /// 用户操作日志数据库外网连接字符串
        /// </summary>
        public string UserLogDBInfoOutSide { get; set; }

    }
}
