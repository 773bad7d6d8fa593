/*
 * Defines a message that sends CustomField objects with an instance id and receives them back with
 * an error string. It uses authorization level 2, unlike the other Set messages here, which use 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetCustomFields: WcfMessageLorroRix<WcfMsgSetCustomFields.Arguments,WcfMsgSetCustomFields.Results>
    {
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// The array is stored by reference: readonly guards the field, not the elements.
            /// </summary>
            [DataMember(Order=1)]
            public readonly CustomField[] CustomFields;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (CustomField[] customFields, Guid instanceId)
            {
                CustomFields=customFields;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// CustomFields and InstanceId keep Orders 1 and 2 as in Arguments, with ErrorMsg added
            /// at 3.
            /// </summary>
            [DataMember(Order=1)]
            public readonly CustomField[] CustomFields;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// All three parameters are required, so errorMsg must be given explicitly, even as
            /// null.
            /// </summary>
            public Results (CustomField[] customFields, Guid instanceId, string errorMsg)
            {
                CustomFields=customFields;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetCustomFields (WcfMsgSetCustomFields.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=2;
        }
    }
}
