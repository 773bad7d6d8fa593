using System.Diagnostics;

namespace Atom.Core
{
    public static class UrlHelpers
    {
        /// <summary>
        /// Opens a web or mail link with the program the system associates with it.
        /// </summary>
        public static void OpenUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return;
            using var process = Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
