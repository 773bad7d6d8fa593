/*
 * Defines a message that sends an array of Class objects plus a LocalClassColorChanged string
 * array, and receives both arrays back with an error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;
    
    [DataContract]
    public class WcfMsgSetClass : WcfMessageLorroRix<WcfMsgSetClass.Arguments,WcfMsgSetClass.Results>
    {
        //Class pour passer les parametres de l'exécution en cours de la msg
        [DataContract]
        public class Arguments
        {
            [DataMember(Order=1)]
            public readonly Class[] ClassList;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            /// <summary>
            /// IsRequired=false lets incoming data omit this member; the field is then left null
            /// after deserialization, so readers must handle null.
            /// </summary>
            [DataMember(Order=3,IsRequired=false)]
            public readonly string[] LocalClassColorChanged;
            public Arguments (Class[] classList, Guid instanceId, string[] localClassColorChanged)
            {
                ClassList=classList;
                InstanceId=instanceId;
                LocalClassColorChanged=localClassColorChanged;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            [DataMember(Order=1)]
            public readonly Class[] ClassList;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// In Results this array is Order 4, after ErrorMsg, while in Arguments it is Order 3.
            /// </summary>
            [DataMember(Order=4)]
            public readonly string[] LocalClassColorChanged;
            /// <summary>
            /// Parameter order matches the Order numbers, so the arguments can be read top to
            /// bottom against the members.
            /// </summary>
            public Results (Class[] classList, Guid instanceId, string errorMsg, string[] localClassColorChanged)
            {
                ClassList=classList;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
                LocalClassColorChanged=localClassColorChanged;
            }
            private Results()
            { }
        }
        public WcfMsgSetClass (WcfMsgSetClass.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
