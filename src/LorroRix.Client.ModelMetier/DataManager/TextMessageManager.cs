/*
 * Holds text messages in a hierarchical concurrent dictionary where each message is keyed by its
 * Id and filed under a session id parent key. Each method is a one-line forward to the base class.
 */
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;

using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class TextMessageManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, TextMessage>, ITextMessageManager
    {
        #region Constructors

        public TextMessageManager()
            : base()
        {
        }

        #endregion

        #region Methods

        public IEnumerable<TextMessage> GetAllTextMessageBySession(long sessionId)
        {
            return GetValueByParent(sessionId);
        }

        public TextMessage GetTextMessage(long id)
        {
            return GetValue(id);
        }

        public void SetTextMessage(TextMessage item)
        {
            // Null messages are dropped silently.
            if (item == null)
            {
                return;
            }
            AddValue(item.Id, item);
        }

        public void DeleteTextMessage(long id)
        {
            DeleteValue(id);
        }

        public void DeleteTextMessageBySession(long sessionId)
        {
            // Clears a session's messages through the parent key rather than by scanning values.
            DeleteByParent(sessionId);
        }

        #endregion
    }
}
