/*
 * Defines a delete message at authorization level 0, lower than most delete messages here.
 * Arguments carry a PresetIds array and an InstanceId, and Results carry the same plus ErrorMsg.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeletePitBoardPresets : WcfMessageLorroRix<WcfMsgDeletePitBoardPresets.Arguments, WcfMsgDeletePitBoardPresets.Results>
{
    public WcfMsgDeletePitBoardPresets( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// Only the reference is readonly. The constructor does not copy the array or reject null
        /// or empty input.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] PresetIds;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] presetIds, Guid instanceId )
        {
            PresetIds = presetIds;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] PresetIds;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// Serialized order is PresetIds, ErrorMsg, InstanceId, not the parameter order.
        /// </summary>
        public Results( long[] presetIds, Guid instanceId, string errorMsg )
        {
            PresetIds = presetIds;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
