/*
 * Defines a delete message for a single long ReportId at authorization level 2. Unlike the other
 * messages here, it passes true to the base so IsNeedWaitingDialog is set, and it overrides Name
 * with a fixed label instead of the class name.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteReport : WcfMessageLorroRix<WcfMsgDeleteReport.Arguments, WcfMsgDeleteReport.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting the report on the server";

    public WcfMsgDeleteReport( Arguments arg )
        : base( arg, true )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    /// <summary>
    /// Returned in place of the base default, which would be "WcfMsgDeleteReport".
    /// </summary>
    public override string Name { get { return "Deleting report"; } }

    [DataContract]
    public class Arguments
    {
        [DataMember( Order = 1 )] public readonly long ReportId;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long reportId, Guid instanceId )
        {
            ReportId = reportId;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        /// <summary>
        /// Like WcfMsgDeleteClass, these Results serialize InstanceId at Order 2 and ErrorMsg at
        /// Order 3.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long ReportId;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        [DataMember( Order = 3 )] public readonly string ErrorMsg;

        public Results( long reportId, Guid instanceId, string errorMsg )
        {
            ReportId = reportId;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
