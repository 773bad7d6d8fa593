/*
 * Declares async building of a data source object from a possibly null data context.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceDataSourceBuilder
{
    Task<object> GetDataSourceFromContextAsync(DataContextPersistenceDataBase? dataContext);
}
