namespace Atom.Core
{
    public static class ArrayHelper
    {
        /// <summary>
        /// True when both arrays are null, or have the same items in the same order.
        /// </summary>
        public static bool ArraysEqual<T>(this T[] a, T[] b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (a == null || b == null)
                return false;
            return a.SequenceEqual(b);
        }
    }
}
