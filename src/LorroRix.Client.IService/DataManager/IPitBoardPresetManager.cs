/*
 * Declares a PitBoardPreset store keyed by long with list, get, set and delete.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IPitBoardPresetManager : IReadOnlyDataManager<long, PitBoardPreset>
{
    void DeletePreset(long id);
    IEnumerable<PitBoardPreset> GetAllPresets();
    PitBoardPreset GetPreset(long id);
    void SetPreset(PitBoardPreset item);
}
