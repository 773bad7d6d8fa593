/*
 * Declares get and set of DataGridLayouts keyed by a data grid name string.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IDataGridConfigManager
{
    DataGridLayouts GetDataGridLayouts(string dataGridName);
    void SetDataGridLayouts(string dataGridName, DataGridLayouts dataGridLayouts);
}
