using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Saves a report and shares it with the server and all clients.
/// </summary>
[DataContract]
public class WcfMsgSetReport : WcfMessageLorroRix<WcfMsgSetReport.Arguments, WcfMsgSetReport.Results>
{
    /// <summary>
    /// The extra true argument is passed to the base constructor; what it does is defined there.
    /// </summary>
    public WcfMsgSetReport(WcfMsgSetReport.Arguments arg)
        : base(arg, true)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    /// <summary>
    /// This text is used as the message Name shown while the report is being saved.
    /// </summary>
    public override string Name => "Saving report...";

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Report with event to import.
        /// </summary>
        [DataMember(Order = 1)] public readonly Report Report;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(Report report, Guid instanceId)
        {
            Report = report;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results return the saved report with ErrorMsg when the operation failed.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Report with event to import.
        /// </summary>
        [DataMember(Order = 1)] public readonly Report Report;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        public Results(Report report, Guid instanceId, string errorMsg)
        {
            Report = report;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
