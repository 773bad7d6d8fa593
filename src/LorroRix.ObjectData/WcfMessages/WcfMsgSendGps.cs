/*
 * Defines a message whose reply carries an array of Gps records. Its request type is int, and the
 * base always gets -1. It propagates as None|All at level 0 with IsLogged turned off.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSendGps: WcfMessageLorroRix<int,WcfMsgSendGps.Results>
    {
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Stored as given, so a null or empty array from the caller is sent unchanged.
            /// </summary>
            [DataMember(Order=1)]
            public readonly Gps[] GpsList;
            public Results (Gps[] gpsList)
            {
                GpsList=gpsList;
            }
            private Results()
            { }
        }
        public WcfMsgSendGps (int arg) : base(-1)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
            base.IsLogged=false;
        }
    }
}
