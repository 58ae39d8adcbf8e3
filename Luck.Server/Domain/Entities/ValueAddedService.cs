/*
 * ValueAddedService is a priced service with an agent price, state, default flag and product list.
 * ValueServiceLog records one service grant per company, with a pass date, a permanence flag and a
 * type.
 */
using Luck.Common.Core;
using System;

namespace Luck.Server.Domain.Entities
{
    public class ValueAddedService : EntityBase
    {
        public string ServiceName { get; set; }
        public decimal Price { get; set; }
        public decimal AgentPrice { get; set; }
        public byte State { get; set; }
        public byte Default { get; set; }
        public string Products { get; set; }
    }
    public class ValueServiceLog : EntityBase
    {
        public int ServiceId { get; set; }
        /// <summary>
        /// PassDate and CreateTime are strings, so comparing them needs a parse.
        /// </summary>
        public string PassDate { get; set; }
        public string ServiceName { get; set; }
        public int CompId { get; set; }
        public string CreateTime { get; set; }
        public byte IsPermanent { get; set; }
        public byte Type { get; set; }

        //设备ID
        public string AgentId { get; set; }
    }
}
