/*
 * Reports whether a sequence is non-null and has at least one item.
 */
using System.Collections.Generic;
using System.Linq;

namespace Atom.LibRecord.Utils
{
    public static class EnumerableExtensions
    {
        public static bool HasContent<T>(this IEnumerable<T> items) => items != null && items.Any();
    }
}
