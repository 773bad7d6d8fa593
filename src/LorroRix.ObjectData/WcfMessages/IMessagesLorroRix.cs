/*
 * RPC message that also exposes a name and whether a waiting dialog is needed.
 */
using Atom.Network.Rpc;

namespace LorroRix.ObjectData.WcfMessages
{
	public interface IMessagesLorroRix : IMessage
	{
		bool IsNeedWaitingDialog { get; }
		string Name { get; }
	}
}
