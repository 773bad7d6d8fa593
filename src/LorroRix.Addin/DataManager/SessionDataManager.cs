/*
 * Holds the current session behind a private lock, so threads read and replace it as a single
 * reference. SessionId and EventId are read through the same lock, so each one comes from a single
 * consistent session object.
 */
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.DataManager
{
    public class SessionDataManager
    {
        Session _session;

        object _lock = new object();
        

        public SessionDataManager()
        {
        }
        
        public Session Session 
        { 
            get
            {
                lock(_lock)
                {
                    return _session;
                }
            }
            set
            {
                lock (_lock)
                {
                    _session = value;
                }
            }
        }

        public long SessionId
        {
            get
            {
                lock (_lock)
                {
                    // With no session set, this reads as 0. The auto-update classes compare this
                    // value against a call item's session id.
                    return _session?.Id ?? 0;
                }
            }
        }

        public long EventId
        {
            get
            {
                lock (_lock)
                {
                    return _session?.EventId ?? 0;
                }
            }
        }
    }
}
