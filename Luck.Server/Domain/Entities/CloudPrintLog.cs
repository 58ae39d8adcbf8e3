/*
 * Records one cloud-print exchange: the printer and its serial, the data pushed, the reply text
 * and a numeric creation time.
 */
using Luck.Common.Core;
using System;

namespace Luck.Server.Domain.Entities
{
    public class CloudPrintLog : EntityBase<string>
    {
        public string Printer { get; set; }

        public string SN { get; set; }

        public string PrinterPushData { get; set; }

        public string ResultData { get; set; }

        public Int64 CreateTime { get; set; }
    }
}
