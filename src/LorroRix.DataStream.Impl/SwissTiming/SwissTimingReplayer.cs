/*
 * Replays recorded timing data through the shared processing in SwissTimingBase.
 * PrepareDataToReplay decodes a byte payload into time-ordered messages via
 * SwissTimingHelper.LoadLogsToReplay and exposes them as RawMessagesToReplay. OnReceiveMessage
 * takes one such message payload, unboxes it and hands it to the base handler. Logging and
 * connection-status callbacks have empty bodies.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.DataStream.Impl.SwissTiming.DataModel;
using LorroRix.IService;
using LorroRix.IService.DataStream;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Serializer;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml.Serialization;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    public class SwissTimingReplayer : SwissTimingBase, IReplayer

    {
        // Variables
        private List<RawReplayerMessage> _rawMessagesToReplay;

        #region Ctor
        public SwissTimingReplayer(IDataStreamConfig config, Event ev, Session session, RaceItem raceStart, bool convertPassingTimeToTimeOfTheDay, ILorroRixModel mdl, Guid instanceId)
            : base(config, ev, session, raceStart, convertPassingTimeToTimeOfTheDay, instanceId, mdl)
        {
            // The auto session filter and its enable flag come from the model's config; a null
            // config leaves the filter null and auto sessions off.
            var conf = ((IDataManager<LorroRixConfig>)mdl.ConfigMng).GetValue();
            SessionAutoFilter = conf?.AutoSessionFilter;
            IsSessionAutoEnabled = conf?.AutoSessionEnabled ?? false;

            // The model's replayer log service becomes the base class's data stream service.
            _srvDataStreamBase = _mdl.SrvReplayerLogs;
        }
        #endregion

        #region Properties
        public IEnumerable<RawReplayerMessage> RawMessagesToReplay => _rawMessagesToReplay;

        public override bool CheckLastFileNumberRead => false;
        #endregion

        #region Methods
        public void InitializeReplay(FifoDataStream fifos)
        {
            _fifos = fifos;
        }

        /// <summary>
        /// msg must be the (string, int) value tuple built by LoadLogsToReplay; any other type
        /// makes this unboxing cast throw InvalidCastException.
        /// </summary>
        public void OnReceiveMessage(DateTime receivedTimeUtc, string msgType, object msg)
        {
            (string data, int num) dataTuple = ((string data, int num))msg;
            OnReceiveMessage(receivedTimeUtc, msgType, dataTuple.data, dataTuple.num);
        }

        public bool PrepareDataToReplay(byte[] rawData, out string err)
        {
            err = null;
            if (rawData == null)
            {
                err = "There is no data to replay";
                return false;
            }

            // The fresh list is overwritten by the helper's result, which is null on failure. In
            // that case this returns false and err carries the helper's message.
            _rawMessagesToReplay = new List<RawReplayerMessage>();
            try
            {
                _rawMessagesToReplay = SwissTimingHelper.LoadLogsToReplay(rawData, out err);

                return !_rawMessagesToReplay.IsNullOrEmpty();
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Both overrides have empty bodies, so any base-class calls to them do nothing in this
        /// class.
        /// </summary>
        protected override void LogMessage(DateTime receiveDateTime, string msgCode, string msg)
        {
        }

        protected override void OnCxStatusChanged(DataStreamStatusEventArgs args)
        {
        }
        #endregion
    }
}
