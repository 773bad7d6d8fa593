/*
 * Leader-only message, sent to all peers, that carries a list of VideoStreamSequence values to
 * analyse and answers with only an error message.
 */
using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
///     Start AudioStream analysis.
/// </summary>
[DataContract]
public class WcfMsgStartAudioStreamAnalysis : WcfMessageLorroRix<WcfMsgStartAudioStreamAnalysis.Arguments,
    WcfMsgStartAudioStreamAnalysis.Results>
{
    public WcfMsgStartAudioStreamAnalysis(WcfMsgStartAudioStreamAnalysis.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    /// <summary>
    /// Unlike the set messages, these arguments carry no sender InstanceId.
    /// </summary>
    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     VideoStreamSequences to analyse.
        /// </summary>
        [DataMember(Order = 1)] public readonly List<VideoStreamSequence> Sequences;

        /// <summary>
        /// Keeps the caller's list reference; readonly stops the field being reassigned but not
        /// changes to the list's contents before it is serialized.
        /// </summary>
        public Arguments(List<VideoStreamSequence> sequences)
        {
            Sequences = sequences;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// The result carries no sequences or status, so the error message is the only outcome a caller
    /// gets back.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 1)] public readonly string ErrorMsg;

        /// <summary>
        ///     Result constructor.
        /// </summary>
        /// <param name="errorMsg">Error message.</param>
        public Results(string errorMsg)
        {
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
