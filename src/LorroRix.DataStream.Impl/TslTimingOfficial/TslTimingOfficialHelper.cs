/*
 * Turns compressed log text into timestamped replay messages. LoadLogsToReplay decompresses the
 * bytes into one string, finds the timestamp on each line and passes the text after it to
 * ExtractMessageCodeAndJson. That method reads a two-word header as type and identifier, plus the
 * brace-delimited JSON body. Lines lacking any of these are skipped.
 */
using Atom.Core;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData.Serializer;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    public static class TslTimingOfficialHelper
    {
        /// <summary>
        /// Finds the first two runs of word characters separated by spaces or tabs, with optional
        /// blanks around them.
        /// </summary>
        private static readonly Regex regExMsgParser = new Regex("[ \\t]*[\\w]+[ \\t]+[\\w]+[ \\t]*", RegexOptions.IgnoreCase);
    
        /// <summary>
        /// Each read returns an empty array.
        /// </summary>
        public static IEnumerable<string> SuscribedChannels => Array.Empty<string>();

        internal static TslMessage ExtractMessageCodeAndJson(string message)
        {
            if (String.IsNullOrWhiteSpace(message))
                return default;

            Match msgHeaderMatch = regExMsgParser.Match(message);
            if (msgHeaderMatch == null || !msgHeaderMatch.Success)
                return default;

            // Splits only on spaces, so two header words separated by a tab give one piece and the
            // result is default.
            string[] msgHeader = msgHeaderMatch.Value?.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (msgHeader == null || msgHeader.Length < 2)
                return default;

            string msgType = msgHeader[0];
            string msgIdentifier = msgHeader[1];
            if (String.IsNullOrWhiteSpace(msgType) || String.IsNullOrWhiteSpace(msgIdentifier))
                return default;

            string json = null;
            int jsonStartPos = message.IndexOf('{');
            int jsonEndPos = message.LastIndexOf('}');
            if (jsonStartPos > -1 && jsonEndPos > -1)
            {
                // The body spans the first '{' to the last '}' inclusive: for "T1 ID {a}" that is
                // 6 to 8, so length is 3. A '}' before the first '{' gives zero or less and leaves
                // json null.
                int lenght = ((jsonEndPos + 1) - jsonStartPos);
                if (lenght > 0)
                    json = message.Substring(jsonStartPos, lenght);
            }

            return new TslMessage
            {
                MsgType = msgType,
                MsgIdentifier = msgIdentifier,
                Json = json
            };
        }

        /// <summary>
        /// Returns null with err set on null input, on a payload that is not a string, or on a
        /// failure outside a single line; otherwise err stays null.
        /// </summary>
        internal static List<RawReplayerMessage> LoadLogsToReplay(byte[] rawData, out string err)
        {
            err = null;

            if (rawData == null)
            {
                err = "There is no data to replay";
                return null;
            }

            List<RawReplayerMessage> toReplay = new List<RawReplayerMessage>();

            try
            {

                object decompressedObject = RcSerializer.Instance.ByteArrayDecompressedToObject(rawData);
                if (decompressedObject == null || decompressedObject is not string logs)
                {
                    err = "There is no data to replay";
                    return null;
                }

                // The capture group makes Regex.Split keep each timestamp, semicolon included, as
                // its own array element.
                Regex regEx = new Regex(@"([0-9]{4}-[0-9]{2}-[0-9]{2}\s[0-9]{2}:[0-9]{2}:[0-9]{2}.[0-9]{4};)", RegexOptions.IgnoreCase);

                using (StringReader stringReader = new StringReader(logs))
                {
                    string line = stringReader.ReadLine();
                    while (line != null)
                    {
                        // An exception while handling one line, such as a missing split index,
                        // only skips that line and reading goes on.
                        try
                        {

                            MatchCollection matches = regEx.Matches(line);
                            if (matches == null || matches.Count == 0)
                            {
                                line = stringReader.ReadLine();
                                continue;
                            }

                            // Split yields prefix, timestamp, rest, so the date is at 1 and the
                            // message at 2. With two timestamps it yields prefix, first, middle,
                            // second, rest, so the second timestamp (3) and the text after it (4)
                            // are used. Three or more timestamps fall back to 1 and 2.
                            int posDate = 1;
                            int posFirstMessage = 2;
                            if(matches.Count == 2)
                            {
                                posDate = 3;
                                posFirstMessage = 4;
                            }

                            string[] rawSplit = regEx.Split(line);
                            if(rawSplit.IsNullOrEmpty())
                            {
                                line = stringReader.ReadLine();
                                continue;
                            }

                            DateTime timeStamp = DateTime.MinValue;
                            // The captured semicolon is trimmed before exact parsing with four
                            // fractional digits.
                            if (!DateTime.TryParseExact(rawSplit[posDate]?.TrimEnd(';'), "yyyy-MM-dd HH:mm:ss.ffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out timeStamp))
                            {
                                line = stringReader.ReadLine();
                                continue;
                            }

                            TslMessage tslMessage = ExtractMessageCodeAndJson(rawSplit[posFirstMessage]?.Replace("\r", string.Empty));
                            if(tslMessage.Json != null && tslMessage.MsgIdentifier != null && tslMessage.MsgType != null)
                                toReplay.Add(new RawReplayerMessage(timeStamp, tslMessage.MsgType, tslMessage, tslMessage.RawMessage));
                        }
                        catch(Exception)
                        {

                        }

                        line = stringReader.ReadLine();
                    }
                }

                return toReplay;
            }
            catch(Exception ex)
            {
                // The partially built list is discarded.
                err = ex.Message;
                return null;
            }
        }
    }
}
