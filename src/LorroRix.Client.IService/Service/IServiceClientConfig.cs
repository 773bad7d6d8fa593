/*
 * Exposes the client and data grid config managers and sets the short-name display option.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceClientConfig
{
    IConfigClientManager ConfigMng { get; }
    IDataGridConfigManager DataGridConfigMng { get; }
    void SetUseShortNameDisplayOption(bool useDriverShortName);
}
