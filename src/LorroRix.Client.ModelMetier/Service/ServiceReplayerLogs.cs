/*
 * Drives a server-side log replay from the client by sending replayer-log status changes (Started,
 * Stopped, Paused, Play) as synchronous WCF messages. OnMvpMsgreceived maps the session-changed,
 * race-time play and jump-to messages onto the Ask methods. A session change during a running
 * timing-server replay stops it. A play or jump either resumes or pauses the replay, depending on
 * the race-time state. Every request carries the client instance id and a session id from the
 * context selector, and nothing is sent when that id is not positive.
 */
using System;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using LorroRix.StrategyEngine.Core;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceReplayerLogs : Service<LorroRixClientModel>, IServiceReplayerLogs
    {
        public ServiceReplayerLogs()
        {
            // Subscription happens once, at construction, so this service does not subscribe when
            // the level is not Admin at that moment; the Admin checks inside the handler cover a
            // level that differs when a message arrives.
            if (Mdl.CurrentUserLevelPriority == MvpUserLevel.Admin)
            {
                SubscribeMvpMsg(Tags.MDL_IS_CURRENTSESSION_CHANGED, MsgPriority.Normal);
                SubscribeMvpMsg(Tags.MCR_RACETIME_PLAY, MsgPriority.After);
                SubscribeMvpMsg(Tags.MCR_RACETIME_JUMP_TO, MsgPriority.After);
            }
        }

        public override void OnMvpMsgreceived(string message, object? args)
        {
            try
            {
                if (message == Tags.MDL_IS_CURRENTSESSION_CHANGED)
                {
                    //En cas de plante dans une sessions de replay en cours
                    if (Mdl.SrvContextSelector.IsReplayWithTimingServer && Mdl.SrvContextSelector.CurrentReplayerSessionId > 0 && Mdl.SrvContextSelector.CurrentReplayerStatus == ReplayerLogsStatus.Started)
                    {
                        // A stop is sent only when three conditions hold together: timing-server
                        // replay mode, a positive replayer session id and a Started status. A
                        // paused or stopped replay is left alone.
                        if (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
                            return;

                        AskStopReplay();
                    }

                }
                else if (message == Tags.MCR_RACETIME_JUMP_TO || message == Tags.MCR_RACETIME_PLAY)
                {
                    if (Mdl.SrvContextSelector.IsReplayWithTimingServer && Mdl.SrvContextSelector.CurrentReplayerSessionId > 0 && Mdl.SrvContextSelector.CurrentReplayerStatus == ReplayerLogsStatus.Started)
                    {
                        if (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
                            return;

                        // Example: after a jump-to while the race clock is Started, StartOrRestart
                        // sends Play with the current race-time filter. If the clock is in any
                        // other state, AskPauseReplay sends Paused with that same filter, so the
                        // server is told the client's current race-time position either way.
                        if (Mdl.SrvRaceTime.RaceTimeViewModel.RaceTimeState == RaceTimeState.Started)
                            StartOrRestart();
                        else
                            AskPauseReplay();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged as a warning with only its message and is not rethrown,
                // so a failed request does not propagate out of the message handler.
                Logger.Warn(GetType().Name + " OnMvpMsgreceived " + ex.Message);
            }
        }

        public void AskStartReplay(byte[] compressData, int dataStreamType, bool convertPassingToCurrentTimeOfTheDay, bool isReplayWithTimingServer)
        {
            //Si c est un import de logs eso, et qu une session est en cours et je touche pas à la base et on informe pas le client de la coupure de la session
            long sessionId = (compressData != null && Mdl.SrvContextSelector.CurrentReplayerStatus == ReplayerLogsStatus.Stopped) ? Mdl.SrvContextSelector.CurrentSessionId : Mdl.SrvContextSelector.CurrentReplayerSessionId;
            // When content is supplied and the replayer is Stopped, the target is the current
            // session; otherwise it is the existing replayer session. A resulting id of 0 or less
            // sends nothing. The last argument, which Pause and Play fill with the race-time
            // filter, is 0 here.
            if (sessionId > 0)
            {
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgSetReplayerLogs(new WcfMsgSetReplayerLogs.Arguments(compressData, Mdl.InstanceID, ReplayerLogsStatus.Started, dataStreamType, sessionId, convertPassingToCurrentTimeOfTheDay, isReplayWithTimingServer, 0)));
            }
        }

        public void AskStopReplay()
        {
            long sessionId = Mdl.SrvContextSelector.CurrentReplayerSessionId;
            bool isReplayWithTimingServer = Mdl.SrvContextSelector.IsReplayWithTimingServer;
            if (sessionId > 0)
            {
                // Stop passes no content, -1 for the stream type and false for the time-of-day
                // conversion; only the session id, instance id and replay mode carry real values.
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgSetReplayerLogs(new WcfMsgSetReplayerLogs.Arguments(null, Mdl.InstanceID, ReplayerLogsStatus.Stopped, -1, sessionId, false, isReplayWithTimingServer, 0)));
            }
        }

        public void AskPauseReplay()
        {
            long sessionId = Mdl.SrvContextSelector.CurrentReplayerSessionId;
            bool isReplayWithTimingServer = Mdl.SrvContextSelector.IsReplayWithTimingServer;
            double currentRaceTimeFilter = Mdl.SrvRaceTime.CurrentRaceTimeFilter;
            if (sessionId > 0)
            {
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgSetReplayerLogs(new WcfMsgSetReplayerLogs.Arguments(null, Mdl.InstanceID, ReplayerLogsStatus.Paused, -1, sessionId, false, isReplayWithTimingServer, currentRaceTimeFilter)));
            }
        }

        /// <summary>
        /// Sends Play with the current race-time filter, differing from AskPauseReplay only in the
        /// status sent and in this extra Admin check.
        /// </summary>
        private void StartOrRestart()
        {
            if (Mdl.CurrentUserLevelPriority != MvpUserLevel.Admin)
                return;

            long sessionId = Mdl.SrvContextSelector.CurrentReplayerSessionId;
            bool isReplayWithTimingServer = Mdl.SrvContextSelector.IsReplayWithTimingServer;
            double currentRaceTimeFilter = Mdl.SrvRaceTime.CurrentRaceTimeFilter;
            if (sessionId > 0)
            {
                Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgSetReplayerLogs(new WcfMsgSetReplayerLogs.Arguments(null, Mdl.InstanceID, ReplayerLogsStatus.Play, -1, sessionId, false, isReplayWithTimingServer, currentRaceTimeFilter)));
            }
        }

    }
}
