/*
 * Carries a data stream status change to event handlers, with an optional error message and flags
 * for stopping the stream and for a lost connection; every value is fixed at construction.
 */
using System;
using LorroRix.StaticData;

namespace LorroRix.IService.DataStream
{
    public class DataStreamStatusEventArgs : EventArgs
    {
        public DataStreamStatusEventArgs(DataStreamStatus status, string err = null, bool stopStreaming = false)
        {
            Status = status;
            ErrMsg = err;
            StopStreaming = stopStreaming;
        }

        /// <summary>
        /// Also sets ConnectionLost, which the shorter constructor leaves false.
        /// </summary>
        public DataStreamStatusEventArgs(DataStreamStatus status, string err, bool stopStreaming, bool connectionLost) : this(status, err, stopStreaming)
        {
            ConnectionLost = connectionLost;
        }

        public DataStreamStatus Status { get; }
        public string ErrMsg { get; }
        public bool StopStreaming { get; }
        public bool ConnectionLost { get; }
    }
}
