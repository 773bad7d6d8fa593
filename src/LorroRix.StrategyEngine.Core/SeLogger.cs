/*
 * Hands out one shared NLog logger named StrategyEngine, which is created lazily the first time
 * Instance is read and exposed through the Logger property.
 */
using NLog;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core
{
    public class SeLogger
    {
        private static SeLogger _instance;
        private static readonly object Padlock = new object();

        private SeLogger()
        {
            Logger = LogManager.GetLogger("StrategyEngine");
        }

        public static SeLogger Instance
        {
            get
            {
                // The check and create happen together under the lock, so concurrent first callers
                // receive the same instance and logger.
                lock (Padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new SeLogger();
                    }
                }

                return _instance;
            }
        }

        public ILogger Logger { get; private set; }
    }
}
