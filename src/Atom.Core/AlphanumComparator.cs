/*
 * Walks both strings with separate indices. Where both sit on a digit, each whole digit run is
 * read and compared as a number; anywhere else, single characters are compared case-insensitively
 * in the current culture.
 */
using System.Collections;

namespace Atom.Core
{
    /// <summary>
    /// Natural order of texts: digit runs compare by value, so "Car 9" comes before "Car 10".
    /// </summary>
    public class AlphanumComparator : IComparer<string>, IComparer
    {
        public int Compare(object x, object y) => Compare(x?.ToString(), y?.ToString());

        public int Compare(string x, string y)
        {
            // A null sorts before any string, and two nulls are equal.
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Leading zeros are dropped, so "07" equals "7". After that the shorter run is
                    // the smaller number ("9" against "10" gives -1), which needs no parsing and
                    // cannot overflow on long runs.
                    string a = x.Substring(si, i - si).TrimStart('0'), b = y.Substring(sj, j - sj).TrimStart('0');
                    int c = a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b);
                    if (c != 0)
                        return c;
                }
                else
                {
                    int c = string.Compare(x[i].ToString(), y[j].ToString(), StringComparison.CurrentCultureIgnoreCase);
                    if (c != 0)
                        return c;
                    i++;
                    j++;
                }
            }
            // Everything compared so far matched, so the string with text left over sorts after
            // the other: "Car" comes before "Car 2".
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
