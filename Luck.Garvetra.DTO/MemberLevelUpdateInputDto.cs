/*
 * Holds two small requests: assigning a level to one member by MemID and LevelID, and replacing a
 * level's class discount rules, given as one string.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 更新会员等级
    /// </summary>
    public class MemberLevelUpdateInputDto
    {
        public string MemID { get; set; }
        public string LevelID { get; set; }
    }


    public class UpdateClassDiscountRulesInputDto
    {
        /// <summary>
        /// 等级Id
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 分类折扣规则
        /// </summary>
        public string ClassDiscountRules { get; set; }
    }
}
