/*
 * Requests a VideoStreamServiceInfo and receives it with an error text. The request type holds no
 * data, and the constructor sets propagation All and authorization level 0.
 */
using Atom.Network;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetVideoStreamServiceInfo
    : WcfMessageLorroRix<WcfMsgGetVideoStreamServiceInfo.Arguments, WcfMsgGetVideoStreamServiceInfo.Results>
{
    #region constructor ==================================================
    public WcfMsgGetVideoStreamServiceInfo(WcfMsgGetVideoStreamServiceInfo.Arguments arg)
        : base(arg)
    {
        Propagation = PropagationType.All;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion

    /// <summary>
    /// Arguments declares no members and only a private constructor, so code outside the class
    /// cannot create one with new, and the request carries no data of its own.
    /// </summary>
    [DataContract]
    public class Arguments
    {
        #region constructor ==================================================

        private Arguments()
        {
        }
        #endregion
    }

    [DataContract]
    public class Results
    {
        [DataMember(Order = 1)]
        public readonly VideoStreamServiceInfo Info;

        [DataMember(Order = 2)]
        public readonly string ErrorMsg;


        #region constructor ==================================================
        /// <summary>
        /// Info is serialized first and ErrorMsg second, matching the order of these parameters.
        /// </summary>
        public Results(VideoStreamServiceInfo info, string errorMsg)
        {
            Info = info;
            ErrorMsg = errorMsg;
        }

        private Results()
        { }
        #endregion
    }
}
