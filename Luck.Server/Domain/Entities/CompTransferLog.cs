/*
 * Records a company, identified by CompID, moving from OldDBServerID to NewDBServerID. Separate
 * operator and time fields hold the transfer and the withdrawal, alongside VersionType and
 * SystemType codes.
 */
namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    using System;
    /// <summary>
    /// vip服务器转移数据库记录
    /// </summary>
    public class CompTransferLog
    {
        /// <summary>
        /// 编号 (自增长主键)
        /// </summary>
        public int ID { get; set; }

        public int CompID { get; set; }

        /// <summary>
        /// Type and State are bare ints with no enum here, so this class does not constrain their
        /// values.
        /// </summary>
        public int Type { get; set; }

        public int State { get; set; }

        public int OldDBServerID { get; set; }

        public int NewDBServerID { get; set; }

        public int TransferOperatorID { get; set; }

        public int TransferOperatorName { get; set; }

        public int WithdrawOperatorID { get; set; }

        public int WithdrawOperatorName { get; set; }

        public int TransferTime { get; set; }

        public int WithdrawTime { get; set; }

        public int VersionType { get; set; }

        public int SystemType { get; set; }

        public string Remark { get; set; }
    }
}
