/*
 * Defines a delete message at authorization level 2 with a public Title constant. Arguments hold a
 * RaceMessages long array and an InstanceId, and Results hold the array, ErrorMsg and InstanceId.
 */
using System.Runtime.Serialization;
using Atom.Network;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgDeleteRaceMessages : WcfMessageLorroRix<WcfMsgDeleteRaceMessages.Arguments, WcfMsgDeleteRaceMessages.Results>
{
    /// <summary>Title of the notification shown when the server fails the delete.</summary>
    public const string Title = "Error deleting race messages on the server";

    public WcfMsgDeleteRaceMessages( Arguments arg )
        : base( arg )
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 2;
    }

    [DataContract]
    public class Arguments
    {
        /// <summary>
        /// The long array is stored by reference, not copied. readonly only blocks reassigning the
        /// field, and null or empty arrays pass unchecked.
        /// </summary>
        [DataMember( Order = 1 )] public readonly long[] RaceMessages;

        [DataMember( Order = 2 )] public readonly Guid InstanceId;

        public Arguments( long[] raceMessages, Guid instanceId )
        {
            RaceMessages = raceMessages;
            InstanceId = instanceId;
        }

        private Arguments( ) { }
    }

    [DataContract]
    public class Results
    {
        [DataMember( Order = 1 )] public readonly long[] RaceMessages;

        [DataMember( Order = 2 )] public readonly string ErrorMsg;

        [DataMember( Order = 3 )] public readonly Guid InstanceId;

        /// <summary>
        /// The parameter order is array, instanceId, errorMsg, while Order serializes ErrorMsg
        /// second and InstanceId third.
        /// </summary>
        public Results( long[] raceMessages, Guid instanceId, string errorMsg )
        {
            RaceMessages = raceMessages;
            InstanceId = instanceId;
            ErrorMsg = errorMsg;
        }

        private Results( ) { }
    }
}
