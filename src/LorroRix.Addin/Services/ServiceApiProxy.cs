using Atom.Office.AddIn.MvpMessage;
using NLog;
using LorroRix.Addin.MvpMsgArgs;
using LorroRix.Client.WebApiProxy;
using System;

namespace LorroRix.Addin.Services
{
    public class ServiceApiProxy : IMvpMsgObject
    {
        private readonly ILogger _logger;
        private readonly MvpMsgManager _eventManager;

        /// <summary>
        /// Applied to every client that SetPort creates. The clients from the field initializers
        /// below never receive it.
        /// </summary>
        private readonly int _timeout = 1000; // 設定timeout時間
        private CarsApi _carsApi = new CarsApi();
        private LapsApi _lapsApi = new LapsApi();
        private StintApi _stintsApi = new StintApi();
        private SessionApi _sessionApi = new SessionApi();
        private LicenseApi _licenseApi = new LicenseApi();
        private TrackApi _trackApi = new TrackApi();

        public ServiceApiProxy(ILogger logger, MvpMsgManager mvpMsgManager)
        {
            InstanceId = Guid.NewGuid(); //unique instance id
            _logger = logger;
            _eventManager = mvpMsgManager;
            // ServiceConfig subscribes to the same message, so a port change both re-targets these
            // clients and saves the new port.
            _eventManager.Subscribe("ProxyConfigChanged", this, MsgPriority.Major);
        }

        public Guid InstanceId { get; }
        public LapsApi LapsApi => _lapsApi;
        public StintApi StintsApi => _stintsApi;
        public CarsApi CarsApi => _carsApi;
        public SessionApi SessionApi => _sessionApi;
        public LicenseApi LicenseApi => _licenseApi;
        public TrackApi TrackApi => _trackApi;

        public void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                if (message == "ProxyConfigChanged")
                {
                    // Messages whose args are not ProxyConfigChanged are ignored.
                    if (args is ProxyConfigChanged config)
                    {
                        SetPort(config.PortNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn($"{GetType().Name}.OnMvpMsgreceived error: {ex.Message}");
            }
        }

        public void SendMvpMsg(string message, object args)
        {
            _eventManager?.Send(message, args);
        }

        public void SetPort(int portNumber)
        {
            var hostName = $"http://localhost:{portNumber}";
            _licenseApi = new LicenseApi(hostName);
            _licenseApi.Timeout = _timeout;
            _carsApi = new CarsApi(hostName);
            _carsApi.Timeout = _timeout;
            _lapsApi = new LapsApi(hostName);
            _lapsApi.Timeout = _timeout;
            _sessionApi = new SessionApi(hostName);
            _sessionApi.Timeout = _timeout;
            _stintsApi = new StintApi(hostName);
            _stintsApi.Timeout = _timeout;
            _trackApi = new TrackApi(hostName);
            _trackApi.Timeout = _timeout;
        }
    }
}
