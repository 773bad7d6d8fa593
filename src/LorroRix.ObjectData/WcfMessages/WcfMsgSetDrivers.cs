/*
 * Defines a message that sends an array of Driver objects with an instance id and receives a
 * Driver array plus an optional error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetDrivers: WcfMessageLorroRix<WcfMsgSetDrivers.Arguments,WcfMsgSetDrivers.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// Stored by reference: readonly blocks reassignment of the field but not changes to
            /// the array's elements.
            /// </summary>
            [DataMember(Order=1)]
            public readonly Driver[] Drivers;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (Driver[] drivers, Guid instanceId)
            {
                Drivers=drivers;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Keeps Orders 1 and 2 as in Arguments, with ErrorMsg added at 3.
            /// </summary>
            [DataMember(Order=1)]
            public readonly Driver[] Drivers;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// errorMsg defaults to null, so callers can omit it and leave ErrorMsg null.
            /// </summary>
            public Results (Driver[] drivers, Guid instanceId, string errorMsg = null)
            {
                Drivers=drivers;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetDrivers (WcfMsgSetDrivers.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
