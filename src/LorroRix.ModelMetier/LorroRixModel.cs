/*
 * Acts as the server's model: it holds the database manager and gRPC server manager it is given,
 * builds a config manager and a lap extrapolation manager, and exposes service instances resolved
 * from the Kernel. Init must run first, because it resolves every service, loads the config file,
 * updates the stored minimum version and picks the local or gRPC RPC host. In local mode Init
 * opens the database at once. Otherwise ConnectToDatabase opens it and, only on success, restarts
 * the RPC host with settings taken from the service config.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Communication.Rpc;
using Grpc.Core;
using LorroRix.ModelMetier.DataManager;
using LorroRix.ModelMetier.Service;
using LorroRix.ModelMetier.Service.Grpc;
using System;
using System.Threading;

namespace LorroRix.ModelMetier
{
    using System.IO;

    using Atom.Network.Grpc.Server;

    using LorroRix.IDatabase;
    using LorroRix.IService;
    using LorroRix.IService.DataManager;
    using LorroRix.ObjectData;

    public class LorroRixModel : Model, ILorroRixModel
    {
        #region Members

        protected IGrpcServerManager _grpcServer;
        /// <summary>
        /// Injected through the constructor; ConnectToDB returns false when it is null, so the
        /// model can exist without a database.
        /// </summary>
        protected IDbManager _dbManager;

        /// <summary>
        /// Defaults to false; in the shown code only LorroRixModelLocal sets it, which decides the
        /// RPC host type and when the database is opened in Init.
        /// </summary>
        protected bool _isLocal;

        /// <summary>
        /// Points at the server config file but holds no value until Init calls Read.
        /// </summary>
        protected ILorroRixConfigManager<LorroRixConfig> _configMng;
        protected ILapExtrapolatedManager _lapExtrapolatedManager;

        protected IServiceConfig _srvConfig;

        /// <summary>
        /// Chosen in Init by mode, and stopped and restarted by ConnectToDatabase.
        /// </summary>
        private IServiceHostRpcServer _srvHostRpcServer;
        private IServiceEventSession _srvEventSession;
        private IServiceTrack _srvTrack;
        /// <summary>
        /// Every service field below stays null until Init resolves it from the Kernel, so the
        /// matching properties return null before then.
        /// </summary>
        private IServiceDataStream _srvdataStream;
        private IServiceCarDriver _srvCarDriver;
        private IServiceTimes _srvTimes;
        private IServiceRaceItem _srvRaceItem;
        private IServiceRaceMessage _srvRaceMsg;
        private IServiceReplayerLogs _srvReplayerLogs;
        private IServiceReplayerLogsWithTimingServer _srvReplayerLogsWithTimingServer;
        private IServiceCustomFieldValue _srvCustomFieldValue;
        private IServiceCustomView _srvCustomView;
        private IServiceGps _srvGps;
        private IServiceGpsLivePosition _srvGpsLivePosition;
        private IServiceVideoStream _srvVideoStream;
        private IServiceTextMessage _srvTextMessage;
        private IServiceMediaRecord _srvMediaRecord;
        private IServiceClass _srvClass;
        private IServiceImport _srvImport;
        private IServicePitBoard _srvPitBoard;
        private IServiceReport _srvReport;

        #endregion members

        #region Constructor

        /// <summary>
        /// Only stores dependencies and builds managers; nothing is read, resolved or connected
        /// until Init runs.
        /// </summary>
        public LorroRixModel(IGrpcServerManager grpcServer, IDbManager dbManager)
        {
            _configMng = new LorroRixConfigManager { FilePath = PathTools.GetApplicationLocalAppDataPath("\\Server\\Config\\ServerConfig.xml", false) };

            _lapExtrapolatedManager = new LapExtrapolatedManager();

            _dbManager = dbManager;
            _grpcServer = grpcServer;
        }
        #endregion

        #region Properties

        public override bool IsLocalMode
        {
            get
            {
                return _isLocal;
            }
        }

        /// <summary>
        /// Handed to the database manager each time ConnectToDB runs, so a handler set later
        /// reaches it only on the next connection.
        /// </summary>
        public Action<string> UpdateStatus { get; set; }

        public ILorroRixConfigManager<LorroRixConfig> ConfigMng
        {
            get
            {
                return _configMng;
            }
        }

        public ILapExtrapolatedManager LapExtrapolatedManager
        {
            get
            {
                return _lapExtrapolatedManager;
            }
        }

        public IServiceConfig SrvConfig
        {
            get
            {
                return _srvConfig;
            }
        }

        public IGrpcServerManager GrpcServer
        {
            get
            {
                return _grpcServer;
            }
        }

        public IServiceHostRpcServer SrvHostRpcServer
        {
            get
            {
                return _srvHostRpcServer;
            }
        }

        public IServiceEventSession SrvEventSession
        {
            get
            {
                return _srvEventSession;
            }
        }

        public IServiceTrack SrvTrack
        {
            get
            {
                return _srvTrack;
            }
        }

        public IServiceDataStream SrvDataStream
        {
            get
            {
                return _srvdataStream;
            }
        }

        public IServiceCarDriver SrvCarDriver
        {
            get
            {
                return _srvCarDriver;
            }
        }

        public IServiceTimes SrvTimes
        {
            get
            {
                return _srvTimes;
            }
        }

        public IServiceRaceItem SrvRaceItem
        {
            get
            {
                return _srvRaceItem;
            }
        }

        public IServiceRaceMessage SrvRaceMsg
        {
            get
            {
                return _srvRaceMsg;
            }
        }

        public IServiceReplayerLogs SrvReplayerLogs
        {
            get
            {
                return _srvReplayerLogs;
            }
        }

        public IServiceReplayerLogsWithTimingServer SrvReplayerLogsWithTimingServer
        {
            get
            {
                return _srvReplayerLogsWithTimingServer;
            }
        }

        public IServiceCustomFieldValue SrvCustomFieldValue
        {
            get
            {
                return _srvCustomFieldValue;
            }
        }

        public IServiceCustomView SrvCustomView
        {
            get
            {
                return _srvCustomView;
            }
        }

        public IServiceGps SrvGps
        {
            get
            {
                return _srvGps;
            }
        }

        public IServiceGpsLivePosition SrvGpsLivePosition
        {
            get
            {
                return _srvGpsLivePosition;
            }
        }

        public IServiceVideoStream SrvVideoStream
        {
            get
            {
                return _srvVideoStream;
            }
        }

        public IServiceTextMessage SrvTextMessage
        {
            get
            {
                return _srvTextMessage;
            }
        }

        public IServiceMediaRecord SrvMediaRecord
        {
            get
            {
                return _srvMediaRecord;
            }
        }

        public IServiceClass SrvClass
        {
            get
            {
                return _srvClass;
            }
        }

        public IServiceImport SrvImport
        {
            get
            {
                return _srvImport;
            }
        }

        public IServicePitBoard SrvPitBoard
        {
            get
            {
                return _srvPitBoard;
            }
        }

        public IServiceReport SrvReport
        {
            get
            {
                return _srvReport;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Closes the injected database manager; unlike ConnectToDB, it does not check for null.
        /// </summary>
        public void CloseDb()
        {
            _dbManager.Close();
        }

        /// <summary>
        /// Resolves every service first, because ConnectToDB below reads _srvConfig and would fail
        /// if it ran earlier.
        /// </summary>
        public override void Init()
        {
            _srvConfig = Kernel.Resolve<IServiceConfig>();
            _srvEventSession = Kernel.Resolve<IServiceEventSession>();
            _srvTrack = Kernel.Resolve<IServiceTrack>();
            _srvdataStream = Kernel.Resolve<IServiceDataStream>();
            _srvCarDriver = Kernel.Resolve<IServiceCarDriver>();
            _srvTimes = Kernel.Resolve<IServiceTimes>();
            _srvRaceItem = Kernel.Resolve<IServiceRaceItem>();
            _srvRaceMsg = Kernel.Resolve<IServiceRaceMessage>();
            _srvReplayerLogs = Kernel.Resolve<IServiceReplayerLogs>();
            _srvReplayerLogsWithTimingServer = Kernel.Resolve<IServiceReplayerLogsWithTimingServer>();
            _srvCustomFieldValue = Kernel.Resolve<IServiceCustomFieldValue>();
            _srvCustomView = Kernel.Resolve<IServiceCustomView>();
            _srvGps = Kernel.Resolve<IServiceGps>();
            _srvVideoStream = Kernel.Resolve<IServiceVideoStream>();
            _srvGpsLivePosition = Kernel.Resolve<IServiceGpsLivePosition>();
            _srvTextMessage = Kernel.Resolve<IServiceTextMessage>();
            _srvMediaRecord = Kernel.Resolve<IServiceMediaRecord>();
            _srvClass = Kernel.Resolve<IServiceClass>();
            _srvImport = Kernel.Resolve<IServiceImport>();
            _srvPitBoard = Kernel.Resolve<IServicePitBoard>();
            _srvReport = Kernel.Resolve<IServiceReport>();

            // A missing or unreadable file can leave no value. A default LorroRixConfig is stored
            // then, so that config below is never null.
            _configMng.Read(true);

            if (_configMng.GetValue() == null)
            {
                _configMng.SetValue(new LorroRixConfig());
            }

            var config = _configMng.GetValue();
            var minVersion = config.MinimumVersion;
            var curVers = AtomAssemblyInfo.AssemblyVersion;
            if (StringTools.IsVersionGreaterOrEqual(curVers, minVersion, 3))
            {
                var index = curVers.LastIndexOf(".", StringComparison.Ordinal);
                curVers = curVers.Substring(0, index);
                config.MinimumVersion = curVers;
                _configMng.SetValue(config);
            }

            // Local mode connects to the database here. The other mode leaves that to
            // ConnectToDatabase, which also starts the host resolved here.
            if (IsLocalMode)
            {
                _srvHostRpcServer = Kernel.Resolve<ServiceRpcServerLocal>("ServiceRpcServerLocal");
                ConnectToDB();
            }
            else
            {
                _srvHostRpcServer = Kernel.Resolve<ServiceHostGrpcServer>("ServiceRpcServer");
            }
        }

        /// <summary>
        /// Needs Init to have run, since it uses _srvHostRpcServer and _srvConfig. If the database
        /// cannot be opened, it logs and leaves the RPC host as it was.
        /// </summary>
        public override void ConnectToDatabase()
        {
            if (!ConnectToDB())
            {
                Logger.Error("Unable to start the server beacause the database is not available.");
                return;
            }

            // Modify the minimum number of threads in the ThreadPool
            ThreadPool.SetMinThreads(40, 20);

            // Stopping before starting means every call restarts the host with the settings read
            // from the current config.
            _srvHostRpcServer.StopRpcServer();
            var cfg = _srvConfig.Config;
            // The connect mode is always gRPC; the Wcf-named port and URI fields are used as the
            // gRPC endpoint.
            var cfgServer = new Atom.Network.Communication.Rpc.RpcServerConfiguration()
            {
                ConnectMode = RpcConnectMode.Grpc,
                Port = cfg.WcfPortServer,
                UriServer = cfg.WcfUriServer,
                MaxBufferPoolSize = cfg.MaxBufferPoolSize,
                UseRawMessages = cfg.UseRawMessages,
                MaxDegreeOfParallelism = cfg.MaxDegreeOfParallelism,
            };

            _srvHostRpcServer.StartRpcServer(cfgServer);
        }

        /// <summary>
        /// Returns the database manager's connection result, or false without side effects when no
        /// manager was injected.
        /// </summary>
        private bool ConnectToDB()
        {
            if (_dbManager == null)
            {
                return false;
            }
            _dbManager.UpdateStatus = UpdateStatus;
            // Creates the local Database folder so that the fallback path and the copy target
            // below have a directory.
            var localPath = PathTools.GetApplicationLocalAppDataPath("Database", false);
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            // Used twice: under local app data as the fallback database, and under the application
            // folder as the bundled copy.
            var dbFileName = "\\Database\\LorroRix.db";
            var dbPath = _srvConfig.Config.UrlDataBase;
            var result = LorroRixConfig.IsValidDatabaseURL(dbPath);
            // An invalid configured URL does not stop the connection. The local app data file is
            // used instead, and the validation message is logged as a warning.
            if (result.IsFailure)
            {
                dbPath = PathTools.GetApplicationLocalAppDataPath(dbFileName, false);
                Logger.Warn(result.ErrorMsg);
            }

            var backupDataBaseFile = PathTools.GetFullPathFromApplication(dbFileName);

            // Seeds a missing database from the bundled copy. An existing file is never
            // overwritten, and if neither file exists, the manager gets the path unchanged.
            if (!File.Exists(dbPath) && File.Exists(backupDataBaseFile))
            {
                File.Copy(backupDataBaseFile, dbPath);
            }

            return _dbManager.InitConnection(dbPath);
        }

        #endregion methods
    }
}
