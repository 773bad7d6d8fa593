/*
 * Sends a list of VideoStream objects and receives a list of VideoStreamSequence objects together
 * with an error text. The constructor sets propagation All and authorization level 0. Both nested
 * types are data contracts with members ordered as their constructors take them. Their private
 * constructors leave every field null and are reachable only from inside each type.
 */
using Atom.Network;
using LorroRix.StaticData;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetVideoStreamSequences
    : WcfMessageLorroRix<WcfMsgGetVideoStreamSequences.Arguments, WcfMsgGetVideoStreamSequences.Results>
{
    #region constructor ==================================================
    public WcfMsgGetVideoStreamSequences(WcfMsgGetVideoStreamSequences.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides



    #endregion

    [DataContract]
    public class Arguments
    {
        [DataMember(Order = 1)]
        public readonly List<VideoStream> VideoStreams;

        #region constructor ==================================================
        /// <summary>
        /// The list is stored by reference, not copied, so changes the caller makes to it
        /// afterwards are visible through VideoStreams.
        /// </summary>
        public Arguments(List<VideoStream> videoStreams) 
        {
            VideoStreams = videoStreams;
        }

        private Arguments()
        { }
        #endregion
    }

    [DataContract]
    public class Results
    {

        [DataMember(Order = 1)]
        public readonly List<VideoStreamSequence> Sequences;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;


        #region constructor ==================================================
        /// <summary>
        /// Sequences is serialized first and ErrorMsg second, the same order as these parameters.
        /// </summary>
        public Results(List<VideoStreamSequence> sequences, string errorMsg)
        {
            Sequences = sequences;
            ErrorMsg = errorMsg;
        }

        private Results()
        { }
        #endregion
    }

}
