/*
 * Shared base for the message classes below: each construction assigns a new Guid to MsgId and
 * stores a serialized waiting-dialog flag, which is false unless the two-argument constructor
 * passes true.
 */
using System.Runtime.Serialization;
using Atom.Network.Rpc;

namespace LorroRix.ObjectData.WcfMessages;

[DataContract]
public abstract class WcfMessageLorroRix<TA, TR> : Message<TA, TR>, IMessagesLorroRix
{
    [DataMember(Order = 11)]
    private readonly bool _isNeedWaitingDialog;

    protected WcfMessageLorroRix( TA arg )
        : this( arg, false )
    {
    }

    protected WcfMessageLorroRix( TA arg, bool isNeedWaitingMessage )
        : base( arg )
    {
        MsgId = Guid.NewGuid( );
        _isNeedWaitingDialog = isNeedWaitingMessage;
    }

    public bool IsNeedWaitingDialog
    {
        get { return _isNeedWaitingDialog; }
    }

    /// <summary>
    /// Virtual so a subclass can return a fixed label instead, as WcfMsgDeleteReport does.
    /// </summary>
    public virtual string Name { get { return GetType( ).Name; } }
}
