/*
 * Holds the inputs and the working state for calculating one car's data. The constructor fixes the
 * race parameters, finds the race start among the race items, and starts the lap lists and the
 * driving-time map empty. The settable members are then filled in as the calculation goes on.
 */
using System.Collections.Generic;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.CalculationEngine
{
    public class CalculationContext
    {
        public long CarId { get; }
        public Car Car { get; }
        public Session Session { get; }
        public IEnumerable<RaceItem> RaceItems { get; }
        /// <summary>
        /// Set only in the constructor, to the first race item whose ItemType is RaceStart. It is
        /// null when there are no race items or none of them matches.
        /// </summary>
        public RaceItem RaceStart { get; }
        public bool IsAbsoluteLoopTime { get; }
        public double MovingAverageLaptimeDelta { get; }
        public double ReferenceLaptime { get; }
        public IReadOnlyDictionary<long, DriverParameters> DriverParameters { get; }
        /// <summary>
        /// The three lap lists start empty, so callers can add to them without checking for null.
        /// </summary>
        public List<LapReal> LapsReal { get; set; }
        public List<LapCompleted> LapsCompleted { get; set; }
        public List<LapExtrapolated> LapsExtrapolated { get; set; }
        /// <summary>
        /// Unlike the lap lists, this and the other collection setters below stay null until a
        /// caller assigns them, except MaxDrivingTimeInWindowByDriver.
        /// </summary>
        public List<CalculationResult> OverAllResults { get; set; }
        public Lap CurrentLap { get; set; }
        public Lap PreviousLap { get; set; }
        public CalculationResult Result { get; set; }
        public CalculationResult CurrentOverAllResult { get; set; }
        public Dictionary<int, List<SpeedAc>> SpeedsByLap { get; set; }
        public Dictionary<int, List<InOutTime>> InOutsByLap { get; set; }
        public IEnumerable<long> CarsWithData { get; set; }
        public StintResult CurrentRunningStint { get; set; }
        public Dictionary<long, double> MaxDrivingTimeInWindowByDriver { get; set; }

        public CalculationContext(long carId, Car car, Session session, IEnumerable<RaceItem> raceItems, bool isAbsoluteLoopTime, double movingAverageLaptimeDelta, double referenceLaptime, IReadOnlyDictionary<long, DriverParameters> driverParameters)
        {
            CarId = carId;
            Car = car;
            Session = session;
            RaceItems = raceItems;
            IsAbsoluteLoopTime = isAbsoluteLoopTime;
            MovingAverageLaptimeDelta = movingAverageLaptimeDelta;
            ReferenceLaptime = referenceLaptime;
            DriverParameters = driverParameters;
            // A null raceItems is accepted: the search is skipped and RaceStart stays null.
            if (raceItems != null)
            {
                foreach (var raceItem in raceItems)
                {
                    if (raceItem.ItemType == ItemType.RaceStart)
                    {
                        RaceStart = raceItem;
                        // Stopping here keeps the first match, so any later RaceStart items are
                        // ignored.
                        break;
                    }
                }
            }
            LapsReal = new List<LapReal>();
            LapsExtrapolated = new List<LapExtrapolated>();
            LapsCompleted = new List<LapCompleted>();
            MaxDrivingTimeInWindowByDriver = new Dictionary<long, double>();
        }
    }
}
