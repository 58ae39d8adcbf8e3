/*
 * Logs a template jump: the template, the action and a long creation time.
 */
using Luck.Common.Core;
using System;

namespace Luck.Server.Domain.Entities
{
    public class WxTemplateJumpLog : EntityBase<string>
    {
        public string Template { get; set; }

        public string Action { get; set; }

        public long CreateTime { get; set; }
    }
}
