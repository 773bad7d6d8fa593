/*
 * Describes a request to delete tracks and its reply. The request carries the track ids and an
 * instance id, and the reply carries the ids, the instance id and an error text. It follows the
 * same pattern as WcfMsgDeleteTextMessages, with propagation All and authorization level 2. The
 * difference is that the ids are held as IEnumerable<Int64> rather than as an array.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteTracks
    : WcfMessageLorroRix<WcfMsgDeleteTracks.Arguments, WcfMsgDeleteTracks.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting tracks on the server";

    #region constructor ==================================================
    public WcfMsgDeleteTracks(WcfMsgDeleteTracks.Arguments arg)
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
        public readonly IEnumerable<Int64> TrackIds;

        [DataMember(Order = 2)]
        public readonly Guid InstanceId;


        #region constructor ==================================================
        /// <summary>
        /// The sequence reference is stored as given, with no copy, so a lazy query passed in is
        /// evaluated each time the field is enumerated, including when it is serialized.
        /// </summary>
        public Arguments(IEnumerable<Int64> trackIds, Guid instanceId)
        {
            TrackIds = trackIds;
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
        public readonly IEnumerable<Int64> TrackIds;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;

        [DataMember(Order = 3)]
        public readonly Guid InstanceId;



        #region constructor ==================================================
        /// <summary>
        /// As in the text-message reply, errorMsg comes last here while ErrorMsg has Order 2.
        /// </summary>
        public Results(IEnumerable<Int64> trackIds, Guid instanceId, string errorMsg)
        {
            TrackIds = trackIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {

        }
        #endregion
    }
}
