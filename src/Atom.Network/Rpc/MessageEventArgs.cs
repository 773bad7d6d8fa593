/*
 * Carries a single message to event handlers; the message is set once and is read-only.
 */
using System;

namespace Atom.Network.Rpc
{
    public class MessageEventArgs : EventArgs
    {
	    private readonly IMessage _message;
		public MessageEventArgs(IMessage message)
		{
			_message = message;
		}

		public IMessage Message
		{
			get { return _message; }
		}
	}
}
