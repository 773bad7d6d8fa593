/*
 * Defines a message that carries no caller data and whose reply holds only an error string. The
 * constructor always hands -1 to the base as its int argument and sets OnlyMe propagation at
 * authorization level 2.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgRestartMediaRecordServer: WcfMessageLorroRix<int,WcfMsgRestartMediaRecordServer.Results>
    {
        [DataContract]
        public class Results
        {
            /// <summary>
            /// The only member of the reply, so this string is all the outcome a receiver gets.
            /// </summary>
            [DataMember(Order=1)]
            public readonly string ErrorMsg;
            public Results (string errorMsg)
            {
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgRestartMediaRecordServer () : base(-1)
        {
            base.Propagation=Atom.Network.PropagationType.OnlyMe;
            base.AutorizationLevel=2;
        }
    }
}
