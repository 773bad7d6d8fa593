/*
 * Gathers the server-side services behind one model object. It holds the config manager, the
 * extrapolated lap store, one service for each domain area (cars and drivers, classes, events and
 * sessions, times, tracks, live data streams, both replayers, video, GPS, the RPC host) and the
 * gRPC server manager. IDataStreamFactory and IReplayerFactory both receive this model as a
 * parameter.
 */
using Atom.Core;
using Atom.Network.Grpc.Server;
using LorroRix.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface ILorroRixModel
    {
        public ILorroRixConfigManager<LorroRixConfig> ConfigMng { get; }
        public bool IsLocalMode { get; }  //indicates if the server is started in the same computer as the client  
        public ILapExtrapolatedManager LapExtrapolatedManager { get; }
        public IServiceCarDriver SrvCarDriver { get; }
        public IServiceClass SrvClass { get; }
        public IServiceConfig SrvConfig { get; }
        public IServiceCustomFieldValue SrvCustomFieldValue { get; }
        public IServiceCustomView SrvCustomView { get; }
        public IServiceDataStream SrvDataStream { get; }
        public IServiceEventSession SrvEventSession { get; }
        public IServiceGps SrvGps { get; }
        public IServiceGpsLivePosition SrvGpsLivePosition { get; }
        public IServiceImport SrvImport { get; }
        public IServiceMediaRecord SrvMediaRecord { get; }
        public IServiceRaceItem SrvRaceItem { get; }
        public IServiceRaceMessage SrvRaceMsg { get; }
        public IServiceReplayerLogs SrvReplayerLogs { get; }
        /// <summary>
        /// Separate from SrvReplayerLogs; this service is also an ITimingClient for a timing
        /// server.
        /// </summary>
        public IServiceReplayerLogsWithTimingServer SrvReplayerLogsWithTimingServer { get; }
        public IServiceTextMessage SrvTextMessage { get; }
        public IServiceTimes SrvTimes { get; }
        public IServiceTrack SrvTrack { get; }
        public IServiceVideoStream SrvVideoStream { get; }
        public IServiceHostRpcServer SrvHostRpcServer { get; }

        public IGrpcServerManager GrpcServer { get; }
    }
}
