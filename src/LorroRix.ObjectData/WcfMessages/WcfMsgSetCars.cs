/*
 * Defines a message that sends an array of Car objects with an instance id and receives a Car
 * array plus an optional error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;
    
    [DataContract]
    public class WcfMsgSetCars : WcfMessageLorroRix<WcfMsgSetCars.Arguments,WcfMsgSetCars.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// readonly stops the field from being reassigned, not the array's elements from being
            /// replaced, and the array is stored by reference.
            /// </summary>
            [DataMember(Order=1)]
            public readonly Car[] Cars;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (Car[] cars, Guid instanceId)
            {
                Cars=cars;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            [DataMember(Order=1)]
            public readonly Car[] Cars;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// errorMsg defaults to null, so callers can omit it and leave ErrorMsg null.
            /// </summary>
            public Results (Car[] cars, Guid instanceId, string errorMsg = null)
            {
                Cars=cars;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetCars (WcfMsgSetCars.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
