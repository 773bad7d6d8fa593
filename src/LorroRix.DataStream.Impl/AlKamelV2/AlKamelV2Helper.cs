/*
 * Turns a compressed replay log into timestamped raw messages, and splits each message into a code
 * and a JSON payload. LoadLogsToReplay decompresses the bytes to text and finds the "yyyy-MM-dd
 * HH:mm:ss.ffff;" stamp on each line. It hands the text after that stamp to
 * ExtractMessageCodeAndJson. Lines with no stamp, a stamp that won't parse or no code are dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Atom.Core;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData.Serializer;

namespace LorroRix.DataStream.Impl.AlKamelV2;
public static class AlKamelV2Helper
{
    /// <summary>
    /// Expression-bodied, so each read builds a new collection.
    /// </summary>
    public static IEnumerable<string> SuscribedChannels => [
        "timing.session.info",
        "timing.session.entry",
        "timing.session.track.info",
        "timing.session.flags",
        "timing.session.status",
        "timing.session.trackLimits",
        "timing.analysis.laps",
        "timing.analysis.pitIn",
        "timing.analysis.pitOut",
        "timing.liveEvents.sector",
        "timing.liveEvents.section",
        "timing.liveEvents.topSpeed",
        "timing.liveEvents.fl",
        "timing.liveEvents.pitIn",
        "timing.liveEvents.pitOut",
        "raceControl.messages",
        "rgps",
        "telemEvent",
        "weather",
        "timing.liveEvents.loop",
        "x2.passing",
    ];

    /// <summary>
    /// Returns null with err set if the input is null, doesn't decompress to a string, or the outer
    /// processing throws; otherwise err stays null and the list keeps log order, possibly empty.
    /// </summary>
    public static List<RawReplayerMessage>? LoadLogsToReplay(byte[]? rawData, out string? err)
    {
        err = null;

        if (rawData == null)
        {
            err = "There is no data to replay";
            return null;
        }

        List<RawReplayerMessage> replayerMessages = [];
        try
        {
            string? data = RcSerializer.Instance.ByteArrayDecompressedToObject(rawData) as string;

            if (data == null)
            {
                err = "There is no data to replay";
                return null;
            }

            // The capturing group makes Regex.Split keep each stamp, with its ';', as its own
            // element.
            Regex regex = new("([0-9]{4}-[0-9]{2}-[0-9]{2}\\s[0-9]{2}:[0-9]{2}:[0-9]{2}.[0-9]{4};)", RegexOptions.IgnoreCase);
            using StringReader logReader = new(data);
            string? line = logReader.ReadLine();
            while (line != null)
            {
                // A failure on one line, such as an index past the split array, only skips that
                // line.
                try
                {
                    MatchCollection? matches = regex.Matches(line);

                    if (matches == null || matches.Count == 0)
                    {
                        line = logReader.ReadLine();
                        continue;
                    }

                    int timeStampIndex = 1, messageIndex = 2;
                    // One stamp splits as [prefix, stamp, message], hence indices 1 and 2. Two
                    // stamps split as [prefix, stamp1, middle, stamp2, message], so the second
                    // stamp and its text are used. Three or more fall back to indices 1 and 2.
                    if (matches.Count == 2)
                    {
                        timeStampIndex = 3;
                        messageIndex = 4;
                    }
                    string[] split = regex.Split(line);
                    if (EnumerableTools.IsNullOrEmpty(split))
                    {
                        line = logReader.ReadLine();
                        continue;
                    }

                    DateTime creationTimeStamp = DateTime.MinValue;
                    // The ';' kept by the capture is trimmed, since the exact format has none.
                    if (!DateTime.TryParseExact(split[timeStampIndex]?.TrimEnd(';'), "yyyy-MM-dd HH:mm:ss.ffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out creationTimeStamp))
                    {
                        line = logReader.ReadLine();
                        continue;
                    }
                    string? rawLogMessage = split[messageIndex]?.Replace("\r\n", string.Empty);
                    var (code, json) = ExtractMessageCodeAndJson(rawLogMessage);
                    if (code != null)
                    {
                        replayerMessages.Add(new RawReplayerMessage(creationTimeStamp, code, json, rawLogMessage));
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                line = logReader.ReadLine();
            }

            return replayerMessages;
        }
        catch (Exception ex)
        {
            err = ex.Message;
            return null;
        }
    }

    /// <summary>
    /// For JOIN the third field stands in for JSON: "JOIN:x:room" gives ("JOIN", "room"). A JOIN
    /// whose third field is empty falls through to the brace search.
    /// </summary>
    public static (string? Code, string? Json) ExtractMessageCodeAndJson(string? message)
    {
        if (string.IsNullOrWhiteSpace(message)) { return (null, null); }
        string[] split = message.Split(':');
        // A message needs at least four ':'-separated fields, e.g. "CODE:a:b:{...}", or three for
        // JOIN; anything shorter yields no code.
        if (split is null || split.Length < 3 || (split.Length < 4 && !split[0].Equals("JOIN", StringComparison.InvariantCultureIgnoreCase))) { return (null, null); }
        string? code = split[0];
        string? primitiveValue = split.Length >= 3 ? split[2] : null;
        if (!string.IsNullOrEmpty(code) && code.Equals("JOIN", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(primitiveValue)) { return (code, primitiveValue); }
        string? json = null;
        // JSON spans the first '{' to the last '}', so colons inside it don't matter:
        // "CODE:a:b:{"v":1}" yields ("CODE", "{"v":1}"). Without a usable brace pair the code is
        // returned with null json.
        int jsonStartPos = message.IndexOf('{');
        int jsonEndPos = message.LastIndexOf('}');
        if (jsonStartPos > -1 && jsonEndPos > -1)
        {
            int jsonLength = jsonEndPos - jsonStartPos + 1;
if (jsonLength > 0){json = message.Substring(jsonStartPos, jsonLength);}
        }
        return (code, json);
    }
}
