/*
 * Controls a session's live data stream: it stores and reads the stream config, starts and stops
 * it, and reports its status and the data source's current session id. Through its base interfaces
 * it also takes auto-session settings and car pushes.
 */
using System;
using System.Collections.Generic;
using Atom.Core;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.ObjectData.DataStream;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceDataStream : Atom.Mvp.IService, IServiceAutoSession, IServiceDataStreamBase
    {
        public DataStreamStatus Status { get; }
        public long DataSourceCurrentSessionId { get; }
        public DataStreamConfig SetDataStreamConfig(DataStreamConfig dataStreamConfig, out string errMsg);
        public DataStreamConfig GetDataStreamConfig(long sessionId);
        public bool Start(long sessionId, Guid instanceId, out string err);
        public bool Stop(long sessionId, out string err);
        public void UpdateMapCarsInfo(IEnumerable<Car> cars);
    }
}
