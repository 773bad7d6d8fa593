/*
 * Reads all pit board presets, saves them in bulk and deletes them by id, with an error message
 * out.
 */
using Atom.Mvp;
using LorroRix.ObjectData;
using System.Collections.Generic;

namespace LorroRix.IService
{
    public interface IServicePitBoard : Atom.Mvp.IService
    {
        IEnumerable<PitBoardPreset> GetAllPresets();

        IEnumerable<PitBoardPreset> SetPresets(IEnumerable<PitBoardPreset> presets, out string errMsg);

        bool DeletePresets(long[] presetIds, out string errMsg);
    }
}
