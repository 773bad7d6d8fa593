/*
 * Holds the client's current event and session ids and loads the matching data from the server
 * when either one changes. Setting CurrentSessionId clears the old session's cached data, saves
 * the new id to the client config, and then reloads on a background task. Setting CurrentEventId
 * saves the id and reloads in the same way; each reload sends CURRENT_EVENT_CHANGED or
 * CURRENT_SESSION_CHANGED when it completes. OnMvpMsgreceived reads the results of the MVP
 * messages subscribed in the constructor and keeps the data-stream, replayer and video-stream
 * state up to date. The status properties only read that state.
 */
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Threading.Tasks;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceContextSelector : Service<LorroRixClientModel>, IServiceContextSelector
    {
        private long _CurrentEventId;
        private long _CurrentSessionId;
        private DataStreamStatus _CurrentDataStreamStatus;
        /// <summary>
        /// -1 means no data-stream session is active. The message handler writes -1 back whenever
        /// the reported status is Stopped.
        /// </summary>
        private long _CurrentDataStreamSessionId = -1;
        /// <summary>
        /// -1 means no replay session is active. It is reset to -1, together with
        /// _IsReplayWithTimingServer, when the replayer reports Stopped.
        /// </summary>
        private long _CurrentReplayerSessionId = -1;
        private ReplayerLogsStatus _CurrentReplayerStatus;
        private bool _IsReplayWithTimingServer;
        private bool _IsVideoStreamServiceAvailable;
        private VideoStreamStatus _CurrentVideoStreamStatus;
        private int _CurrentVideoStreamRecordingCount;
        private string _CurrentVideoStreamDriveInfo;
        private string _CurrentMediaProgress;

        #region Constructor

        /// <summary>
        /// The three statuses start as Stopped, so they are never uninitialised before the first
        /// result arrives. Only the six messages subscribed here reach OnMvpMsgreceived from this
        /// class's own subscriptions.
        /// </summary>
        public ServiceContextSelector()
        {
            _CurrentDataStreamStatus = DataStreamStatus.Stopped;
            _CurrentReplayerStatus = ReplayerLogsStatus.Stopped;
            _CurrentVideoStreamStatus = VideoStreamStatus.Stopped;
            SubscribeMvpMsg(MvpMsg.ASK_GET_DATA_STREAM_STATUS, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsg.ASK_SET_REPLAY_WITH_TIMING_SERVER, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsg.ASK_START_STOP_REPLAYER_LOGS, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsg.ASK_START_STOP_DATASTREAM, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsg.ASK_GET_VIDEO_STREAM_SERVICE_INFO, MsgPriority.Before);
            SubscribeMvpMsg(MvpMsg.ASK_START_STOP_VIDEO_STREAM, MsgPriority.Before);
        }

        #endregion

        #region Public Properties

        public long CurrentEventId
        {
            get => _CurrentEventId;
            // The change check guards the config write and the reload, so assigning the same id
            // again does nothing. The setter does not clear event-level managers.
            // LoadCurrentEventData only clears the custom field, value and view managers itself.
            set
            {
                bool lHasChanged = _CurrentEventId != value;
                _CurrentEventId = value;
                if (lHasChanged)
                {
                    Mdl.ConfigMng.CurrentEventId = value;

                    // The loading is done asynchronously because it could takes some time and this method could be called froml the UI thread and freeze the UI.
                    // When the load is done we send a message to refresh the current UI.
                    AskLoadCurrentEventData();
                }
            }
        }
        public long CurrentSessionId
        {
            get => _CurrentSessionId;
            set
            {
                // The old id must be captured before the field is overwritten, because the clear
                // step removes custom values by that old session id.
                long lOldSessionId = _CurrentSessionId;
                bool lHasChanged = _CurrentSessionId != value;
                _CurrentSessionId = value;
                if (lHasChanged)
                {
                    // Session-scoped caches are cleared first, so the new session's data never
                    // mixes with the old one. The default flag keeps event-level managers such as
                    // cars, drivers and classes.
                    AskClearEventAndSessionRelatedData(lOldSessionId);
                    Mdl.ConfigMng.CurrentSessionId = value;

                    // This only has an effect when the connection mode is not Remote; see
                    // AskSetCurrentSession.
                    AskSetCurrentSession(value);

                    // The load is done asynchronously because it could takes some time and this method could be called froml the UI thread and freeze the UI.
                    // When the load is done we send a message to refresh the current UI.

                    AskLoadCurrentSessionData();
                }
            }
        }
        public DataStreamStatus CurrentDataStreamStatus => _CurrentDataStreamStatus;
        public long CurrentDataStreamSessionId => _CurrentDataStreamSessionId;
        public long CurrentReplayerSessionId => _CurrentReplayerSessionId;
        public ReplayerLogsStatus CurrentReplayerStatus => _CurrentReplayerStatus;
        public bool IsReplayWithTimingServer => _IsReplayWithTimingServer;
        public bool IsVideoStreamServiceAvailable => _IsVideoStreamServiceAvailable;
        public VideoStreamStatus CurrentVideoStreamStatus => _CurrentVideoStreamStatus;
        public int CurrentVideoStreamRecordingCount => _CurrentVideoStreamRecordingCount;
        public string CurrentVideoStreamDriveInfo => _CurrentVideoStreamDriveInfo;
        public string CurrentMediaProgress => _CurrentMediaProgress;

        #endregion

        #region Mvp Methods

        /// <summary>
        /// Each case copies fields out of a typed result that arrives in args. Any other args type
        /// is ignored. Exceptions are logged by message only and are not rethrown to the sender.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case MvpMsg.ASK_GET_VIDEO_STREAM_SERVICE_INFO:
                        if (args is WcfMsgGetVideoStreamServiceInfo.Results info)
                            OnVideoStreamInfoReceived(info);
                        break;

                    case MvpMsg.ASK_GET_DATA_STREAM_STATUS:
                        if (args is WcfMsgGetDataStreamStatus.Results lResult)
                        {
                            _CurrentDataStreamStatus = lResult.Status;
                            _CurrentDataStreamSessionId = lResult.SessionId;

                            // A stopped stream has no session. For example, the result Stopped
                            // with SessionId 7 leaves the session id at -1.
                            if (_CurrentDataStreamStatus == DataStreamStatus.Stopped)
                                _CurrentDataStreamSessionId = -1;
                        }
                        break;

                    case MvpMsg.ASK_SET_REPLAY_WITH_TIMING_SERVER:
                        if (args is WcfMsgSetReplayerLogs.Results lResult2)
                        {
                            _CurrentReplayerStatus = lResult2.Status;
                            _CurrentReplayerSessionId = lResult2.SessionId;
                            _IsReplayWithTimingServer = lResult2.IsReplayWithTimingServer;

                            if (_CurrentReplayerStatus == ReplayerLogsStatus.Stopped)
                            {
                                _CurrentReplayerSessionId = -1;
                                _IsReplayWithTimingServer = false;
                            }
                        }
                        break;

                    // This case does not inspect args. A replayer start or stop only re-applies
                    // the current event's time offset.
                    case MvpMsg.ASK_START_STOP_REPLAYER_LOGS:
                        ApplyCurrentEventTimeZone();
                        break;

                    case MvpMsg.ASK_START_STOP_DATASTREAM:
                        if (args is WcfMsgStartStopDataStream.Results lDataStreamStartResult)
                        {
                            _CurrentDataStreamStatus = lDataStreamStartResult.Status;
                            // Unlike the status case above, the session id from the result is
                            // taken only when the stream is not Stopped.
                            if (_CurrentDataStreamStatus != DataStreamStatus.Stopped)
                                _CurrentDataStreamSessionId = lDataStreamStartResult.SessionId;
                            else
                                _CurrentDataStreamSessionId = -1;
                        }
                        break;

                    case MvpMsg.ASK_START_STOP_VIDEO_STREAM:
                        // Only the status is updated here. The recording count, drive text and
                        // progress change only when a service-info result arrives.
                        if (args is WcfMsgStartStopVideoStream.Results lVideoStreamResult)
                        {
                            _CurrentVideoStreamStatus = lVideoStreamResult.Status;
                        }
                        break;
                }
            }
            catch (Exception lEx)
            {
                Logger.Error(lEx.Message);
            }
        }

        #endregion

        #region IServiceContextSelector

        /// <summary>
        /// Copies the ids straight into the fields, so no clearing, saving or loading happens. A
        /// caller must then call LoadCurrentEventData and LoadCurrentSessionData itself.
        /// </summary>
        public void LoadContextFromConfig()
        {
            IConfigClientManager lConfigMng = Mdl.ConfigMng;
            _CurrentEventId = lConfigMng.CurrentEventId;
            _CurrentSessionId = lConfigMng.CurrentSessionId;
        }

        /// <summary>
        /// Does nothing while the id is 0 or negative, for example after ResetContext. Runs
        /// synchronously, either on a task from AskLoadCurrentEventData or directly on the caller's
        /// thread from SetCurrentFollowingSession.
        /// </summary>
        public void LoadCurrentEventData()
        {
            if (_CurrentEventId > 0)
            {
                Mdl.CustomFieldManager.Clear();
                Mdl.CustomValueManager.Clear();
                Mdl.CustomViewManager.Clear();
                // The same Guid is passed to block and unblock so that the pair match. The finally
                // block sends the unblock even when a request throws, and the exception still
                // reaches the caller.
                Guid lGuid = Guid.NewGuid();
                SendMvpMsg(MvpMsg.ASK_BLOCK_GUI, lGuid);
                try
                {
                // The time offset is applied before any event data is requested. The offset comes
                // from the event manager's current entry for this id.
                ApplyCurrentEventTimeZone();

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingTracks");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetEventTrack(_CurrentEventId));

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingSessions");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllSessions(_CurrentEventId));

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingDataStreamStatus");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetDataStreamStatus(true));

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingClasses");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllClass(_CurrentEventId));

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingCars");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllCars(_CurrentEventId));

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingDrivers");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllDrivers(_CurrentEventId));

                // Car and driver selections are loaded after the cars and drivers requests have
                // been sent.
                Mdl.SrvCarSelection.LoadCarSelections();
                Mdl.SrvCarSelection.LoadDriverSelections();

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingCustomFields");
                Mdl.SrvCustomFieldValue.AskAllCustomFields(_CurrentEventId, true);

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingCustomValues");
                Mdl.SrvCustomFieldValue.AskAllCustomValuesByEvent(_CurrentEventId, true);

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingCustomViews");
                Mdl.SrvCustomView.AskGetAllViews(_CurrentEventId, false);
                }
                finally
                {
                    SendMvpMsg(MvpMsg.ASK_UNBLOCK_GUI, lGuid);
                }
            }
        }

        /// <summary>
        /// Does nothing while the session id is 0 or negative. The event id is also used, for the
        /// session's custom values.
        /// </summary>
        public void LoadCurrentSessionData()
        {
            if (_CurrentSessionId > 0)
            {
                Guid lGuid = Guid.NewGuid();
                SendMvpMsg(MvpMsg.ASK_BLOCK_GUI, lGuid);
                try
                {
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingDataStreamConfig");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetDataStreamConfig(_CurrentSessionId));

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingLaps");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllLapTimes(new WcfMsgGetAllLapTimes.Arguments(_CurrentSessionId, true)));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingInterTime");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllInterTimes(new WcfMsgGetAllInterTimes.Arguments(_CurrentSessionId, true)));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingInOut");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllInOutTimes(new WcfMsgGetAllInOutTimes.Arguments(_CurrentSessionId, true)));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingSpeedAc");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllSpeedAcs(new WcfMsgGetAllSpeedAcs.Arguments(_CurrentSessionId, true)));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingRaceItem");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllRaceItems(_CurrentSessionId));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingRaceMessages");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllRaceMessages(_CurrentSessionId));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingCustomValues");
                Mdl.SrvCustomFieldValue.AskAllCustomValuesBySession(_CurrentEventId, _CurrentSessionId, true);

                // Extrapolated laps are skipped only for an Admin in local mode. Admin with a
                // remote connection loads them, and every other level loads them in either mode.
                if (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin || !Mdl.IsLocalMode)
                {
                    SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingExtrapolatedLaps");
                    Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetExtrapolatedLaps(new WcfMsgGetExtrapolatedLaps.Arguments(_CurrentSessionId)));
                }

                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingTextMessages");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllTextMessages(_CurrentSessionId));
                SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, "MessageInfo_LoadingMediaRecords");
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllMediaRecordInfos(_CurrentSessionId));
                }
                finally
                {
                    SendMvpMsg(MvpMsg.ASK_UNBLOCK_GUI, lGuid);
                }
            }
        }

        /// <summary>
        /// Sending null as the message info comes before the model-wide load.
        /// </summary>
        public void LoadDataFromServer()
        {
            SendMvpMsg(MvpMsg.UPDATE_MESSAGE_INFO, null);
            Mdl.LoadDataFromServer();
        }

        /// <summary>
        /// Applies only in Remote mode, and only when the config asks to follow the current session
        /// and the server reports a positive session id that differs from the current one. The
        /// fields are assigned directly, bypassing the property setters, so no cache clear, config
        /// save or server-config write happens here. Loading runs on the caller's thread.
        /// </summary>
        public void SetCurrentFollowingSession(long currentServerEventId, long currentServerSessionId)
        {
            if (Mdl.SrvWcfClient.ConnectionMode != EConnectionMode.Remote)
                return;

            IConfigClientManager lConfigClientManager = Mdl.ConfigMng;

            if (lConfigClientManager is { FollowCurrentSession: true } &&
                Mdl.SrvContextSelector.CurrentSessionId != currentServerSessionId && currentServerSessionId > 0)
            {
                // The refresh flag brackets the reload, true before and false after. The false is
                // sent only if both loads return without throwing.
                Mdl.SendMvpMsg(MvpMsg.ASK_FORCE_APPLICATION_REFRESH, true);

                // The event is reloaded only when it differs. For example, going from session 12
                // to session 15 of the same event reloads session data only.
                if (Mdl.SrvContextSelector.CurrentEventId != currentServerEventId)
                {
                    // Load event data
                    _CurrentEventId = currentServerEventId;
                    LoadCurrentEventData();
                    SendMvpMsg(MvpMsg.CURRENT_EVENT_CHANGED, _CurrentEventId);
                }

                // Load session data
                _CurrentSessionId = currentServerSessionId;
                LoadCurrentSessionData();
                SendMvpMsg(MvpMsg.CURRENT_SESSION_CHANGED, _CurrentSessionId);

                Mdl.SendMvpMsg(MvpMsg.ASK_FORCE_APPLICATION_REFRESH, false);
            }
        }

        /// <summary>
        /// Always clears every cache, including the event-level managers. With cacheOnly false it
        /// also zeroes both ids in the fields and the config, so both Load methods skip until new
        /// ids are set.
        /// </summary>
        public void ResetContext(bool cacheOnly = false)
        {
            AskClearEventAndSessionRelatedData(_CurrentSessionId, true);
            if (!cacheOnly)
            {
                _CurrentSessionId = 0;
                _CurrentEventId = 0;
                Mdl.ConfigMng.CurrentSessionId = 0;
                Mdl.ConfigMng.CurrentEventId = 0;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Task.Run keeps the load off the calling thread. The continuation runs whether the load
        /// fails or succeeds.
        /// </summary>
        private void AskLoadCurrentEventData()
        {
            // Do on a task and send msg to refresh UI at the end (because the load could takes some time)
            Task.Run(LoadCurrentEventData).ContinueWith(OnLoadCurrentEventDataFinished);
        }
        /// <summary>
        /// On failure the base exception's message is logged and no change message is sent, so
        /// listeners only hear about loads that completed.
        /// </summary>
        private void OnLoadCurrentEventDataFinished(Task t)
        {
            if (t.IsFaulted)
            {
                Logger.Error(t.Exception?.GetBaseException().Message);
                return;
            }
            SendMvpMsg(MvpMsg.CURRENT_EVENT_CHANGED, _CurrentEventId);
        }
        /// <summary>
        /// Same pattern as AskLoadCurrentEventData, with completion reported by
        /// OnLoadCurrentSessionDataFinished.
        /// </summary>
        private void AskLoadCurrentSessionData()
        {
            // Do on a task and send msg to refresh UI at the end (because the load could takes some time)
            Task.Factory.StartNew(LoadCurrentSessionData).ContinueWith(OnLoadCurrentSessionDataFinished);
        }
        /// <summary>
        /// Reads _CurrentSessionId at the moment the continuation runs, which can differ from the
        /// id the load used if the property changed in between.
        /// </summary>
        private void OnLoadCurrentSessionDataFinished(Task t)
        {
            if (t.IsFaulted)
            {
                Logger.Error(t.Exception?.GetBaseException().Message);
                return;
            }
            SendMvpMsg(MvpMsg.CURRENT_SESSION_CHANGED, _CurrentSessionId);
        }
        /// <summary>
        /// sessionId selects which custom values to delete. The flag adds the event-level managers
        /// to the session-level ones that are always cleared.
        /// </summary>
        private void AskClearEventAndSessionRelatedData(long sessionId, bool currentEventAndSessionIdChanged = false)
        {
            if (currentEventAndSessionIdChanged)
            {
                Mdl.EventManager.Clear();
                Mdl.SessionManager.Clear();
                Mdl.TrackManager.Clear();
                Mdl.CarManager.Clear();
                Mdl.DataStreamConfigManager.Clear();
                Mdl.DrvManager.Clear();
                Mdl.CustomFieldManager.Clear();
                Mdl.CustomViewManager.Clear();
                Mdl.TextMsgManager.Clear();
                Mdl.ClassManager.Clear();
            }
            // Results
            Mdl.CalculByCarResultManager.Clear();
            Mdl.CalculationOverallResultManager.DeleteCalculationResult();
            Mdl.LapExtrapolatedManager.Clear();

            // Times
            Mdl.InOutManager.Clear();
            Mdl.InterManager.Clear();
            Mdl.LapTimeManager.Clear();
            Mdl.RaceItemManager.Clear();
            Mdl.RaceMsgManager.Clear();
            Mdl.SpeedAcManager.Clear();

            // Various
            Mdl.LastITimeObjectManager.Clear();

            // Custom values
            Mdl.CustomValueManager.DeleteAllCustomValueBySession(sessionId);

            // STiming
            Mdl.SrvTimes.ClearIsRetiredCarManager();

            // Gps
            Mdl.LastGpsManager.Clear();
            Mdl.GpsInfoManager.Clear();

            // MultiClass Calcul !
            Mdl.InstantGapManager.Clear();

            // For Admin users, clearing also asks the calculation service to drop its extrapolated
            // laps, in addition to the local LapExtrapolatedManager clear above.
            if (Mdl.CurrentUserLevelPriority == MvpUserLevel.Admin)
                Mdl.SrvCalcul.AskClearAllExtrapolatedLaps();
        }
        /// <summary>
        /// Only outside Remote mode: the server config is rewritten with the current event id and
        /// the new session id, and only when its session id differs, which avoids a redundant save.
        /// </summary>
        private void AskSetCurrentSession(long sessionId)
        {
            if (Mdl.SrvWcfClient.ConnectionMode != EConnectionMode.Remote)
            {
                LorroRixConfig lConfig = Mdl.SrvServerConfig.ConfigMng.GetConfig();
                if (lConfig.CurrentSessionId != sessionId)
                {
                    lConfig.CurrentEventId = _CurrentEventId;
                    lConfig.CurrentSessionId = sessionId;
                    Mdl.SrvServerConfig.AskSetServerConfig(lConfig, false);
                }
            }
        }
        /// <summary>
        /// eventOffset is null when the event is not found, and null is then applied as the offset.
        /// A CURRENT_TIMEZONE_CHANGED message is sent only when the offset actually changes.
        /// </summary>
        private void ApplyCurrentEventTimeZone()
        {

            TimeSpan? eventOffset = Mdl.SrvEventSession.EventMng.GetValue(_CurrentEventId)?.LocalTimeOffset;
            TimeSpan? currentOffset = Atom.Core.DateTimeHelper.LocalTimeOffset;

            if (currentOffset != eventOffset)
            {
                Atom.Core.DateTimeHelper.LocalTimeOffset = eventOffset;
                SendMvpMsg(MvpMsg.CURRENT_TIMEZONE_CHANGED, eventOffset);
            }
        }

        private void OnVideoStreamInfoReceived(WcfMsgGetVideoStreamServiceInfo.Results result)
        {
            VideoStreamServiceInfo lInfo = result.Info;
            _IsVideoStreamServiceAvailable = lInfo.IsAvailable;
            _CurrentVideoStreamRecordingCount = lInfo.RecordingCount;
            _CurrentVideoStreamStatus = lInfo.Status;
            // A null drive name gives an empty string. Otherwise a drive named X with 12.5 free
            // gives "X 12.50 GB".
            _CurrentVideoStreamDriveInfo = lInfo.DriveName == null
                ? string.Empty
                : $"{lInfo.DriveName} {lInfo.FreeSpace:0.00} GB";
            // NaN or a negative progress means there is nothing to show. A progress of 42.5 gives
            // "Uploading 42.50%".
            _CurrentMediaProgress = double.IsNaN(lInfo.Progress) || lInfo.Progress < 0
                ? string.Empty
                : $"Uploading {lInfo.Progress:0.00}%";
        }

        #endregion
    }
}
