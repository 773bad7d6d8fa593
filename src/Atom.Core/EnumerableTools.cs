namespace Atom.Core
{
    public static class EnumerableTools
    {
        /// <summary>
        /// True when the sequence is null or holds no element.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
