/*
 * Defines a message that sends one DataStreamConfig with an instance id and receives a config back
 * with an error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;
    
    [DataContract]
    public class WcfMsgSetDataStreamConfig: WcfMessageLorroRix<WcfMsgSetDataStreamConfig.Arguments,WcfMsgSetDataStreamConfig.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// Serialized under the member name Config; the parameter is named conf, so renaming
            /// the field, not the parameter, changes the wire name.
            /// </summary>
            [DataMember(Order=1)]
            public readonly DataStreamConfig Config;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (DataStreamConfig conf, Guid instanceId)
            {
                Config=conf;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Same member name and Order as in Arguments, so both sides read the config from the
            /// same position.
            /// </summary>
            [DataMember(Order=1)]
            public readonly DataStreamConfig Config;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// No null checks: a null config is sent as null.
            /// </summary>
            public Results (DataStreamConfig conf, Guid instanceId, string errorMsg)
            {
                Config=conf;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetDataStreamConfig (WcfMsgSetDataStreamConfig.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
