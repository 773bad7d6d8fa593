/*
 * Kinds of connected party; the task aggregator identifies itself as Server.
 */
namespace Atom.Network.Rpc
{
   
    public enum ClientInfoCategory
    {
        Client,
        WebApp,
        Server,        
        WebComponent,
    }
}
