using System.Collections.Generic;
using System.Linq;

namespace Luck.Common.Utility
{
    public static class ListHelper
    {
        /// <summary>The items of the first list that the second also holds, in the first list's order.</summary>
        public static List<T> IntersectWith<T>(this List<T> first, List<T> second)
        {
            var keep = new HashSet<T>(second ?? new List<T>());
            return (first ?? new List<T>()).Where(keep.Contains).ToList();
        }
    }
}
