using System;
using System.Collections.Generic;

namespace LorroRix.IService.DataStream
{
    /// <summary>
    /// Replay that follows a cursor over messages grouped by a long key, with clients asking for
    /// data through the timing server.
    /// </summary>
    public interface IReplayerWithTimingServer : IDataStreamContext
    {
        /// <summary>
        /// This will return the RawData to replay prepared by PrepareDataToReplay method
        /// </summary>
        public Dictionary<long, List<RawReplayerMessage>> RawMessagesToReplay { get; }

        /// <summary>
        /// Cursor is the current position in the grouped messages; SetCursorAtRacetime moves it.
        /// </summary>
        public int Cursor { get; set; }

        public long ReplayerPreviousRaceTime { get; set; }

        public bool IsMovingCursor { get; }

        public DateTime StartLogDatetime { get; }

        public DateTime StartReplayLogDatetime { get; set; }

        /// <summary>
        /// This method is used to prepare data to replay contained in a file.
        /// </summary>
        public bool PrepareDataToReplay(byte[] rawData, out string err);

        /// <summary>
        /// Moves the cursor to racetime and returns the messages to send. cancelWaitForNextLog cuts
        /// short any wait already pending.
        /// </summary>
        public IEnumerable<RawReplayerMessage> SetCursorAtRacetime(double racetime, Action cancelWaitForNextLog);

        /// <summary>
        /// Works out the reply messages for one client's request.
        /// </summary>
        public IEnumerable<RawReplayerMessage> HandleClientRequest(Guid clientId, string request);

        /// <summary>
        /// Lists the clients that should receive the given message.
        /// </summary>
        public IEnumerable<Guid> GetClientListToSendMessage(RawReplayerMessage result);

        /// <summary>
        /// Messages to send to a client that has just connected.
        /// </summary>
        public IEnumerable<RawReplayerMessage> WelcomeClient(Guid clientId);
    }
}
