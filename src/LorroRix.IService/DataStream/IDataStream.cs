using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.IService.DataStream
{
    /// <summary>
    /// A single source of timing data. It connects, fills the FIFOs it is given, and raises
    /// ConnectionStatusChanged as its state changes.
    /// </summary>
    public interface IDataStream : IDataStreamContext
    {
        public event EventHandler<DataStreamStatusEventArgs> ConnectionStatusChanged;

        public IDataStreamConfig Config { get; set; }

        /// <summary>
        /// Logs the raw incoming data so the log can be replayed later.
        /// </summary>
        public IDataStreamLogger Logger { get; }

        public DataStreamStatus Status { get; }

        /// <summary>
        /// Async method : Connect will connect to the data source, and then return without streaming data.
        /// </summary>
        /// <param name="fifos">FIFOs to use to store data stream into</param>
        public Task Connect(FifoDataStream fifos);

        /// <summary>
        /// Disconnect from the data source, stop the data streaming and close the files or network connection immediately.
        /// </summary>
        public void Disconnect();

        /// <summary>
        /// This method will cancel the current Connect() method and disconnect immediately from the data source,
        /// possibly with some error log if needed.
        /// </summary>
        public void CancelConnect();
    }
}
