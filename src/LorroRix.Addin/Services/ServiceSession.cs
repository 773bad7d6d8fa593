/*
 * Fetches the current session from the web API and hands it to the session data manager. SessionId
 * reads from that manager, not from the API. A failed fetch is logged as a warning and returns
 * null, so callers must handle a null session.
 */
using NLog;
using LorroRix.Addin.DataManager;
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.Services;

public class ServiceSession(
    ILogger logger,
    SessionDataManager sessionDataManager,
    ServiceApiProxy serviceApiProxy)
{
    private readonly ILogger _logger = logger;
    private readonly SessionDataManager _sessionDataManager = sessionDataManager;
    private readonly ServiceApiProxy _serviceApiProxy = serviceApiProxy;

    public long SessionId => _sessionDataManager.SessionId;

    public Session GetSession()
    {
        try
        {
            Session session = _serviceApiProxy.SessionApi.Session_GetSession();
            _sessionDataManager.Session = session;
            return session;
        }
        catch (Exception ex)
        {
            _logger.Warn($"{GetType().Name}.GetSession err: {ex.Message}");
            return null;
        }
    }
}
