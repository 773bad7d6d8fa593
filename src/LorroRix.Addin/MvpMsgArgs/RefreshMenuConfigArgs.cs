/*
 * Immutable message argument pairing a port number with an auto-update flag, both fixed at
 * construction.
 */
namespace LorroRix.Addin.MvpMsgArgs;

public sealed class RefreshMenuConfigArgs(int portNumber, bool autoUpdateEnabled)
{
    public int PortNumber { get; } = portNumber;
    public bool AutoUpdateEnabled { get; } = autoUpdateEnabled;
}
