/*
 * Creates replayers for a given stream type: a plain replayer built from the same context that
 * IDataStreamFactory takes, a replayer paired with a timing server, and the timing server itself.
 */
using System;
using NLog;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.StaticData;

namespace LorroRix.IService.DataStream
{
    public interface IReplayerFactory
    {
        /// <summary>
        /// Only this variant takes the flag for converting passing times to the current time of
        /// day.
        /// </summary>
        public IReplayer CreateReplayer(EDataStream replayerType, IDataStreamConfig dataStreamConfig, Event ev, Session session, RaceItem raceStart, Guid instanceId, bool convertPassingToCurrentTimeOfTheDay, ILorroRixModel mdl);
        
        public IReplayerWithTimingServer CreateReplayerWithServer(EDataStream replayerType, IDataStreamConfig dataStreamConfig, Event ev, Session session, RaceItem raceStart, Guid instanceId, ILorroRixModel mdl);

        /// <summary>
        /// The server takes the ITimingClient that handles client requests and new clients, plus an
        /// NLog logger, instead of the model and session context.
        /// </summary>
        public ITimingServer CreateTimingServer(EDataStream replayerType, ITimingClient timingClient, IDataStreamConfig dataStreamConfig, Logger logger);
    }
}
