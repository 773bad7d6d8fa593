/*
 * Immutable message argument holding one port number, fixed at construction.
 */
namespace LorroRix.Addin.MvpMsgArgs;

public sealed class ProxyConfigChanged(int portNumber)
{
    public int PortNumber { get; } = portNumber;
}
