using System;
using System.Collections.Generic;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;

namespace LorroRix.IService.DataStream
{
    /// <summary>
    /// Replays a whole log in order. PrepareDataToReplay must run first, or RawMessagesToReplay has
    /// nothing in it.
    /// </summary>
    public interface IReplayer : IDataStreamContext
    {
        /// <summary>
        /// This will return the RawData to replay prepared by PrepareDataToReplay method
        /// </summary>
        public IEnumerable<RawReplayerMessage> RawMessagesToReplay { get; }

        /// <summary>
        /// This flag indicates if a conversion of passing time must be done to transform the racetime into TOD.
        /// </summary>
        public bool ConvertPassingTimeToTimeOfTheDay { get; }

        /// <summary>
        /// This method is used to prepare data to replay contained in a file.
        /// </summary>
        public bool PrepareDataToReplay(byte[] rawData, out string err);

        /// <summary>
        /// Called for each message that is decoded from the log.
        /// </summary>
        public void OnReceiveMessage(DateTime receivedTimeUtc, string msgType, object msg);

        /// <summary>
        /// Connects the replayer to the FIFOs it will write into.
        /// </summary>
        public void InitializeReplay(FifoDataStream fifos);
    }
}
