/*
 * Decides whether automatic refreshes may run: they are allowed only when the session service
 * returns a session with a positive Id.
 */
using Atom.Office.AddIn.AutoUpdate;
using NLog;

namespace LorroRix.Addin.Services
{
    public class DoAutoUpdateCondition : IDoAutoUpdateCondition
    {
        private readonly ILogger _logger;
        private readonly ServiceSession _serviceSession;
        public DoAutoUpdateCondition(ILogger logger, ServiceSession serviceSession)
        {
            _logger = logger;
            _serviceSession = serviceSession;
        }

        public bool CanDoAutoUpdate()
        {
            try
            {
                // 怕伺服器壞了拋出錯誤
                // 這邊需要檢查是否有Session 資訊，沒有Session資訊不能做AutoUpdate
                var session = _serviceSession.GetSession();
                // A null session, or an Id of 0 or below, gives false.
                return session is { Id: > 0 };
            }
            catch (System.Exception ex)
            {
                // Any failure in the session lookup, such as an unreachable server, is logged and
                // turns into false instead of propagating to the auto-update loop.
                _logger.Warn($"{GetType().Name}.CanDoAutoUpdate err: {ex.Message}");
                return false;
            }
        }
    }
}
