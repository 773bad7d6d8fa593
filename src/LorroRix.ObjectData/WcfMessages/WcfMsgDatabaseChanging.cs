/*
 * Defines a message that passes a new database string and an InstanceId at authorization level 2,
 * higher than the copy messages' level 0. Arguments and Results have the same two fields with the
 * same Order.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDatabaseChanging : WcfMessageLorroRix<WcfMsgDatabaseChanging.Arguments, WcfMsgDatabaseChanging.Results>
{
    public WcfMsgDatabaseChanging( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// DataMember sets no Name, so the field name as spelled is the serialized member name, and
        /// renaming it changes the data contract.
        /// </summary>
        [DataMember( Order = 1 )] public readonly string NewDabatabase;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( string newDabatabase, Guid instanceId )
        {
            NewDabatabase = newDabatabase;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }


    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly string NewDabatabase;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Results( string newDabatabase, Guid instanceId )
        {
            NewDabatabase = newDabatabase;
            InstanceId = instanceId;
        }

        private Results( ) { }
    }
}
