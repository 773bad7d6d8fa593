/*
 * Defines a message that carries a car's extrapolated laps together with a ClearAllBeforeSet flag.
 * Results mirror the four Arguments members exactly, in the same Order numbers and the same
 * constructor parameter order. The message propagates as None|All at authorization level 2.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using ObjectData.Calculation;

    [DataContract]
    public class WcfMsgSendExtrapolationToAll: WcfMessageLorroRix<WcfMsgSendExtrapolationToAll.Arguments,WcfMsgSendExtrapolationToAll.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// InstanceId is first on the wire although the constructor takes it third; Order, not
            /// parameter order, sets the layout.
            /// </summary>
            [DataMember(Order=1)]
            public readonly Guid InstanceId;
            [DataMember(Order=2)]
            public readonly long CarId;
            /// <summary>
            /// A deferred sequence stored here is enumerated during serialization, so its source
            /// must still be readable when the message is sent.
            /// </summary>
            [DataMember(Order=3)]
            public readonly IEnumerable<LapExtrapolated> ExtrapolatedLaps;
            [DataMember(Order=4)]
            public readonly bool ClearAllBeforeSet;
            /// <summary>
            /// No null checks are made: a null sequence is sent as null.
            /// </summary>
            public Arguments(long carId,IEnumerable<LapExtrapolated> extrapolatedLaps, Guid instanceId, bool clearAllBeforeSet)
            {
                CarId=carId;
                ExtrapolatedLaps=extrapolatedLaps;
                InstanceId=instanceId;
                ClearAllBeforeSet=clearAllBeforeSet;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            [DataMember(Order=1)]
            public readonly Guid InstanceId;
            [DataMember(Order=2)]
            public readonly long CarId;
            [DataMember(Order=3)]
            public readonly IEnumerable<LapExtrapolated> ExtrapolatedLaps;
            [DataMember(Order=4)]
            public readonly bool ClearAllBeforeSet;
            /// <summary>
            /// Takes the same parameters in the same order as the Arguments constructor, so the
            /// values of a request can be passed straight into a reply.
            /// </summary>
            public Results(long carId,IEnumerable<LapExtrapolated> extrapolatedLaps, Guid instanceId, bool clearAllBeforeSet)
            {
                CarId=carId;
                ExtrapolatedLaps=extrapolatedLaps;
                InstanceId=instanceId;
                ClearAllBeforeSet=clearAllBeforeSet;
            }
            private Results()
            { }
        }
        public WcfMsgSendExtrapolationToAll (WcfMsgSendExtrapolationToAll.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=2;
        }
    }
}
