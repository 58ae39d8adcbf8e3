using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 会员升级规则类
    /// </summary>
    public class UpgradeRulesDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 升级条件类型
        /// </summary>
        public int UpLevelType { get; set; }
        /// <summary>
        /// 升级条件-值
        /// </summary>
        public decimal UpLevelNum { get; set; }
        /// <summary>
        /// 升级等级ID
        /// </summary>
        public string UpLevelID { get; set; }
        /// <summary>
        /// 是否降级[0否1是]
        /// </summary>
        public int UpLevelDown { get; set; }

    }

    /// <summary>
    /// 会员等级类
    /// </summary>
    public class LevelOptionItem
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 卡等级名称
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// 是否默认等级
        /// </summary>
        public int IsDefault { get; set; }
        /// <summary>
        /// 工本费
        /// </summary>
        public decimal SaleMoney { get; set; }
        /// <summary>
        /// 升级条件
        /// </summary>
        public decimal StartValue { get; set; }
        /// <summary>
        /// 等级标识
        /// </summary>
        public string LevelIdentifying { get; set; }

    }
}
