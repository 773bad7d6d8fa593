/*
 * Defines a message that sends CustomValue objects with an instance id and receives them back with
 * an error string. It propagates as None|All at level 0, one authorization level below the
 * custom-fields message.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetCustomValues: WcfMessageLorroRix<WcfMsgSetCustomValues.Arguments,WcfMsgSetCustomValues.Results>
    {
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// readonly guards the field, not the array contents, so elements can still be replaced
            /// after construction.
            /// </summary>
            [DataMember(Order=1)]
            public readonly CustomValue[] CustomValues;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (CustomValue[] customValues, Guid instanceId)
            {
                CustomValues=customValues;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Same Order numbers as in Arguments for the shared members, with ErrorMsg appended at
            /// 3.
            /// </summary>
            [DataMember(Order=1)]
            public readonly CustomValue[] CustomValues;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// errorMsg has no default, so it must be passed explicitly, even as null.
            /// </summary>
            public Results (CustomValue[] customValues, Guid instanceId, string errorMsg)
            {
                CustomValues=customValues;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetCustomValues (WcfMsgSetCustomValues.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
