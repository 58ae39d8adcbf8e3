/*
 * A tiered record with money, message texts and a list of items; each item holds a title, unit,
 * money, info text and a recommendation flag.
 */
using Luck.Common.Core;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO.Sys
{
    public class SmskillripetDto
    {
        public int Level { get; set; }
        public string MoneyTitle { get; set; }
        /// <summary>
        /// Money here, like Money and IsRecommend in each item, is a string, not a number or bool.
        /// </summary>
        public string Money { get; set; }
        public string Msg { get; set; }
        public string NumberMsg { get; set; }
        public List<SmskillripetItem> ActList { get; set; }
    }
    public class SmskillripetItem
    {
        public string IsRecommend { get; set; }
        public string Title { get; set; }
        public string Unit { get; set; }
        public string Money { get; set; }
        public string SmsInfo { get; set; }
    }
}
