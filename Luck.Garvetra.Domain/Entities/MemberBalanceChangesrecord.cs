/*
 * Holds one member balance change as plain settable properties with a string key from EntityBase,
 * and has no logic of its own.
 */
using System;
using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities
{
    public class MemberBalanceChangesRecord:EntityBase<string>
    {
        public string MemId { get; set; }
        public string VestInShop { get; set; }
        public string PayShop { get; set; }
        /// <summary>
        /// Uses decimal, so amounts keep exact base-10 fractions without binary floating-point
        /// rounding.
        /// </summary>
        public decimal Money { get; set; }
        public int MoneyInType { get; set; }
        public int AccountType { get; set; }
        public Int64 CreateTime { get; set; }
        public string BillCode { get; set; }
        public int CompID { get; set; }
    }
}
