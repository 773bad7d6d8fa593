/*
 * Keeps pit board presets in a concurrent dictionary keyed by preset Id, with thin get, set and
 * delete wrappers over the base class.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class PitBoardPresetManager : DataManagerConcurrentDictionnaryReadOnly<long, PitBoardPreset>, IPitBoardPresetManager
    {
        public PitBoardPresetManager() : base()
        {
        }

        #region IPitBoardPresetManager membres

        public IEnumerable<PitBoardPreset> GetAllPresets()
        {
            // Falls back to an empty array if Values is null, so callers can enumerate the result
            // without a null check.
            return Values ?? Array.Empty<PitBoardPreset>();
        }

        public PitBoardPreset GetPreset(long id)
        { 
            return GetValue(id);
        }

        public void SetPreset(PitBoardPreset item)
        {
            if (item == null)
            {
                return;
            }

            AddValue(item.Id, item);
        }

        public void DeletePreset(long id)
        {
            // Ids of zero or below are ignored before DeleteValue is called.
            if (id <= 0)
            {
                return;
            }
            DeleteValue(id);
        }

        #endregion
    }
}
