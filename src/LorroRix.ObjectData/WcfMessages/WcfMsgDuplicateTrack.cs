/*
 * Describes a request to duplicate one track, named by its id together with an instance id. The
 * reply carries the resulting Track, the instance id and an error text. Unlike the delete
 * messages, it uses authorization level 0 with propagation All. The reply's constructor parameters
 * follow its Order values, so Track, InstanceId and ErrorMsg match position for position.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDuplicateTrack
    : WcfMessageLorroRix<WcfMsgDuplicateTrack.Arguments, WcfMsgDuplicateTrack.Results>
{
    #region constructor ==================================================
    public WcfMsgDuplicateTrack(WcfMsgDuplicateTrack.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion

    [DataContract]
    public class Arguments
    {
        [DataMember(Order = 1)]
        public readonly Int64 TrackId;

        [DataMember(Order = 2)]
        public readonly Guid InstanceId;


        #region constructor ==================================================
        public Arguments(long trackId, Guid instanceId)
        {
            TrackId = trackId;
            InstanceId = instanceId;
        }
        /// <summary>
        /// The private constructor leaves TrackId at 0 and InstanceId at Guid.Empty, and only code
        /// inside the class can call it, so outside callers must supply both values through the
        /// public constructor.
        /// </summary>
        private Arguments()
        {
        }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly Track Track;

        [DataMember(Order = 2)]
        public readonly Guid InstanceId;

        [DataMember(Order = 3)]
        public readonly string ErrorMsg;


        #region constructor ==================================================
        public Results(Track track, Guid instanceId, string errorMsg)
        {
            Track = track;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {

        }
        #endregion
    }
}
