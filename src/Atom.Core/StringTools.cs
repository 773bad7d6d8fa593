using System.Text;

namespace Atom.Core
{
    public static class StringTools
    {
        static StringTools()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// Windows-1252, the encoding of the text files written by the Windows tools.
        /// </summary>
        public static Encoding DefaultWindowsEncoding => Encoding.GetEncoding(1252);

        /// <summary>
        /// Compares the first <paramref name="digits"/> numbers of two dotted versions: true when
        /// version is greater than or equal to reference.
        /// </summary>
        public static bool IsVersionGreaterOrEqual(string version, string reference, int digits)
        {
            int[] v = ParseVersion(version, digits), r = ParseVersion(reference, digits);
            for (int i = 0; i < digits; i++)
            {
                if (v[i] != r[i])
                    return v[i] > r[i];
            }
            return true;
        }

        /// <summary>
        /// The first <paramref name="digits"/> numbers of a dotted version, e.g. "3.2.1".
        /// </summary>
        public static string GetSimplifiedVersionString(string version, int digits)
        {
            return string.Join(".", ParseVersion(version, digits));
        }

        private static int[] ParseVersion(string version, int digits)
        {
            var result = new int[digits];
            string[] parts = (version ?? string.Empty).Split('.');
            for (int i = 0; i < digits && i < parts.Length; i++)
            {
                int.TryParse(new string(parts[i].TakeWhile(char.IsDigit).ToArray()), out result[i]);
            }
            return result;
        }
    }
}
