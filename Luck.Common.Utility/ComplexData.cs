/*
 * Carries a set of member and consumption figures as plain data with no logic of its own: two
 * string labels, three integer counts, a card money amount, a string-keyed dictionary of integer
 * counts and eleven lists of decimal amounts. Each collection is created empty by its field
 * initializer, so a new instance never returns null from these getters until a caller assigns null
 * through a setter. Setters swap the whole collection reference rather than copying entries, so
 * code still holding the previous list keeps seeing only that list. Nothing ties the lists
 * together; their lengths and order are left to whoever fills them.
 */
using System;
using System.Collections.Generic;

namespace Luck.Common.Utility
{
    public class ComplexData
    {
        public string sTimePeriod { get; set; }
        public string strMaster { get; set; }
        public Int32 NewMemCnt { get; set; }
        public decimal CardMoney { get; set; }

        /// <summary>
        /// Keys and counts come entirely from callers; calling Add with a key that already exists
        /// throws, while the indexer overwrites its count.
        /// </summary>
        private Dictionary<string, Int32> newMemLevel = new Dictionary<string, int>();

        public Dictionary<string, Int32> NewMemLevel
        {
            get { return newMemLevel; }
            set { newMemLevel = value; }
        }

        /// <summary>
        /// Starts empty rather than null, so callers can Add amounts straight away on a fresh
        /// instance; the same holds for every list below.
        /// </summary>
        private List<decimal> memPayMoney = new List<decimal>();

        public List<decimal> MemPayMoney
        {
            get { return memPayMoney; }
            set { memPayMoney = value; }
        }
        public Int32 NewMemPayNum { get; set; }


        private List<decimal> memPayCountMoney = new List<decimal>();

        public List<decimal> MemPayCountMoney
        {
            get { return memPayCountMoney; }
            set { memPayCountMoney = value; }
        }
        public Int32 SanKeOrderNum { get; set; }
        private List<decimal> sanKeConsumptionMoney = new List<decimal>();
        /// <summary>
        /// 散客
        /// </summary>
        public List<decimal> SanKeConsumptionMoney
        {
            get { return sanKeConsumptionMoney; }
            set { sanKeConsumptionMoney = value; }
        }

        private List<decimal> rapidConsumptionMoney = new List<decimal>();
        /// <summary>
        /// 快速消费金额
        /// </summary>
        public List<decimal> RapidConsumptionMoney
        {
            get { return rapidConsumptionMoney; }
            set { rapidConsumptionMoney = value; }
        }
        private List<decimal> productsConsumptionMoney = new List<decimal>();
        public List<decimal> ProductsConsumptionMoney
        {
            get { return productsConsumptionMoney; }
            set { productsConsumptionMoney = value; }
        }
        private List<decimal> ordinaryProductsConsumption = new List<decimal>();
        /// <summary>
        /// 标准商品消费金额
        /// </summary>
        public List<decimal> OrdinaryProductsConsumption
        {
            get { return ordinaryProductsConsumption; }
            set { ordinaryProductsConsumption = value; }
        }
        private List<decimal> serviceProductsConsumption = new List<decimal>();
        public List<decimal> ServiceProductsConsumption
        {
            get { return serviceProductsConsumption; }
            set { serviceProductsConsumption = value; }
        }
        private List<decimal> timingProductsConsumption = new List<decimal>();
        public List<decimal> TimingProductsConsumption
        {
            get { return timingProductsConsumption; }
            set { timingProductsConsumption = value; }
        }
        private List<decimal> meteringProductsConsumption = new List<decimal>();
        public List<decimal> MeteringProductsConsumption
        {
            get { return meteringProductsConsumption; }
            set { meteringProductsConsumption = value; }
        }
        private List<decimal> fITConsumption = new List<decimal>();
        public List<decimal> FITConsumption
        {
            get { return fITConsumption; }
            set { fITConsumption = value; }
        }
        private List<decimal> memConsumption = new List<decimal>();
        public List<decimal> MemConsumption
        {
            get { return memConsumption; }
            set { memConsumption = value; }
        }

        /// <summary>
        /// Field initializers run before this empty body, so every collection already exists when
        /// the constructor returns.
        /// </summary>
        public ComplexData()
        {

        }
    }
}
