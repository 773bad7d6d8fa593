/*
 * Arguments carries the Guids of the streams to query, and Results carries their status entries
 * beside an error text, each in fixed member order. The updated-status broadcast sends only
 * changed stream ids as a List of Guid, which fits this IEnumerable of Guid argument directly.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Fetches status for the given stream ids. It needs level 2 and answers only the requester.
/// </summary>
[DataContract]
public class WcfMsgGetVideoStreamStatus
    : WcfMessageLorroRix<WcfMsgGetVideoStreamStatus.Arguments, WcfMsgGetVideoStreamStatus.Results>
{
    #region constructor ==================================================
    public WcfMsgGetVideoStreamStatus(WcfMsgGetVideoStreamStatus.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 2;
    }
    #endregion

    #region overrides



    #endregion

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// Being a lazy sequence, a deferred query here is enumerated at serialization, not at
        /// construction; the constructor checks neither null nor empty.
        /// </summary>
        [DataMember(Order = 1)]
        public readonly IEnumerable<Guid> StreamIds;

        #region constructor ==================================================
        public Arguments(IEnumerable<Guid> streamIds)
        {
            StreamIds = streamIds;
        }

        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {
        /// <summary>
        /// The list carries one status entry per reported stream. ErrorMsg reports a failure beside
        /// it.
        /// </summary>
        [DataMember(Order = 1)]
        public readonly IEnumerable<VideoStreamStatusInfo> StatusInfos;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;


        #region constructor ==================================================
        /// <summary>
        /// Both values are stored as given, with no check, so a partial list and an error text can
        /// arrive together.
        /// </summary>
        public Results(IEnumerable<VideoStreamStatusInfo> statusInfos, string errorMsg)
        {
            StatusInfos = statusInfos;
            ErrorMsg = errorMsg;
        }

        private Results()
        { }
        #endregion
    }

}
