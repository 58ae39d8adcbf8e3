namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;
    /// <summary>
    /// 第三方设置
    /// </summary>
    public class OpenSetting : EntityBase
    {

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 内部标记
        /// </summary>
        public string CompCodeOrDomain { get; set; }

        /// <summary>
        /// 域名
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// 密钥字符串
        /// </summary>
        public string InterfaceKey { get; set; }

        /// <summary>
        /// 权限隔离号
        /// </summary>
        public short grantCode { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remarks { get; set; }

        /// <summary>
        /// 系统号
        /// </summary>
        public string systemNum { get; set; }



    }
}
