/*
 * Immutable identity of a lap, holding its id, lap type and lap number, all fixed by the
 * constructor.
 */
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.Entities
{
    public class LapInfo
    {
        public LapInfo(long id, LapType lapType, int lapNumber)
        {
            Id = id;
            LapType = lapType;
            LapNumber = lapNumber;
        }

        public long Id { get; }

        public LapType LapType { get; }

        public int LapNumber { get; }
    }
}
