/*
 * Defines a level-2 delete message whose payloads hold a MediaRecordInfos long array with an
 * InstanceId. Results add ErrorMsg at Order 2 and move InstanceId to Order 3.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteMediaRecordInfos : WcfMessageLorroRix<WcfMsgDeleteMediaRecordInfos.Arguments, WcfMsgDeleteMediaRecordInfos.Results>
{
    public WcfMsgDeleteMediaRecordInfos( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// The array reference is stored as passed, so elements the caller changes after
        /// construction show up in the message, and null is kept.
        /// </summary>
        [DataMember( Order = 1 )]
        public readonly long[] MediaRecordInfos;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] mediaRecordInfos, Guid instanceId )
        {
            MediaRecordInfos = mediaRecordInfos;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )]
        public readonly long[] MediaRecordInfos;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        public Results( long[] mediaRecordInfos, Guid instanceId, string errorMsg )
        {
            MediaRecordInfos = mediaRecordInfos;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        /// <summary>
        /// Private, so outside code cannot build an empty Results.
        /// </summary>
        private Results( ) { }
    }
}
