/*
 * Exposes the session, event and race start item that a data stream or replayer runs in.
 */
using LorroRix.ObjectData;

namespace LorroRix.IService.DataStream
{
    public interface IDataStreamContext
    {
        public Session LorroRixSession { get; }
        public Event LorroRixEvent { get; }
        public RaceItem LorroRixRaceStart { get; }
    }
}
