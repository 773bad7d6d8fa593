/*
 * Builds replay message lists for timing data from two kinds of source. LoadLogsToReplay unpacks a
 * compressed pair of XML payloads (an entry list and an event list). It splits the event list into
 * one message per flag, message and passing, aligns early timestamps to the session start, and
 * returns the entry list followed by the changes in time order. LoadFolderToReplay scans a folder
 * tree for zipped entry-list and event-update files. It queues one message per XML entry, carrying
 * the zip path and destination folder rather than the content. Both report problems through err
 * and return null on failure.
 */
using Atom.Core;
using Newtonsoft.Json;
using LorroRix.DataStream.Impl.SwissTiming.DataModel;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData.Serializer;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    public static class SwissTimingHelper
    {
        #region Replay
        /// <summary>
        /// Returns null with err set when the input is null, either decoded payload is null, or any
        /// step throws; the exception message becomes err. On success the list holds the entry list
        /// message first, if its session start parsed, then every change numbered from 1 in time
        /// order.
        /// </summary>
        public static List<RawReplayerMessage> LoadLogsToReplay(byte[] rawData, out string err)
        {
            err = null;
            if (rawData == null)
            {
                err = "There is no data to replay";
                return null;
            }

            var msgList = new List<RawReplayerMessage>();
            try
            {
                // The outer payload must decode to a pair of byte arrays: Item1 is the compressed
                // entry-list XML and Item2 is the compressed event-list XML.
                var datas = RcSerializer.Instance.ByteArrayDecompressedToObject(rawData) as Tuple<byte[], byte[]>;
                if (datas.Item1 == null || datas.Item2 == null)
                {
                    err = "There is no data to replay";
                    return null;
                }

                // MaxValue means no session start is known; while it stays so, no event time below
                // is moved or dropped.
                DateTime replayingStartDate = DateTime.MaxValue;
                string entryListData = RcSerializer.Instance.ByteArrayDecompressedToObject(datas.Item1) as string;
                if (!string.IsNullOrEmpty(entryListData))
                {
                    SwEntryList entryList = null;
                    XmlSerializer xmlMessageSerializerEntryList = new XmlSerializer(typeof(SwEntryList));
                    using (TextReader reader = new StringReader(entryListData))
                    {
                        entryList = xmlMessageSerializerEntryList.Deserialize(reader) as SwEntryList;
                    }

                    // The entry list is only queued when its session start parses with the exact
                    // day.month.year hours:minutes:seconds.milliseconds pattern; otherwise nothing
                    // is queued for it and later events keep their own times.
                    if (entryList?.Session != null && DateTime.TryParseExact(entryList.Session.StartTimeString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out var sessionDate))
                    {
                        replayingStartDate = sessionDate;
                        // The payload is a value tuple of raw XML and a sequence number, the shape
                        // SwissTimingReplayer.OnReceiveMessage unboxes.
                        msgList.Add(new RawReplayerMessage(sessionDate, "ENTRY_LIST_V_", (entryListData, 1)));
                    }
                }

                string changeData = RcSerializer.Instance.ByteArrayDecompressedToObject(datas.Item2) as string;
                if (!string.IsNullOrEmpty(changeData))
                {
                    SwEventList changeList = null;
                    XmlSerializer xmlMessageSerializerEventList = new XmlSerializer(typeof(SwEventList));
                    using (TextReader reader = new StringReader(changeData))
                    {
                        changeList = xmlMessageSerializerEventList.Deserialize(reader) as SwEventList;
                    }

                    if (changeList != null)
                    {
                        // Events of all three kinds are gathered with their times first so they
                        // can be interleaved by date in one sort.
                        List<(DateTime Date, string Changes)> changes = new List<(DateTime Date, string Changes)>();
                        if (changeList.Flags != null)
                        {
                            foreach (var flagData in changeList.Flags)
                            {
                                // A flag whose time fails to parse is dropped without any error.
                                if (DateTime.TryParseExact(flagData.PassingDateTimeString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out var flagDate))
                                {
                                    // Flags earlier than the session start are moved to 50 ms
                                    // after it so they still follow the entry list; a start of
                                    // 10:00:00.000 and a flag at 09:59:30.000 gives 10:00:00.050.
                                    if (replayingStartDate != DateTime.MaxValue && flagDate < replayingStartDate)
                                    {
                                        flagDate = replayingStartDate.AddMilliseconds(50);
                                    }

                                    // Each flag is serialized again inside its own one-item event
                                    // list, so every replayed message carries exactly one event in
                                    // the same XML shape as the source.
                                    var elist = new SwEventList() { Flags = new List<SwFlag>() { flagData } };
                                    using (StringWriter stream = new StringWriter())
                                    {
                                        xmlMessageSerializerEventList.Serialize(stream, elist);
                                        changes.Add(new(flagDate, stream.ToString()));
                                    }
                                }
                            }
                        }

                        if (changeList.Messages != null)
                        {
                            foreach (var msgData in changeList.Messages)
                            {
                                if (DateTime.TryParseExact(msgData.PassingDateTimeString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out var msgDate))
                                {
                                    // Messages get the same treatment as flags: parse failures are
                                    // dropped and early times are moved to start plus 50 ms.
                                    if (replayingStartDate != DateTime.MaxValue && msgDate < replayingStartDate)
                                    {
                                        msgDate = replayingStartDate.AddMilliseconds(50);
                                    }

                                    var elist = new SwEventList() { Messages = new List<SwMessage>() { msgData } };
                                    using (StringWriter stream = new StringWriter())
                                    {
                                        xmlMessageSerializerEventList.Serialize(stream, elist);
                                        changes.Add(new(msgDate, stream.ToString()));
                                    }
                                }
                            }
                        }

                        if (changeList.Passings != null)
                        {
                            foreach (var passingData in changeList.Passings)
                            {
                                if (DateTime.TryParseExact(passingData.DateTimePassingString, "dd.MM.yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out var passingDate))
                                {
                                    // Unlike flags and messages, passings earlier than the session
                                    // start are skipped rather than moved.
                                    if (replayingStartDate != DateTime.MaxValue && passingDate < replayingStartDate)
                                    {
                                        continue;
                                    }

                                    var elist = new SwEventList() { Passings = new List<SwPassing>() { passingData } };
                                    using (StringWriter stream = new StringWriter())
                                    {
                                        xmlMessageSerializerEventList.Serialize(stream, elist);
                                        changes.Add(new(passingDate, stream.ToString()));
                                    }
                                }
                            }
                        }

                        int i = 1;
                        // OrderBy is a stable sort, so events with equal times keep the order
                        // flags, then messages, then passings. Numbering for changes starts at 1
                        // on its own, separate from the entry list's number.
                        foreach (var (Date, Changes) in changes.OrderBy(x => x.Date))
                        {
                            msgList.Add(new RawReplayerMessage(Date, "Changes", (Changes, i++)));
                        }
                    }
                }

                // The list can be empty when both payloads decode but contain nothing usable.
                return msgList;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Reads no XML content. Each message stores the zip path and destFolderPath for the
        /// consumer to open later. Returns null when the source folder or every entry list zip is
        /// missing, while a missing changes folder is not fatal.
        /// </summary>
        public static IEnumerable<RawReplayerMessage> LoadFolderToReplay(string sourceFolderPath, string destFolderPath, out string err)
        {
            // err starts empty rather than null. It can be filled while a list is still returned,
            // when a changes folder exists without matching zips, so callers must test the result
            // for null instead of testing err.
            err = string.Empty;

            var msgList = new List<RawReplayerMessage>();
            try
            {
                if (string.IsNullOrEmpty(sourceFolderPath) || !Directory.Exists(sourceFolderPath))
                {
                    err = $"Unable to acces to the folder: {sourceFolderPath ?? string.Empty}";
                    return null;
                }

                // Entry list
                DirectoryInfo sourceFd = new DirectoryInfo(sourceFolderPath);
                // Entry list zips are searched at the top level first, and in the Entry subfolder
                // only when none are found there.
                var entryFiles = sourceFd.GetFiles("ENTRY_LIST_V_*.ZIP", SearchOption.TopDirectoryOnly);
                if (entryFiles.IsNullOrEmpty())
                {
                    var entryFd = new DirectoryInfo(Path.Combine(sourceFolderPath, "Entry"));
                    if (!entryFd.Exists)
                    {
                        err = $"Unable to find the EntryList file in {sourceFolderPath}";
                        return null;
                    }
                    entryFiles = entryFd.GetFiles("ENTRY_LIST_V_*.ZIP", SearchOption.TopDirectoryOnly);
                    if (entryFiles.IsNullOrEmpty())
                    {
                        err = $"Unable to find the EntryList file in {sourceFolderPath}";
                        return null;
                    }
                }

                foreach (var entryFile in entryFiles)
                {
                    using (ZipArchive archive = ZipFile.OpenRead(entryFile.FullName))
                    {
                        foreach (var entry in archive.Entries)
                        {
                            // One message is queued per XML entry, stamped with that entry's last
                            // write time inside the zip. A zip with two XML entries therefore
                            // yields two messages pointing to the same file.
                            if (entry.FullName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                            {
                                msgList.Add(new RawReplayerMessage(entry.LastWriteTime.DateTime, "ENTRY_LIST_V_", new Tuple<string, string>(entryFile.FullName, destFolderPath), entryFile.FullName));
                            }
                        }
                    }
                }

                // Event list
                var changeFd = new DirectoryInfo(Path.Combine(sourceFolderPath, "ChangesArchive"));
                // ChangesArchive is read before the legacy Changes folder, so the duplicate check
                // further down can already see its zips.
                if (changeFd.Exists)
                {
                    var changeFiles = changeFd.GetFiles("EVENT_LIST_UPDATE_V_*.ZIP", SearchOption.TopDirectoryOnly);
                    if (changeFiles.IsNullOrEmpty())
                    {
                        err = $"Unable to find the Changes files in {changeFd}";
                    }
                    else
                    {
                        foreach (var changeFile in changeFiles)
                        {
                            using (ZipArchive archive = ZipFile.OpenRead(changeFile.FullName))
                            {
                                foreach (var entry in archive.Entries)
                                {
                                    if (entry.FullName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        msgList.Add(new RawReplayerMessage(entry.LastWriteTime.DateTime, "Changes", new Tuple<string, string>(changeFile.FullName, destFolderPath), changeFile.FullName));
                                    }
                                }
                            }
                        }
                    }
                }

                // Event list (Deprecated)
                var changeFdDeprecated = new DirectoryInfo(Path.Combine(sourceFolderPath, "Changes"));
                if (changeFdDeprecated.Exists)
                {
                    var changeFiles = changeFdDeprecated.GetFiles("EVENT_LIST_UPDATE_V_*.ZIP", SearchOption.TopDirectoryOnly);
                    if (changeFiles.IsNullOrEmpty())
                    {
                        err = $"Unable to find the Changes files in {changeFdDeprecated}";
                    }
                    else
                    {
                        foreach (var changeFile in changeFiles)
                        {
                            using (ZipArchive archive = ZipFile.OpenRead(changeFile.FullName))
                            {
                                foreach (var entry in archive.Entries)
                                {
                                    if (entry.FullName.EndsWith(".xml", StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        // The legacy Changes folder only adds zips whose file name
                                        // is not already queued from ChangesArchive, so a file that
                                        // is also listed from ChangesArchive is not replayed twice.
                                        // The check compares against the zip path in the message tuple.
                                        if (!msgList.Any(x => x.Message is Tuple<string, string> t && t.Item1.Equals(Path.Combine(changeFd.FullName, changeFile.Name), StringComparison.InvariantCultureIgnoreCase)))
                                            msgList.Add(new RawReplayerMessage(entry.LastWriteTime.DateTime, "Changes", new Tuple<string, string>(changeFile.FullName, destFolderPath), changeFile.FullName));
                                    }
                                }
                            }
                        }
                    }
                }

                // The list stays in discovery order; it is not sorted by time here.
                return msgList;
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return null;
            }
        }
        #endregion
    }
}
