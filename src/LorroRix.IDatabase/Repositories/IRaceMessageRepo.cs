/*
 * Race messages are read per session, written in a batch and deleted by ids.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IRaceMessageRepo
{
    IEnumerable<RaceMessage> GetAllRaceMessageBySession(long sessionId);
    IEnumerable<RaceMessage> SetRaceMessages(IEnumerable<RaceMessage> rms);
    bool DeleteAllRaceMessage(IEnumerable<long> ids);
}
