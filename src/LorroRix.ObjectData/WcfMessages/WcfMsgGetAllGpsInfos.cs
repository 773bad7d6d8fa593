/*
 * Requests GPS information for a list of lap ids. The reply returns the same lap ids next to a
 * GpsInfo sequence, so the receiver can match a reply to the laps it answers. The constructor sets
 * propagation OnlyMe and authorization level 0, and it also sets IsLogged to false, which no other
 * message here does.
 */
using Atom.Network;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllGpsInfos
    : WcfMessageLorroRix<WcfMsgGetAllGpsInfos.Arguments, WcfMsgGetAllGpsInfos.Results>
{
    #region constructor ==================================================
    public WcfMsgGetAllGpsInfos(WcfMsgGetAllGpsInfos.Arguments args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
        IsLogged = false;
    }
    #endregion

    #region overrides
    #endregion

    [DataContract]
    public class Arguments
    {
        [DataMember(Order = 1)]
        public readonly List<long> LapIds;

        #region constructor ==================================================
        public Arguments(List<long> lapIds)
        {
            LapIds = lapIds;
        }

        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly List<long> LapIds;

        [DataMember(Order = 2)]
        public readonly IEnumerable<GpsInfo> GpsInfos;

        #region constructor ==================================================
        /// <summary>
        /// Both members keep the references they are given, so later changes to the caller's list
        /// or sequence show up in this reply.
        /// </summary>
        public Results(List<long> lapIds, IEnumerable<GpsInfo> gpsInfos)
        {
            LapIds = lapIds;
            GpsInfos = gpsInfos;
        }

        private Results()
        { }
        #endregion
    }
}
