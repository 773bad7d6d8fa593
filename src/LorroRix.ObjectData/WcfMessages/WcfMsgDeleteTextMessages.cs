/*
 * Describes a request to delete text messages and the reply to it. The request names the messages
 * by their Int64 ids and adds an instance id. The reply echoes the ids and the instance id and
 * adds an error text. The constructor gives every instance propagation All and authorization level
 * 2. Title is the caption text for a failed delete. Both nested types are data contracts, and
 * their Order values fix the sequence in which members are serialized.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteTextMessages
    : WcfMessageLorroRix<WcfMsgDeleteTextMessages.Arguments, WcfMsgDeleteTextMessages.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting text messages on the server";

    #region constructor ==================================================
    public WcfMsgDeleteTextMessages(WcfMsgDeleteTextMessages.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }
    #endregion

    #region overrides

    #endregion

    [DataContract]
    public class Arguments
    {
        [DataMember(Order = 1)]
        public readonly Int64[] TextMessages;

        [DataMember(Order = 2)]
        public readonly Guid InstanceId;

        #region constructor ==================================================
        public Arguments(Int64[] textMessages, Guid instanceId)
        {
            TextMessages = textMessages;
            InstanceId = instanceId;
        }

        private Arguments()
        {
        }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly Int64[] TextMessages;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;

        [DataMember(Order = 3)]
        public readonly Guid InstanceId;



        #region constructor ==================================================
        /// <summary>
        /// errorMsg is the last parameter here, but ErrorMsg is serialized second, so the parameter
        /// order does not match the contract order.
        /// </summary>
        public Results(Int64[] textMessages, Guid instanceId, string errorMsg)
        {
            TextMessages = textMessages;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {

        }
        #endregion
    }
}
