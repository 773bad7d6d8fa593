/*
 * Holds the application configuration through the model's ConfigMng and reacts to edits. Assigning
 * Config stores the new value, applies changed auto-session and camera-box settings to running
 * services, then writes asynchronously. SaveConfig and LoadConfig write and read synchronously and
 * only log a warning when that fails, so callers get no error signal.
 */
using Atom.Mvp;
using LorroRix.IService;
using LorroRix.ObjectData;
using System.Runtime.Versioning;
using Atom.Core;

namespace LorroRix.ModelMetier.Service
{
  public class ServiceConfig : Service<LorroRixModel>, IServiceConfig
  {
    public ServiceConfig()
    {
    }

    public LorroRixConfig Config
    {
      get
      {
        return Mdl.ConfigMng.GetValue();
      }
      set
      {
        // The old value must be read before SetValue; otherwise the comparison below would see no
        // difference and no service would be updated.
        var oldValue = Mdl.ConfigMng.GetValue();
        Mdl.ConfigMng.SetValue(value);
        CheckConfigChangesAndDoAction(value, oldValue);
        Mdl.ConfigMng.WriteAsynchrone();
      }
    }

    public void SaveConfig()
    {
      try
      {
        Mdl.ConfigMng.Write();
      }
      catch (Exception ex)
      {
        Logger.Warn($"Error in method {nameof(ServiceConfig)}.{nameof(SaveConfig)}. Message: {ex.Message}");
      }
    }

    public void LoadConfig()
    {
      try
      {
        Mdl.ConfigMng.Read();
      }
      catch (Exception ex)
      {
        Logger.Warn($"Error in method {nameof(ServiceConfig)}.{nameof(LoadConfig)}. Message: {ex.Message}");
      }
    }

    #region Private
    private void CheckConfigChangesAndDoAction(LorroRixConfig? newConfig, LorroRixConfig? oldValue)
    {
      // If either config is null, nothing is applied. Auto-session settings go to both the live
      // data stream and the replayer logs so the two stay in step, and toggling CamBoxEnabled
      // starts or stops the video server.
      if (newConfig != null && oldValue != null)
      {
        if (oldValue.AutoSessionEnabled != newConfig.AutoSessionEnabled)
        {
          Mdl.SrvDataStream.SetAutoSessionEnabledOnCurrentDataStream(newConfig.AutoSessionEnabled);
          Mdl.SrvReplayerLogs.SetAutoSessionEnabledOnCurrentDataStream(newConfig.AutoSessionEnabled);
        }
        if (oldValue.AutoSessionFilter != newConfig.AutoSessionFilter)
        {
          Mdl.SrvDataStream.SetAutoSessionFilterOnCurrentDataStream(newConfig.AutoSessionFilter);
          Mdl.SrvReplayerLogs.SetAutoSessionFilterOnCurrentDataStream(newConfig.AutoSessionFilter);
        }
        if (oldValue.CamBoxEnabled != newConfig.CamBoxEnabled)
        {
          if (newConfig.CamBoxEnabled)
          {
            Mdl.SrvVideoStream.StartServer();
          }
          else
          {
            Mdl.SrvVideoStream.StopServer();
          }
        }
      }
    }
    #endregion Private
  }
}
