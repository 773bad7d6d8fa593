/*
 * Resolves a video page address to a playable stream URL and holds the one LibVLC instance used
 * for playback. GetYoutubeUri downloads the page, extracts the player config JSON and picks the
 * format with the largest frame size. It returns that format's stream URL, or the hlsvp address if
 * no format list is present. InitVlc must succeed before GetVlcMediaPlayer and GetVlcMedia are
 * called, since both pass the shared _libVLC.
 */
using Atom.Core;
using LibVLCSharp.Shared;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Atom.Media
{
    public class VideoTools
    {
        /// <summary>
        /// Blocks on the download. Returns null for an empty address, a page without config, or
        /// when no usable format or stream is found; download failures are not caught here.
        /// </summary>
        public static string GetYoutubeUri(string uri) 
        {
            if (string.IsNullOrEmpty(uri))
                return null;
            using (HttpClient client = new HttpClient())
            {
                var task = client.GetStringAsync(uri);
                if (!string.IsNullOrEmpty(task.Result))
                {
                    var html = task.Result;
                    // The lazy match ends at the first "}" directly followed by ";". Since "."
                    // does not match a line break, the config must sit on one line; Multiline
                    // affects only ^ and $.
                    Regex regex = new Regex("ytplayer\\.config\\s*=\\s*(\\{.+?\\});", RegexOptions.Multiline);
                    // Result("$1") on a failed match gives "$1" rather than the JSON, so a failed
                    // match returns null before deserialisation.
                    var match = regex.Match(html);
                    if (!match.Success)
                        return null;
                    dynamic config = JsonConvert.DeserializeObject(match.Result("$1"));
                    string strFormart = config?.args?.fmt_list?.ToString();
                    if (string.IsNullOrEmpty(strFormart))
                    {
                        string strHls = config?.args?.hlsvp?.ToString();
                        if (string.IsNullOrEmpty(strHls))
                            return null;
                        else
                            return strHls;
                    }
                    // Each comma-separated entry starts with an itag number and a WIDTHxHEIGHT
                    // size, separated by "/".
                    var formarts = strFormart.Split(',');
                    if (formarts == null)
                        return null;
                    int bestResoltion = 0;
                    int bestResolutionValue = 0;
                    foreach (var format in formarts)
                    {
                        if (string.IsNullOrEmpty(format))
                            continue;

                        // parse each of the available formats into stream list
                        // token detail - http://en.wikipedia.org/wiki/YouTube
                        string[] formatValues = format.Split('/');
                        if (formatValues == null || formatValues.Length < 2 || formatValues[0] == null || formatValues[1] == null)
                            continue;

                        string[] widthHeight = formatValues[1].Split('x');
                        if (widthHeight == null || widthHeight.Length < 2 || widthHeight[0] == null || widthHeight[1] == null)
                            continue;
                        // The score is the product of the parts that parse, so "abcx720" scores
                        // 720. Example: "22/1280x720" scores 921600 and beats "18/640x360" at
                        // 230400, so itag 22 is chosen; on a tie the first entry is kept, and an
                        // entry whose itag is not a number is never chosen.
                        int calculatedResolution = 1;
                        foreach (var s in widthHeight)
                        {
                            int value = 0;
                            if (int.TryParse(s, out value))
                                calculatedResolution *= value;
                        }
                        if (calculatedResolution <= bestResolutionValue)
                            continue;
                        else
                        {
                            int value = 0;
                            if (int.TryParse(formatValues[0], out value))
                            {
                                bestResoltion = value;
                                bestResolutionValue = calculatedResolution;
                            }
                        }
                    }

                    // Each entry in this comma-separated map is URL-encoded, and only entries
                    // whose decoded text contains "itag=" followed by the chosen number are tried.
                    string strFormatStreamMap = config?.args?.url_encoded_fmt_stream_map?.ToString();
                    if (string.IsNullOrEmpty(strFormatStreamMap))
                        return null;
                    var streams = strFormatStreamMap.Split(',');
                    if (streams == null)
                        return null;
                    foreach (var stream in streams)
                    {
                        try
                        {
                            // get stream uri
                            string decodeStream = WebUtility.UrlDecode(stream);

                            // skip streams which are not available
                            if (decodeStream.IndexOf("itag=" + bestResoltion.ToString(), 0, decodeStream.Length, StringComparison.InvariantCultureIgnoreCase) < 0)
                                continue;

                            int startIndex = decodeStream.IndexOf("url=", 0, decodeStream.Length, StringComparison.InvariantCultureIgnoreCase);
                            if (startIndex >= 0)
                            {
                                // The text after "url=" is decoded a second time and split on ';',
                                // and the first piece starting with "http" is returned. An entry
                                // that throws is logged and the next one is tried.
                                string simpleFormat = WebUtility.UrlDecode(decodeStream.Substring(startIndex + 4));
                                string[] simpleFormatInfo = simpleFormat.Split(';');
                                if (simpleFormatInfo != null)
                                {
                                    foreach (var info in simpleFormatInfo)
                                    {
                                        if (info.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                                            return info;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.WriteLine(ex);
                        }
                    }
                }
            }
            return null;
        }

        public static string[] GetVlcPlayerOptions()
        {
            // Points LibVLC's GnuTLS trust directory at a CamBox/Certificates folder next to the
            // entry assembly.
            string strCertificate = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "CamBox", "Certificates");
            return new string[] { "--gnutls-dir-trust", strCertificate };
        }

        public static string[] GetVlcMediaOptions()
        {
            return new string[] { };
        }

        /// <summary>
        /// Loads the native VLC libraries from vlcPath and creates the shared LibVLC once, so later
        /// calls return true at once. On failure it logs the error, returns false and leaves
        /// _libVLC null, so a later call tries again.
        /// </summary>
        public static bool InitVlc(string vlcPath)
        {
            try
            {
                if (_libVLC != null)
                    return true;
                else
                {
                    LibVLCSharp.Shared.Core.Initialize(vlcPath); //Load VLC dlls 
                    _libVLC = new LibVLC(GetVlcPlayerOptions());
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }

            return false;
        }

        /// <summary>
        /// Each call returns a new player on the shared instance; AudioHelper keeps one for the
        /// whole process.
        /// </summary>
        public static MediaPlayer GetVlcMediaPlayer()
        {
            return new MediaPlayer(_libVLC);
        }

        /// <summary>
        /// fromType tells LibVLC whether mrl is a path or a location; AudioHelper passes
        /// FromLocation.
        /// </summary>
        public static LibVLCSharp.Shared.Media GetVlcMedia(string mrl, FromType fromType)
        {
            return new LibVLCSharp.Shared.Media(_libVLC, mrl, fromType);
        }

        private static LibVLC _libVLC;
    }
}
