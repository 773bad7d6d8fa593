/*
 * Exposes one ClientInfoList through the generic data manager base, adding no behaviour of its
 * own.
 */
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public sealed class ConnectedClientManager : DataManager<ClientInfoList>,
                                          IClientConnectedManager
    {
        public ConnectedClientManager() { }
    }
}
