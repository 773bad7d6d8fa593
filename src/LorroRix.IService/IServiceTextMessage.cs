/*
 * Reads text messages per session, saves them in bulk and deletes them by an array of ids, with an
 * error message out.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceTextMessage : Atom.Mvp.IService
    {
        IEnumerable<TextMessage> GetAllTextMessages(long sessionId);
        IEnumerable<TextMessage> SetTextMessages(IEnumerable<TextMessage> textMessages, out string errMsg);
        bool DeleteTextMessages(long[] textMessages, out string errMsg);
    }
}
