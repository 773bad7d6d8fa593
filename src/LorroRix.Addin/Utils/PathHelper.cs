/*
 * Resolves the per-user folder used for config and logs, and loads images embedded as resources in
 * this assembly.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;

namespace LorroRix.Addin.Utils
{
    public static class PathHelper
    {
        public static string GetAppLocalPath()
        {
            // Config and logs live under the per-user local application data folder, e.g.
            // %LOCALAPPDATA%\Trackside\LorroRix.
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                $"Trackside\\LorroRix");
        }

        public static Image GetImage(string imageFileName)
        {
            try
            {
                var namespaceName = Assembly.GetExecutingAssembly().GetName().Name;
                // The resource name is built from the assembly name plus "Images", so "logo.png"
                // becomes "{assembly name}.Images.logo.png".
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream($"{namespaceName}.Images.{imageFileName}"))
                {
                    return Image.FromStream(stream);
                }
            }
            catch (Exception)
            {
                // A missing resource or unreadable image data ends here, and callers get null
                // instead of an exception.
                return null;
            }
        }
    }
}
