/*
 * Decides from a file name or URL whether it names a supported media file.
 */
using System;
using System.Linq;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using Atom.Core;

namespace Atom.Media
{
    public static class MediaHelper
    {
        public static bool IsMediaFileExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) == true)
                return false;
            else if (fileName.Contains("www.media-partner.example") == false
                     && (fileName.StartsWith("http://", StringComparison.InvariantCultureIgnoreCase) == true
                          || fileName.StartsWith("https://", StringComparison.InvariantCultureIgnoreCase) == true))
                return false;
            // The extension without its dot, such as "MP4" from "clip.MP4", is compared ignoring
            // case with each MediaFileExtension member name with its underscores removed.
            var strExtension = Path.GetExtension(fileName).Replace(".", null);
            foreach (var extension in EnumTools.EnumToList<MediaEnums.MediaFileExtension>())
            {
                if (extension.Key.ToString().Replace("_", null).Equals(strExtension, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
