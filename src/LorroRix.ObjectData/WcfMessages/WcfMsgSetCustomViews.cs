/*
 * Defines a message that sends CustomView objects with an instance id and receives them back with
 * an error string. It propagates as None|All at level 0.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class WcfMsgSetCustomViews: WcfMessageLorroRix<WcfMsgSetCustomViews.Arguments,WcfMsgSetCustomViews.Results>
    {
        [DataContract]
        public class Arguments
        {
            /// <summary>
            /// DataContract serialization uses the member name Views on the wire, so renaming this
            /// field changes the serialized form for both ends.
            /// </summary>
            [DataMember(Order=1)]
            public readonly CustomView[] Views;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (CustomView[] views, Guid instanceId)
            {
                Views=views;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Matches the Arguments member name and Order, so a reply can carry the same views
            /// back.
            /// </summary>
            [DataMember(Order=1)]
            public readonly CustomView[] Views;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            [DataMember(Order=3)]
            public readonly string ErrorMsg;
            /// <summary>
            /// Stores references only, with no copying or null checks.
            /// </summary>
            public Results (CustomView[] views, Guid instanceId, string errorMsg)
            {
                Views=views;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgSetCustomViews (WcfMsgSetCustomViews.Arguments arg) : base(arg)
        {
            base.Propagation=Atom.Network.PropagationType.None|Atom.Network.PropagationType.All;
            base.AutorizationLevel=0;
        }
    }
}
