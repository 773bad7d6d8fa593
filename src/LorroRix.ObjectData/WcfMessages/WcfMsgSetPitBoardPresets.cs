using System.Runtime.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

/// <summary>
/// Sets pit board presets on the server and all clients; only a leader may send it.
/// </summary>
[DataContract]
public class WcfMsgSetPitBoardPresets : WcfMessageLorroRix<WcfMsgSetPitBoardPresets.Arguments,
    WcfMsgSetPitBoardPresets.Results>
{
    public WcfMsgSetPitBoardPresets(WcfMsgSetPitBoardPresets.Arguments arg)
        : base(arg)
    {
        Propagation = Atom.Network.PropagationType.All;
        AutorizationLevel = Atom.Network.Rpc.AutorizationStatus.Leader;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        ///     Set preset
        /// </summary>
        [DataMember(Order = 1)] public readonly PitBoardPreset[] Presets;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        public Arguments(PitBoardPreset[] presets, Guid instanceId)
        {
            Presets = presets;
            InstanceId = instanceId;
        }

        private Arguments()
        {
            //Used for serialisation...
        }
    }

    /// <summary>
    /// Results echo the presets with the sender InstanceId so the sender can filter its own
    /// message, and ErrorMsg holds any failure.
    /// </summary>
    [DataContract]
    public class Results
    {
        /// <summary>
        ///     Get Preset.
        /// </summary>
        [DataMember(Order = 1)] public readonly PitBoardPreset[] Presets;

        /// <summary>
        ///     InstanceId of Sender to filter message back.
        /// </summary>
        [DataMember(Order = 2)] public readonly Guid InstanceId;

        /// <summary>
        ///     Error message.
        /// </summary>
        [DataMember(Order = 3)] public readonly string ErrorMsg;

        public Results(PitBoardPreset[] presets, Guid instanceId, string errorMsg)
        {
            Presets = presets;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        {
            //Used for deserialisation...
        }
    }
}
