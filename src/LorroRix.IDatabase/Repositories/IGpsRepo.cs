/*
 * GPS infos are read for a list of lap ids and written in a batch.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IGpsRepo
{
    IEnumerable<GpsInfo> GetAllGpsInfos(List<long> lapIds);
    IEnumerable<GpsInfo> SetGpsInfos(IEnumerable<GpsInfo> gpsInfos);
}
