/*
 * Singleton manager for session records built on ManagerBase; it treats the first stored session
 * as the current one.
 */
using NLog;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core
{
    public class ManagerSessions : ManagerBase<ISeSession>
    {
        private static ManagerSessions _instance;

        private ManagerSessions()
        {
        }

        public static ManagerSessions Instance
        {
            get
            {
                lock (Padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new ManagerSessions();
                    }
                }

                return _instance;
            }
        }

        public ISeSession CurrentSession => GetFirst();

        /// <summary>
        /// Gives -1 when GetFirst finds no session, so callers can test for no session without a
        /// null check.
        /// </summary>
        public long GetId()
        {
            var session = Instance.GetFirst();

            if (session == null)
            {
                return -1;
            }

            return session.Id;
        }

        /// <summary>
        /// A long Id is cast to ulong, which in an unchecked context turns a negative Id such as -1
        /// into a very large key.
        /// </summary>
        protected override ulong GetId(ISeSession value)
        {
            return (ulong)value.Id;
        }
    }
}
