/*
 * Singleton manager for track records built on ManagerBase, keyed by each track's Id.
 */
using NLog;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Core
{
    public class ManagerTracks : ManagerBase<ISeTrack>
    {
        private static ManagerTracks _instance;

        private ManagerTracks()
        {
        }

        public static ManagerTracks Instance
        {
            get
            {
                // Padlock is inherited from the base class, so creation shares that lock.
                lock (Padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new ManagerTracks();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// A negative long Id would wrap to a very large ulong key under an unchecked cast.
        /// </summary>
        protected override ulong GetId(ISeTrack value)
        {
            return (ulong)value.Id;
        }
    }
}
