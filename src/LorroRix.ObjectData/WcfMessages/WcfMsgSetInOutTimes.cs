/*
 * Defines a message that sends an array of InOutTime records with an instance id and receives an
 * array back plus an optional error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetInOutTimes: WcfMessageLorroRix<WcfMsgSetInOutTimes.Arguments,WcfMsgSetInOutTimes.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// Stored by reference; readonly guards only the field, so the array's elements stay
            /// replaceable.
            /// </summary>
            [DataMember(Order=1)]
            public readonly InOutTime[] InOutTimes;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (InOutTime[] inOutTimes, Guid instanceId)
            {
                InOutTimes=inOutTimes;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Same member name and Order as in Arguments, so request and reply lay out the times
            /// identically.
            /// </summary>
            [DataMember(Order=1)]
            public readonly InOutTime[] InOutTimes;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// errorMsg defaults to null; the parameter is spelled inoutTimes but maps directly to
            /// InOutTimes.
            /// </summary>
            public Results (InOutTime[] inoutTimes, Guid instanceId, string errorMsg = null)
            {
                InOutTimes=inoutTimes;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetInOutTimes (WcfMsgSetInOutTimes.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
