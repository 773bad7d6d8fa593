/*
 * Reads, saves and deletes pit board presets through the database manager's preset repository.
 * Reading takes no filter and returns every preset the repository gives back. Failures are logged
 * through the model's logger and turned into null or false, and save and delete also put the
 * message in errMsg.
 */
using Atom.Core;
using LorroRix.IDatabase;
using LorroRix.IService;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;

namespace LorroRix.ModelMetier.Service;

public class ServicePitBoard(IDbManager db) : Atom.Mvp.Service<LorroRixModel>, IServicePitBoard
{
    #region Public Methods
    public IEnumerable<PitBoardPreset> GetAllPresets()
    {
        try
        {
            return db.PitBoardRepo.GetAllPresets();
        }
        catch (Exception ex)
        {
            Mdl.Logger.Error("GetAllPresets error " + ex.Message);
            return null;
        }
    }

    public IEnumerable<PitBoardPreset> SetPresets(IEnumerable<PitBoardPreset> presets, out string errMsg)
    {
        errMsg = null;
        try
        {
            // errMsg stays null on this early return, so a caller can tell rejected empty input
            // apart from a thrown error, which sets errMsg.
            if (presets.IsNullOrEmpty()) return null;
            return db.PitBoardRepo.SetPresets(presets);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Error("SetPresets error " + ex.Message);
            errMsg = ex.Message;
            return null;
        }
    }

    public bool DeletePresets(long[] presetIds, out string errMsg)
    {
        errMsg = null;
        try
        {
            if (presetIds.IsNullOrEmpty()) return false;
            return db.PitBoardRepo.DeletePresets(presetIds);
        }
        catch (Exception ex)
        {
            Mdl.Logger.Error("DeletePresets error " + ex.Message);
            errMsg = ex.Message;
            return false;
        }
    }
    #endregion Public Methods
}
