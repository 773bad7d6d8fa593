/*
 * Defines a message that carries a latitude and longitude pair out and the same pair back. It is
 * the only message here with propagation All alone, rather than None|All or OnlyMe. It turns
 * IsLogged off, like the GPS send message.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetGpsLivePosition: WcfMessageLorroRix<WcfMsgSetGpsLivePosition.Arguments,WcfMsgSetGpsLivePosition.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// Auto-properties with public setters, so unlike the readonly fields elsewhere these
            /// values can be changed after construction.
            /// </summary>
            [DataMember(Order=1)]
            public double Latitude { get; set; }
            [DataMember(Order=2)]
            public double Longitude { get; set; }
            /// <summary>
            /// No range checks: any double, including NaN or out-of-range degrees, is stored as
            /// given.
            /// </summary>
            public Arguments (double latitude, double longitude)
            {
                Latitude=latitude;
                Longitude=longitude;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Auto-properties with a private setter, which DataContract
            /// serialization can still fill.
            /// </summary>
            [DataMember(Order=1)]
            public double Latitude { get; private set; }
            [DataMember(Order=2)]
            public double Longitude { get; private set; }
            public Results (double latitude, double longitude)
            {
                Latitude=latitude;
                Longitude=longitude;
            }
            private Results()
            { }
        }
        /// <summary>
        /// Sets propagation, authorization and logging together on every instance before it is
        /// sent.
        /// </summary>
        public WcfMsgSetGpsLivePosition (WcfMsgSetGpsLivePosition.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
            base.IsLogged=false;
        }
    }
}
