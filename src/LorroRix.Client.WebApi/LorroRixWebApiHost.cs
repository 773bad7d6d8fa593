/*
 * Web API host whose Start runs the base host with StartupWebApi as its startup type.
 */
using Atom.Mvp.WebApi;

namespace LorroRix.Client.WebApi;

public class LorroRixWebApiHost : WebApiHost
{
    public LorroRixWebApiHost() { }

    public override void Start(int port, string baseAddress)
    {
        base.Start<StartupWebApi>(port, baseAddress);
    }
}
