namespace Atom.Core.Proxy
{
    /// <summary>
    /// HTTP proxy the application goes through (address such as http://host:port).
    /// </summary>
    public class ProxySetting
    {
        public bool ProxyEnable { get; set; }

        public string ProxyString { get; set; }
    }
}
