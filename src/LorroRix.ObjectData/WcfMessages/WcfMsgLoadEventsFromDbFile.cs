/*
 * Defines a message that names a database file by path and receives the events read from it
 * together with an error string. It propagates as OnlyMe at authorization level 0 and passes true
 * as the second base constructor argument.
 */
namespace LorroRix.ObjectData.WcfMessages
{
    using System;
    using System.Runtime.Serialization;
    using System.Collections.Generic;

    [DataContract]
    public class WcfMsgLoadEventsFromDbFile: WcfMessageLorroRix<WcfMsgLoadEventsFromDbFile.Arguments,WcfMsgLoadEventsFromDbFile.Results>
    {
        [DataContract]
        public class Arguments
        {
            [DataMember(Order=1)]
            public readonly string DbfilePath;
            [DataMember(Order=2)]
            public readonly Guid InstanceId;
            public Arguments (string dbfilePath, Guid instanceId)
            {
                DbfilePath=dbfilePath;
                InstanceId=instanceId;
            }
            private Arguments()
            { }
        }
        [DataContract]
        public class Results
        {
            /// <summary>
            /// Typed as IEnumerable, so a deferred query assigned here is enumerated only when the
            /// reply is serialized, and any exception it throws surfaces at that point rather than
            /// in the constructor.
            /// </summary>
            [DataMember(Order=1)]
            public readonly IEnumerable<Event> Events;
            [DataMember(Order=2)]
            public readonly string ErrorMsg;
            [DataMember(Order=3)]
            public readonly Guid InstanceId;
            /// <summary>
            /// The parameter order (events, instanceId, errorMsg) differs from the DataMember
            /// order; only Order decides the serialized layout.
            /// </summary>
            public Results (IEnumerable<Event> events, Guid instanceId, string errorMsg)
            {
                Events=events;
                InstanceId=instanceId;
                ErrorMsg=errorMsg;
            }
            private Results()
            { }
        }
        public WcfMsgLoadEventsFromDbFile (WcfMsgLoadEventsFromDbFile.Arguments arg) : base(arg, true)
        {
            base.Propagation=Atom.Network.PropagationType.OnlyMe;
            base.AutorizationLevel=0;
        }

        public override string Name
        {
            get { return "Loading event from database file..."; }
        }
    }
}
