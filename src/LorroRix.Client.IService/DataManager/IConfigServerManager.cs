namespace LorroRix.Client.IService.DataManager;

public interface IConfigServerManager : IDataManager<LorroRixConfig>
{
    LorroRixConfig GetConfig();
    /// <summary>
    /// isAdmin travels with the config on every set.
    /// </summary>
    void SetConfig(LorroRixConfig config, bool isAdmin);
}
