/*
 * Client-side track service: it reads tracks from the model's track manager and sends track
 * changes (set, duplicate, delete) to the server as WCF messages, either waiting for the reply or
 * posting them. Export clones a managed track, clears its id and parent, renames it after the
 * target file and writes it as JSON. Import reads such a file back, settles a name clash with an
 * existing default track by overwriting it or by picking a numbered name, and pushes the result
 * through AskSetTracks. The sending, export and import methods catch and log their own exceptions,
 * so callers see a failure only as a null result or as no effect.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ModelMetier;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceTrack : Atom.Mvp.Service<LorroRixClientModel>, IServiceTrack
    {
        #region public  ---------------------------------------------------------------------------------------------------
        /// <summary>
        /// 
        /// </summary>
        public ServiceTrack()
            : base()
        {
        }

        /// <summary>
        /// 
        /// </summary>
        public ITrackManager TrackMgr => this.Mdl.TrackManager;

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerable<Track> GetAllDefaultTracks()
        {
            System.Collections.Generic.IEnumerable<Track> allTracks = this.Mdl.TrackManager.GetAllTracks();
            // A null or empty list from the manager gives an empty sequence, not null. Otherwise
            // ToArray takes a snapshot of the default tracks, so later changes in the manager do
            // not alter the result.
            if (allTracks.IsNullOrEmpty())
                return System.Linq.Enumerable.Empty<Track>();
            else
                return allTracks.Where(t => t.IsDefault).ToArray();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="eventId"></param>
        /// <returns></returns>
        public Track GetEventTrack(long eventId)
        {
            System.Collections.Generic.IEnumerable<Track> allTracks = this.Mdl.TrackManager.GetAllTracks();
            // An event's track is the copy whose ParentId is the event id. If more than one
            // matches, the first one in manager order wins.
            if (allTracks.IsNullOrEmpty())
                return null;
            else
                return allTracks.FirstOrDefault(t => t.ParentId == eventId);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="tracks"></param>
        /// <param name="async"></param>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerable<Track> AskSetTracks(System.Collections.Generic.IEnumerable<Track> tracks, bool async = false)
        {
            try
            {
                // Null or empty input sends nothing and returns null. That is the same value a
                // failed or asynchronous call returns, so callers cannot tell these cases apart.
                if (tracks.IsNullOrEmpty()) return null;

                // The message carries this client's InstanceID alongside the tracks.
                WcfMsgSetTracks wcfMsg = new WcfMsgSetTracks(new WcfMsgSetTracks.Arguments(tracks.ToArray(), this.Mdl.InstanceID));

                if (async == false)
                {
                    ClientSendServerResult sendResult = this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
                    // Only a successful synchronous send returns data. The reply is cast back to
                    // the typed message so that Result.Tracks can be read; a reply of another
                    // type, or one with no result, gives null.
                    if (sendResult.IsSynchroneCall && sendResult.SendMsgSuccess)
                        return ((Message<WcfMsgSetTracks.Arguments, WcfMsgSetTracks.Results>)(sendResult.ResultMessage as WcfMsgSetTracks))?.Result?.Tracks;
                }
                else
                {
                    // Posted without waiting, so there is no reply to return and the method falls
                    // through to null.
                    this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
                }
                return null;
            }
            catch (Exception e)
            {
                // Exceptions are logged as warnings and reported to the caller as null.
                this.Mdl.Logger.Warn(e);
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="trackId"></param>
        /// <param name="async"></param>
        public void AskDuplicateTrack(long trackId, bool async = false)
        {
            try
            {
                // Ids of zero or below are ignored, and nothing is sent.
                if (trackId <= 0) return;

                WcfMsgDuplicateTrack wcfMsg = new WcfMsgDuplicateTrack(new WcfMsgDuplicateTrack.Arguments(trackId, this.Mdl.InstanceID));

                if (async == false)
                {
                    // The synchronous result is discarded; the call only blocks until the send
                    // completes.
                    this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
                }
                else
                {
                    this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="trackIds"></param>
        /// <param name="async"></param>
        public void AskDeleteTracks(System.Collections.Generic.IEnumerable<long> trackIds, bool async = false)
        {
            try
            {
                // A null or empty id list sends nothing.
                if (trackIds.IsNullOrEmpty()) return;

                WcfMsgDeleteTracks wcfMsg = new WcfMsgDeleteTracks(new WcfMsgDeleteTracks.Arguments(trackIds, this.Mdl.InstanceID));

                if (async == false)
                {
                    this.Mdl.SrvWcfClient.SendWcfMsgSynchrone(wcfMsg);
                }
                else
                {
                    this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsg);
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="trackId"></param>
        /// <param name="fullName"></param>
        public void ExportTrack(long trackId, string fullName)
        {
            try
            {
                // Invalid arguments are logged and end the export without writing a file.
                if (trackId <= 0)
                {
                    this.Logger.Warn("TrackId=[{0}]", trackId);
                    return;
                }
                if (string.IsNullOrEmpty(fullName))
                {
                    this.Logger.Warn("fullName is null !");
                    return;
                }

                // An unknown id leaves trackToSave null, so no file is written.
                Track trackToSave = this.Mdl.TrackManager.GetValue(trackId);
                if (trackToSave != null)
                {
                    // The export works on a clone, so clearing TrackId and ParentId and renaming
                    // never touch the instance held by the manager.
                    trackToSave = (Track)trackToSave.Clone();
                    trackToSave.ParentId = null;
                    trackToSave.TrackId = 0;
                    string trackName = System.IO.Path.GetFileNameWithoutExtension(fullName);
                    // The file name without its extension becomes the track name. When it is
                    // blank, as for a path ending in ".json" alone, the current name is kept with
                    // EXPORTED_TRACK_POSTFIX removed.
                    if (string.IsNullOrWhiteSpace(trackName))
                        trackName = trackToSave.TrackName.Replace(Track.EXPORTED_TRACK_POSTFIX, string.Empty);
                    trackToSave.TrackName = trackName;
                }
                if (trackToSave != null)
                {
                    this.Logger.Info("Serialization Json Track [{0}]...", trackToSave.TrackName);

                    string json = null;
                    using (MemoryStream outputStream = new MemoryStream())
                    {
                        // DataContractJsonSerializer writes UTF-8 bytes into the memory stream,
                        // and those bytes are decoded back into a string before the file is
                        // written.
                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Track));
                        serializer.WriteObject(outputStream, trackToSave);
                        byte[] jsonBytes = outputStream.ToArray();
                        json = Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
                    }

                    if (json != null)
                    {
                        // StreamWriter creates the file at fullName, or overwrites it if it
                        // exists.
                        using (System.IO.StreamWriter sw = new StreamWriter(fullName))
                        {
                            sw.Write(json);
                            sw.Flush();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including I/O errors, is logged as an error with only the exception
                // message.
                this.Mdl.Logger.Error("Export Track failed..." + e.Message);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fullName"></param>
        /// <param name="askForConfirmation"></param>
        public void ImportTrack(string fullName, System.Func<string, bool> askForConfirmation)
        {
            try
            {
                if (string.IsNullOrEmpty(fullName))
                {
                    this.Logger.Warn("fullName is null !");
                    return;
                }

                this.Logger.Info("Importing track [{0}] from file [{1}]....", fullName);

                // Reads and deserializes the file; any read or parse error inside that call is
                // logged there.
                Track deserializedTrack = DeserializeInputTrackFile(fullName);

                string fileName = System.IO.Path.GetFileNameWithoutExtension(fullName)?.Trim();
                // The trimmed file name overrides the name stored in the JSON, so renaming the
                // file renames the imported track.
                if (string.IsNullOrEmpty(fileName) == false)
                {
                    deserializedTrack.TrackName = fileName;
                }

                Track trackFound = this.Mdl.TrackManager.GetByName(deserializedTrack.TrackName);

                // A clash is handled only when the existing track with this name is a default
                // track. Otherwise the imported track keeps whatever TrackId the file carried.
                if (trackFound != null && trackFound.IsDefault)
                {
                    // A null callback counts as a refusal, so the track is then imported under a
                    // numbered name.
                    if (askForConfirmation?.Invoke(deserializedTrack.TrackName) == true)
                    {
                        // mise à jour si le track existe
                        deserializedTrack.TrackId = trackFound.TrackId;
                    }
                    else
                    {
                        //l'utilisateur n'as pas confirmé l'écrasement du track => on crée le track sous un autre nom !
                        int counter = 0;
                        // Numbering starts at (0) and rises until a free name is found. For
                        // example, for "Lap" with "Lap (0)" and "Lap (1)" taken, the result is
                        // "Lap (2)".
                        string newTrackName = deserializedTrack.TrackName + $" ({counter})"; //désigne la nouveau track en cours
                        while (this.Mdl.TrackManager.GetByName(newTrackName) != null)
                        {
                            newTrackName = deserializedTrack.TrackName + $" ({++counter})";
                            if (counter > 1000) break; // tout ce protéger...
                        }
                        // Once the counter passes 1000, the import ends without logging and
                        // nothing is sent.
                        if (counter > 1000)
                            return;

                        deserializedTrack.TrackName = newTrackName;
                    }
                }
                // The postfix is stripped after the clash check, so the name lookups above used
                // the name as it was before stripping.
                deserializedTrack.TrackName = deserializedTrack.TrackName.Replace(Track.EXPORTED_TRACK_POSTFIX, string.Empty);
                deserializedTrack.ParentId = null; // les track issue de l'import doivent avoir un parentId null sinon ils ne sont pas affichés.
                deserializedTrack.IsDefault = true; //ils doivent avoir un IsDefault à true sinon il ne sont pas considèré comme des tracks par défaut...
                // Sent synchronously under the default async flag; the returned tracks are not
                // used.
                this.AskSetTracks(new[] { deserializedTrack });
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Error("Import Track failed..." + e.Message);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        Track DeserializeInputTrackFile(string fullName)
        {
            try
            {
                if (string.IsNullOrEmpty(fullName)) { this.Logger.Warn("fullName is null !"); return null; }

                string json = null;
                // StreamReader detects the encoding from a byte order mark and falls back to
                // UTF-8. The text is then encoded again as UTF-8 for the serializer.
                using (StreamReader sr = new StreamReader(fullName))
                {
                    json = sr.ReadToEnd();
                }

                Track track = null;
                if (json != null)
                {
                    using (MemoryStream jsonStream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                    {
                        // I/O and parse errors are caught below, logged, and turned into a null
                        // result.
                        track = new DataContractJsonSerializer(typeof(Track)).ReadObject(jsonStream) as Track;
                    }
                }

                return track;
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Error("DeserializeInputTrackFile failed..." + e.Message);
                return null;
            }
        }
        #endregion public  ------------------------------------------------------------------------------------------------



    }







}
