/*
 * Owns the add-in's single config object. It loads the config once at construction and saves it
 * when a ProxyConfigChanged or SaveConfig message arrives on the MVP message bus.
 */
using Atom.Office.AddIn.MvpMessage;
using NLog;
using LorroRix.Addin.MvpMsgArgs;
using System;

namespace LorroRix.Addin.Services
{
    public class ServiceConfig : IMvpMsgObject
    {
        private readonly ILogger _logger;
        private readonly LorroRixAddinConfig _config;
        private readonly MvpMsgManager _eventManager;
        public ServiceConfig(ILogger logger, MvpMsgManager eventManager)
        {
            _config = new LorroRixAddinConfig();
            _logger = logger;
            _eventManager = eventManager;
            _eventManager.Subscribe("ProxyConfigChanged", this, MsgPriority.Major);
            _eventManager.Subscribe("SaveConfig", this, MsgPriority.Major);
            try
            {
                // A corrupt or unreadable file is only logged, leaving the defaults in use.
                _config.LoadConfig();
            }
            catch (Exception ex)
            {
                _logger.Warn($"ServiceConfig err: {ex.Message}");
            }
        }

        public LorroRixAddinConfig Config => _config;

        public void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case "ProxyConfigChanged":
                        if (args is ProxyConfigChanged proxyConfigChanged)
                        {
                            // The new port is stored and written to disk at once. ServiceApiProxy
                            // handles the same message to rebuild its clients.
                            _config.PortNumber = proxyConfigChanged.PortNumber;
                            _config.SaveConfig();
                        }
                        break;
                    case "SaveConfig":
                        _config.SaveConfig();
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("ServiceConfig.OnMvpMsgreceived err: " + ex.Message);
            }
        }

        public void SendMvpMsg(string message, object args)
        {
            // A null or empty message is dropped without reaching the bus.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            _eventManager.Send(message, args);
        }
    }
}
