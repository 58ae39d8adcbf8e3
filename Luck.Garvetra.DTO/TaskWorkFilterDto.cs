/*
 * Task search filter whose time bounds are nullable DateTime, while TaskState is a plain int that
 * defaults to 0.
 */
using System;

namespace Luck.Garvetra.DTO
{
    public class TaskWorkFilterDto
    {
        public string TaskName { get; set; }
        public DateTime? BeginTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int TaskState { get; set; }
        public string TaskType { get; set; }
    }
}
