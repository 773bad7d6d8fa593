/*
 * Reads race messages per session, saves them in bulk and deletes them by an array of ids, with an
 * error message out.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceRaceMessage : Atom.Mvp.IService
    {
        IEnumerable<RaceMessage> GetAllRaceMessages(long sessionId);
        IEnumerable<RaceMessage> SetRaceMessages(IEnumerable<RaceMessage> raceMessages, out string errMsg);
        bool DeleteRaceMessages(long[] raceMessages, out string errMsg);
    }
}
