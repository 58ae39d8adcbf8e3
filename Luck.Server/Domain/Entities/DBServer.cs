namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 服务器数据库表
    /// </summary>
    public class DBServer
    {
        /// <summary>
        /// Each server stores separate internal and external connection strings for the main, dead,
        /// snapshot and log databases.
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
        /// 权重
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 外网连接字符串
        /// </summary>
        public string DBInfoOutside { get; set; }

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
        public byte DbStatus { get; set; }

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

        /// <summary>
        /// 是否定制服务器 0:非定制 1：定制
        /// </summary>
        public byte IsCustomized { get; set; }
    }
}
