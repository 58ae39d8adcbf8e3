using System.Collections.Generic;
using System.Linq;

namespace Luck.Common.Extensions
{
    /// <summary>
    /// Whether a list holds anything.
    /// </summary>
    public static class EnumerableExtension
    {
        public static bool IsNotEmpty<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }
    }
}
