/*
 * Message whose single Int64 argument is sent to obtain a sequence of Car objects. It uses
 * propagation OnlyMe and authorization level 0, and it declares no overrides or nested types.
 */
using Atom.Network;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public class WcfMsgGetAllCars
    : WcfMessageLorroRix<Int64, IEnumerable<Car>>
{
    #region constructor ==================================================
    public WcfMsgGetAllCars(Int64 args)
        : base(args)
    {
        Propagation = PropagationType.OnlyMe;
        AutorizationLevel = 0;
    }
    #endregion

    #region overrides

    #endregion
}
