using System.Collections.Generic;
using System.Linq;

namespace NortaZa.Helpers
{
    public static class EnumerableExtensions
    {
        /// <summary>The greatest value, or the type's default for an empty sequence.</summary>
        public static T MaxOrDefault<T>(this IEnumerable<T> source)
        {
            return source.DefaultIfEmpty().Max();
        }
    }
}
