using System.Runtime.Serialization;

namespace Atom.Network.Rpc
{
	/// <summary>
	/// Message générique va identique à un Message mais concernant
	/// des échanges de fragments de message
	/// </summary>
	[DataContract]
	public class MessageRaw : Message<int, StreamingMessageResult>
    {
		/// <summary>
		/// Wraps one fragment of a streamed message by copying the source message's id and routing
		/// metadata, so the receiver can match fragments to their message.
		/// </summary>
		public MessageRaw(IMessage msg, StreamingMessageResult result)
		{
			MsgId = msg.MsgId;
			MsgReceiveId = msg.MsgReceiveId;
			IsStreamingMessage = msg.IsStreamingMessage;
			StreamingPacketSize = msg.StreamingPacketSize;
			StreamingSizeTrigger = msg.StreamingSizeTrigger;
			Propagation = msg.Propagation;
			Server = msg.Server;
			Client = msg.Client;
			AutorizationLevel = msg.AutorizationLevel;
			IsDelayedTask = msg.IsDelayedTask;
			IsLogged = msg.IsLogged;
			DelayedTaskPriority = msg.DelayedTaskPriority;
			// Cache settings are not copied, so fragments carry no cache metadata.
			Result = result;
		}
	}
}
