/*
 * Holds one deduction rule set for a project and shop, with day and count values, a Classify code
 * and a list of BaseKeyVal items.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class DeductionRuleSetDto
    {

        public string Id { get; set; }

        public string ProjectId { get; set; }

        public int DeductionsDay { get; set; }

        public int DeductionsCount { get; set; }

        public string ShopID { get; set; }

        public string ShopName { get; set; }

        public long CreateTime { get; set; }

        public int Classify { get; set; }

        /// <summary>
        /// Items is not initialised here, so it stays null until set.
        /// </summary>
        public List<BaseKeyVal> Items { get; set; }
    }
}
