/*
 * Pit board presets, read as one list that is not scoped to an event or session.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IPitBoardRepo
{
    IEnumerable<PitBoardPreset> GetAllPresets();
    IEnumerable<PitBoardPreset> SetPresets(IEnumerable<PitBoardPreset> presets);
    bool DeletePresets(IEnumerable<long> presetIds);
}
