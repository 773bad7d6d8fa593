/*
 * Declares an IDataManager over ClientInfoList and adds no members of its own.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IClientConnectedManager : IDataManager<ClientInfoList>
{
}
