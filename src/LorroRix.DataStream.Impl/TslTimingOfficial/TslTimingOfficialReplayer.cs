using System;
using System.Collections;
using System.Collections.Generic;
using Atom.Core;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;

namespace LorroRix.DataStream.Impl.TslTimingOfficial
{
    /// <summary>
    /// Replayer without a timing server: it only loads messages into a flat list, and the base
    /// hooks that would write or log are turned off.
    /// </summary>
    public class TslTimingOfficialReplayer :
      TslTimingOfficialBase,
      IReplayer,
      IDataStreamContext
    {
        #region Fields
        private List<RawReplayerMessage> _rawMessagesToReplay;
        #endregion Fields

        #region PublicConstructors
        public TslTimingOfficialReplayer(IDataStreamConfig config, Event ev, Session session,
          RaceItem raceStart, bool convertPassingTimeToTimeOfTheDay, ILorroRixModel mdl, Guid instanceId)
          : base(config, ev, session, raceStart, convertPassingTimeToTimeOfTheDay, instanceId, mdl)
        {
            // With no config, the session filter is null and auto session is off.
            var cfgSrv = mdl.ConfigMng.GetValue();
            SessionAutoFilter = cfgSrv?.AutoSessionFilter;
            IsSessionAutoEnabled = cfgSrv?.AutoSessionEnabled ?? false;
            _srvDataStreamBase = _mdl.SrvReplayerLogs;
        }

        #endregion PublicConstructors


        #region Properties
        public IEnumerable<RawReplayerMessage> RawMessagesToReplay
        {
            get
            {
                return _rawMessagesToReplay;
            }
        }
        #endregion Properties

        #region PublicMethods
        public void InitializeReplay(ObjectData.Types.FifoDataStream fifos)
        {
            _fifos = fifos;
        }

        /// <summary>
        /// Prepare all the logs contained in the <see cref="rawData"/> parameter<seealso cref="System.Byte"/>.
        /// </summary>
        /// <param name="rawData">Logs to be replayed.</param>
        /// <param name="err">Error message raised by the function</param>
        /// <returns>true if there were no error</returns>
        public bool PrepareDataToReplay(Byte[] rawData, out string err)
        {
            // On success err holds whatever the loader reported, so a non-null err does not mean
            // failure.
            err = null;
            if (rawData == null)
            {
                err = @"There is no data to replay";
                return false;
            }
            _rawMessagesToReplay = new List<RawReplayerMessage>();
            try
            {
                _rawMessagesToReplay = TslTimingOfficialHelper.LoadLogsToReplay(rawData, out err);
                // An empty or null load counts as failure even when no exception was thrown.
                return !_rawMessagesToReplay.IsNullOrEmpty();
            }
            catch (Exception exc)
            {
                err = exc.Message;
                return false;
            }
        }
        #endregion PublicMethods

        #region ProtectedMethods
        /// <summary>
        /// Left empty on purpose, so replayed messages never go into the fifos through the base
        /// class.
        /// </summary>
        protected override void EnqueueMessage(string message, DateTime timestamp)
        {
            // Do nothing. There is no server here to direct write the _fifos content                       
        }

        protected override void LogMessage(DateTime receiveDateTime, string msg)
        {
            // Do nothing. There is no server here to write logs                       
        }

        protected override void OnCxStatusChanged(DataStreamStatusEventArgs args)
        {
            // Do nothing. There is no status for the replayer                                      
        }
        #endregion ProtectedMethods
    }
}
