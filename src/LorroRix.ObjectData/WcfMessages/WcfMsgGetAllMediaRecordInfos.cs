/*
 * Message that sends one Int64 and expects a sequence of MediaRecordInfo objects back. It uses
 * propagation OnlyMe and authorization level 0, and it declares no nested types or overrides.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllMediaRecordInfos
    : WcfMessageLorroRix<Int64, IEnumerable<MediaRecordInfo>>
{
    #region constructor ==================================================
    public WcfMsgGetAllMediaRecordInfos(Int64 arg)
        : base(arg)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
