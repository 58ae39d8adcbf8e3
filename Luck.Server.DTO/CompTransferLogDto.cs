using System;

namespace Luck.Server.DTO
{
    /// <summary>
    /// 添加，修改店铺备份以及还原记录接口输入的Dto
    /// </summary>
    public class CompTransferLogDto
    {
        /// <summary>
        /// One backup or restore record. Type picks the operation. State moves through 0, 1 and 2,
        /// then ends at 3 on success or 9 on failure.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 店铺ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 操作类型(0备份，1还原）
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        ///操作状态(0准备备份还原，1正在进行备份还原，2进入下一步处理,3,备份还原成功，9备份还原失败）
        /// </summary>
        public int State { get; set; }
        /// <summary>
        /// 老的服务器ID
        /// </summary>
        public int OldDBServerID { get; set; }
        /// <summary>
        /// 新的服务器ID
        /// </summary>
        public int NewDBServerID { get; set; }
        /// <summary>
        /// 备份操作人ID
        /// </summary>
        public int TransferOperatorID { get; set; }
        /// <summary>
        /// 备份操作人名称
        /// </summary>
        public string TransferOperatorName { get; set; }
        /// <summary>
        /// 还原操作人ID
        /// </summary>
        public int WithdrawOperatorID { get; set; }
        /// <summary>
        /// 还原操作人名称
        /// </summary>
        public string WithdrawOperatorName { get; set; }
        /// <summary>
        /// 备份操作时间
        /// </summary>
        public long TransferTime { get; set; }
        /// <summary>
        /// 还原操作时间
        /// </summary>
        public long WithdrawTime { get; set; }
        /// <summary>
        /// 版本类型:0 新版小程序，1手机端小程序
        /// </summary>
        public int VersionType { get; set; }
        /// <summary>
        /// 对应的本系统类型（0悟空浏览器 1V8手机端 2 V8电脑端 3V9收银台 4商城小程序 5配置工具 6注册中心网页版 7注册中心小程序端 8每币钱包【废弃】 9IM531聊天端  10指派系统手机端   11指派系统电脑端  12积分商城小程序 13销售小程序 14微店系统小程序 15 IM531系统小程序 16 鹿药 17 扣扣领）
        /// </summary>
        public int SystemType { get; set; }
        /// <summary>
        /// CompTransferDBDto extends this class, so any field added here reaches that type too.
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// 店铺转移数据库用对象
    /// </summary>
    public class CompTransferDBDto : CompTransferLogDto
    {
        /// <summary>
        /// 老的链接串
        /// </summary>
        public string OldDbInfo { get; set; }
        /// <summary>
        /// Each connection string here has an Outside twin for the outer network, as on CompInfo.
        /// </summary>
        public string OldDbInfoOutside { get; set; }

        /// <summary>
        /// 镜像库连接信息
        /// </summary>
        public string SnapshotDBInfo { get; set; }
        /// <summary>
        /// 镜像库连接信息(外网)
        /// </summary>
        public string SnapshotDBInfoOutSide { get; set; }
        /// <summary>
        /// 新的链接串
        /// </summary>
        public string NewDbInfo { get; set; }
        /// <summary>
        /// The servers for the old and new strings are named by OldDBServerID and NewDBServerID in
        /// the base class.
        /// </summary>
        public string NewDbInfoOutside { get; set; }
    }
}
