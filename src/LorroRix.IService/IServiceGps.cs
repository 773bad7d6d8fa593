/*
 * Fetches GPS info for a list of lap ids.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceGps : Atom.Mvp.IService
    {
        IEnumerable<GpsInfo> GetAllGpsInfos(List<long> lapIds);
    }
}
