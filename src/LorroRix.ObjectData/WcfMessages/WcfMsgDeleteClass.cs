/*
 * Defines a delete message sent at authorization level 0, unlike most delete messages here, which
 * use level 2. Its Arguments carry a ClassList array and an InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteClass : WcfMessageLorroRix<WcfMsgDeleteClass.Arguments, WcfMsgDeleteClass.Results>
{
    public WcfMsgDeleteClass( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )] public readonly long[] ClassList;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] classList, Guid instanceId )
        {
            ClassList = classList;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        /// <summary>
        /// Here InstanceId is Order 2 and ErrorMsg is Order 3, the reverse of most other delete
        /// results in this folder, so the two layouts are not interchangeable when read by
        /// position.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] ClassList;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        [DataMember( Order = 3 )] public readonly string ErrorMsg;

        public Results( long[] classList, Guid instanceId, string errorMsg )
        {
            ClassList = classList;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
