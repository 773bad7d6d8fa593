/*
 * Declares get and set of the server config; both Ask variants take synchrone, defaulting to true.
 */
namespace LorroRix.Client.IService.Service;

public interface IServiceServerConfig
{
    void AskGetServerConfig(bool synchrone = true);
    void AskSetServerConfig(LorroRixConfig config, bool synchrone = true);
    IConfigServerManager ConfigMng { get; }
    LorroRixConfig GetServerConfig();
}
