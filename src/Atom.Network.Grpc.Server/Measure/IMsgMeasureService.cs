/*
 * Contract for collecting measure points per message name and clearing them all.
 */
using Atom.Network.Communication.Rpc;

namespace Atom.Network.Grpc.Server.Measure;

public interface IMsgMeasureService
{
    void AddMeasures(string msgName, IEnumerable<MsgMeasurePoint> measurePoints);
    void ResetAllMeasures();
}
