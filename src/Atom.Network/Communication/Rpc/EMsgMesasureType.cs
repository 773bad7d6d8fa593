/*
 * Kinds of per-message measurement, numbered from 1 so none is 0.
 */
namespace Atom.Network.Communication.Rpc
{
   

    public enum EMsgMesasureType
    {
        ProcessTime = 1,
        SendTime,
        SerializationTime,
        Size
    }
}
