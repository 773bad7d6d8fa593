using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Atom.Network.Communication.Rpc
{
    /// <summary>
    /// One measure taken on a message (duration in ms, or size in bytes).
    /// </summary>
    public class MsgMeasurePoint
    {
        public MsgMeasurePoint(EMsgMesasureType measureType, double value)
        {
            MeasureType = measureType;
            Value = value;
        }

        public EMsgMesasureType MeasureType { get; }

        public double Value { get; }
    }

    /// <summary>
    /// Measures taken on a message while it is processed and sent.
    /// </summary>
    public class MsgMeasurePoints
    {
        private readonly ConcurrentQueue<MsgMeasurePoint> _points = new ConcurrentQueue<MsgMeasurePoint>();

        public void AddMsgMeasurePointProcessTime(double milliseconds) => _points.Enqueue(new MsgMeasurePoint(EMsgMesasureType.ProcessTime, milliseconds));

        public void AddMsgMeasurePointSendTime(double milliseconds) => _points.Enqueue(new MsgMeasurePoint(EMsgMesasureType.SendTime, milliseconds));

        public void AddMsgMeasurePointSerializationTime(double milliseconds) => _points.Enqueue(new MsgMeasurePoint(EMsgMesasureType.SerializationTime, milliseconds));

        public void AddMsgMeasurePointSize(double bytes) => _points.Enqueue(new MsgMeasurePoint(EMsgMesasureType.Size, bytes));

        public IEnumerable<MsgMeasurePoint> GetMsgPoints() => _points.ToArray();
    }
}
