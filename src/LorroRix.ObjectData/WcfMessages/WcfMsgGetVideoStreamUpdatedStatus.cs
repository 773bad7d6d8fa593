/*
 * Requests the updated video stream status and receives a list of stream Guids with an error text.
 * The constructor uses propagation All and authorization level 2, the only video-stream message
 * here with level 2. The request type carries no data.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetVideoStreamUpdatedStatus
    : WcfMessageLorroRix<WcfMsgGetVideoStreamUpdatedStatus.Arguments, WcfMsgGetVideoStreamUpdatedStatus.Results>
{
    #region constructor ==================================================
    public WcfMsgGetVideoStreamUpdatedStatus(WcfMsgGetVideoStreamUpdatedStatus.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }
    #endregion

    #region overrides



    #endregion

    /// <summary>
    /// Arguments has no members and only a private constructor, so outside code cannot construct
    /// one with new, and nothing but the message itself goes over the wire.
    /// </summary>
    [DataContract]
    public class Arguments
    {

        #region constructor ==================================================
        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly List<Guid> StreamIds;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;


        #region constructor ==================================================
        /// <summary>
        /// The Guid list is kept by reference. StreamIds is serialized before ErrorMsg, as in this
        /// parameter order.
        /// </summary>
        public Results(List<Guid> streamIds, string errorMsg)
        {
            StreamIds = streamIds;
            ErrorMsg = errorMsg;
        }

        private Results()
        { }
        #endregion
    }

}
