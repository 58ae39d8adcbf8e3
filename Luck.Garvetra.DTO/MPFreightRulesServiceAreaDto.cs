using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 运费规则详情
    /// </summary>
    public class MPFreightRulesServiceAreaDto
    {
        /// <summary>
        /// Entries at the same position in index, City and freight describe one area rule.
        /// </summary>
        public List<int> index { get; set; }
        /// <summary>
        /// Each inner list holds the cities for one rule.
        /// </summary>
        public List<List<CityItemItem>> City { get; set; }
        public List<FreightItem> freight { get; set; }
    }

    /// <summary>
    /// 城市数据项
    /// </summary>
    public class CityItemItem
    {
        /// <summary>
        /// The id and tid are strings.
        /// </summary>
        public string id { get; set; }
        public string tid { get; set; }
    }

    /// <summary>
    /// Charge is FirstPrice for the first FirstNumber items, then ExtensionPrice for each further
    /// ExtensionNumber items. All four values are ints.
    /// </summary>
    public class FreightItem
    {
        /// <summary>
        /// 第一件
        /// </summary>
        public int FirstNumber { get; set; }
        /// <summary>
        /// 价
        /// </summary>
        public int FirstPrice { get; set; }
        /// <summary>
        /// 后续件
        /// </summary>
        public int ExtensionNumber { get; set; }
        /// <summary>
        /// 价
        /// </summary>
        public int ExtensionPrice { get; set; }
    }
}
