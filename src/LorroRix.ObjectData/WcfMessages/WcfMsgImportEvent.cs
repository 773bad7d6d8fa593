/*
 * Describes an import request carrying a database file path, an EventId and an instance id. The
 * reply returns the resulting Event with the instance id and an error text. It is the only message
 * here whose constructor passes a second argument, true, to the base, and the only one that
 * overrides Name, returning fixed progress text. Propagation is All with authorization level 2.
 */
using Atom.Network;
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgImportEvent
    : WcfMessageLorroRix<WcfMsgImportEvent.Arguments, WcfMsgImportEvent.Results>
{
    #region constructor ==================================================
    public WcfMsgImportEvent(WcfMsgImportEvent.Arguments arg)
        : base(arg, true)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }
    #endregion

    #region overrides

    public override string Name => "Import event in progress...";
    #endregion

    [DataContract]
    public class Arguments
    {
        [DataMember(Order = 1)]
        public readonly string DbfilePath;

        [DataMember(Order = 2)]
        public readonly Int64 EventId;

        [DataMember(Order = 3)]
        public readonly Guid InstanceId;

        #region constructor ==================================================

        public Arguments(string dbfilePath, long eventId, Guid instanceId)
        {
            DbfilePath = dbfilePath;
            EventId = eventId;
            InstanceId = instanceId;
        }

        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly Event NewEvent;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;

        [DataMember(Order = 3)]
        public readonly Guid InstanceId;

        #region constructor ==================================================
        /// <summary>
        /// newEvent, instanceId and errorMsg map to Orders 1, 3 and 2, so parameter position
        /// differs from serialized position.
        /// </summary>
        public Results(Event newEvent, Guid instanceId, string errorMsg)
        {
            NewEvent = newEvent;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results()
        { }
        #endregion
    }
}
