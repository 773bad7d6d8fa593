/*
 * Reads race items per session, saves them in bulk and deletes them by an array of ids, with an
 * error message out.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceRaceItem : Atom.Mvp.IService
    {
        IEnumerable<RaceItem> GetAllRaceItems(long sessionId);
        IEnumerable<RaceItem> SetRaceItems(IEnumerable<RaceItem> raceItems, out string errMsg);
        bool DeleteRaceItems(long[] raceItems, out string errMsg);
    }
}
