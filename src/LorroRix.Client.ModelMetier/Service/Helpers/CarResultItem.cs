using System.Collections.Generic;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.Helpers
{
    /// <summary>
    /// The lap rows that hold the current bests of one car (or of the whole field), as
    /// BestCalculationResultHelper keeps them to clear the old highlight when a best moves.
    /// </summary>
    public class CarResultItem
    {
        public BestLaptimeItem BestLaptime { get; set; } = new BestLaptimeItem();
        public Dictionary<TimeType, BestIntertimeItem> BestSectors { get; } = new Dictionary<TimeType, BestIntertimeItem>();
        public Dictionary<TimeType, BestIntertimeItem> BestLoops { get; } = new Dictionary<TimeType, BestIntertimeItem>();
        public Dictionary<TimeType, BestIntertimeItem> BestXtraSections { get; } = new Dictionary<TimeType, BestIntertimeItem>();
    }

    public class BestLaptimeItem
    {
        public long LaptimeId { get; set; }
        public long CarId { get; set; }
        public long SessionId { get; set; }
        public int LapNumber { get; set; }
    }

    public class BestIntertimeItem
    {
        public long IntertimeId { get; set; }
        public long CarId { get; set; }
        public long SessionId { get; set; }
        public int LapNumber { get; set; }
        public TimeType SectorType { get; set; }
    }
}
