/*
 * Defines a message that sends track ids and receives an array of cars with an error string.
 * Unlike the other Set messages here, neither payload has an InstanceId.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetCarsPitPositionSubTask: WcfMessageLorroRix<WcfMsgSetCarsPitPositionSubTask.Arguments,WcfMsgSetCarsPitPositionSubTask.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// The ids are stored unchecked, so duplicates, an empty array or null pass through as
            /// given.
            /// </summary>
            [DataMember(Order=1)]
            public readonly long[] TrackIds;
            public Arguments (long[] trackIds)
            {
                TrackIds=trackIds;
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
            public readonly string ErrorMsg;
            /// <summary>
            /// errorMsg has no default here, so callers must always pass it, even as null.
            /// </summary>
            public Results (Car[] cars, string errorMsg)
            {
                Cars=cars;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetCarsPitPositionSubTask (WcfMsgSetCarsPitPositionSubTask.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
