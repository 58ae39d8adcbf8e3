/*
 * One special time slot for venue pricing, with its type, weekdays, slot kind, start and end time
 * text, price and discount. Start and End turn the time text into integers that can be compared.
 */
using System;

namespace Luck.Garvetra.DTO.Venue
{
    public class SpecialTimeDto
    {
        public int Id { get; set; }
        /// <summary>
        /// 特殊时段类型（0：工作日；1：周末；2：节假日）
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 一周中的第几天
        /// 格式(1,2,3,4,5,6,7)
        /// </summary>
        public string Weeks { get; set; }
        /// <summary>
        /// 时段类型（0：普通时段；1：特殊时段；2、节假日；）
        /// </summary>
        public string Solt { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string EndTime { get; set; }
        public decimal Price { get; set; }
        public decimal Specials { get; set; }
        /// <summary>
        /// Start removes every colon from StartTime and parses the rest, so "09:30" gives 930 and
        /// "18:00" gives 1800, letting times compare as plain integers; a null StartTime throws.
        /// </summary>
        public int Start
        {
            get
            {
                int val = -1;
                if (int.TryParse(StartTime.Replace(":", ""), out val))
                {
                    return int.Parse(StartTime.Replace(":", ""));
                }
                return val;
            }
        }
        /// <summary>
        /// End applies the same rule to EndTime; "9:05" and "09:05" both give 905, but "09:30:00"
        /// gives 93000, so times written in different formats do not compare.
        /// </summary>
        public int End
        {
            get
            {
                int val = -1;
                if (int.TryParse(EndTime.Replace(":", ""), out val))
                {
                    return int.Parse(EndTime.Replace(":", ""));
                }
                return val;
            }
        }
    }
}
