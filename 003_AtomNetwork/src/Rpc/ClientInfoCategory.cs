namespace Atom.Network.Rpc
{
   
    /// <summary>
    /// Kind of connected party; batched server tasks use Server.
    /// </summary>
    public enum ClientInfoCategory
    {
        Client,
        WebApp,
        Server,        
        WebComponent,
        // Names the server authentication uses for the same kinds.
        Standard = Client,
        Web = WebApp,
    }
}
