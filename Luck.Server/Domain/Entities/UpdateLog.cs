/*
 * A release note entry with a version title, log text and DateTime creation time, plus its own int
 * ID.
 */
using System;
using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
    public class UpdateLog : EntityBase
    {
        public int ID { get; set; }
        public string VersionTitle { get; set; }
        public string LogContent { get; set; }
        public DateTime CreateTime { get; set; }
    }
}
