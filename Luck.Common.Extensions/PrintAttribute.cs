using System;

namespace Luck.Common.Extensions
{
    /// <summary>
    /// Marks a ticket-content builder with the print action whose content it produces.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class PrintAttribute : Attribute
    {
        public PrintAttribute(PrintAction action)
        {
            Action = action;
        }

        /// <summary>
        /// The print action the marked builder serves.
        /// </summary>
        public PrintAction Action { get; }
    }
}
