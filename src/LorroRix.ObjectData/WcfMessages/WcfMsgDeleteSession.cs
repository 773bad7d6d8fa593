/*
 * Defines a level-2 delete message for one long SessionId with an InstanceId and a public Title
 * constant. It keeps the base defaults, so IsNeedWaitingDialog is false and Name is the class
 * name.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteSession : WcfMessageLorroRix<WcfMsgDeleteSession.Arguments, WcfMsgDeleteSession.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting the session on the server";

    public WcfMsgDeleteSession( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )] public readonly long SessionId;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        /// <summary>
        /// The parameter session fills SessionId. It is a plain long, so there is no null case, and
        /// the private constructor leaves it at 0.
        /// </summary>
        public Arguments( long session, Guid instanceId )
        {
            SessionId = session;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long SessionId;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// Order puts ErrorMsg second and InstanceId third, unlike WcfMsgDeleteReport.
        /// </summary>
        public Results( long session, Guid instanceId, string errorMsg )
        {
            SessionId = session;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
