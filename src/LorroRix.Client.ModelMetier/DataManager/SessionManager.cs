/*
 * Keeps sessions in a concurrent dictionary keyed by session Id and lists them, either all of them
 * or those of one event in date order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class SessionManager : DataManagerConcurrentDictionnaryReadOnly<long, Session>, ISessionManager
    {
        public SessionManager() : base()
        {
        }

        #region ISessionManager membres

        public IEnumerable<Session> GetAllSessions()
        {
            return Values ?? Enumerable.Empty<Session>();
        }

        public IEnumerable<Session> GetAllSessionsByEvent(long eventId)
        {
            // Filters on EventId, sorts ascending by DateSession and copies the result to an
            // array, so it does not change when sessions are later added or removed. With no match
            // the result is an empty array.
            return Values?.Where(s => s.EventId == eventId).OrderBy(s => s.DateSession).ToArray() ?? Enumerable.Empty<Session>();
        }

        public void SetSession(Session item)
        {
            if (item == null)
            {
                return;
            }

            AddValue(item.Id, item);
        }

        public void DeleteSession(long id)
        {
            // Ids of zero or below are ignored.
            if (id <= 0)
            {
                return;
            }
            DeleteValue(id);
        }

        #endregion
    }
}
