/*
 * Defines a message that sends a report id with a new name and receives the resulting Report and
 * an error string. Like the event-loading message it passes true as the second base argument, but
 * it propagates as None|All at authorization level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgRenameReport: WcfMessageLorroRix<WcfMsgRenameReport.Arguments,WcfMsgRenameReport.Results>
    {
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// ReportId and ReportName are stored without checks, so an empty or null name is
            /// passed on unchanged.
            /// </summary>
            [DataMember(Order=1)]
            public readonly long ReportId;
            [DataMember(Order=2)]
            public readonly string ReportName;
            [DataMember(Order=3)]
            public readonly Guid InstanceId;
            public Arguments (long reportId, string reportName, Guid instanceId)
            {
                ReportId=reportId;
                ReportName=reportName;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// The reply returns a whole Report object, not just the name that was sent.
            /// </summary>
            [DataMember(Order=1)]
            public readonly Report Report;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            public Results (Report report, Guid instanceId, string errorMsg)
            {
                Report=report;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgRenameReport (WcfMsgRenameReport.Arguments arg) : base(arg, true)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
        public override string Name
        {
            get { return "Saving report..."; }
        }
    }
}
