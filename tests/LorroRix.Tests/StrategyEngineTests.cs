/*
 * Drives the endurance and Zenvetor strategy engines against an in-memory race that plays every
 * proxy they are initialized with, then checks the laps each engine projects to the flag and the
 * custom values it stores. Each test builds a Race and calls Run, then reads Race.Extrapolated and
 * Race.Values. Run routes NLog errors into a memory target, initializes the engine with the race
 * as all eight proxies, disposes the engine and clears the logging configuration again. The last
 * test checks on its own that a proxy display item's colours round-trip as text.
 */
using LorroRix.Client.WebApiProxy;
using LorroRix.Client.WebApiProxy.Model;
using LorroRix.StrategyEngine.Endurance;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using LorroRix.StrategyEngine.Zenvetor;
using NLog;
using NLog.Targets;
using Xunit;
using Car = LorroRix.Client.WebApiProxy.Car;
using DisplayFieldInformation = LorroRix.Client.WebApiProxy.DisplayFieldInformation;
using PitInfo = LorroRix.Client.WebApiProxy.Model.PitInfo;

namespace LorroRix.Tests;

// The engines share the strategy managers, so their runs stay in this one (sequential) class.
public class StrategyEngineTests
{
    /// <summary>
    /// Seed for event ids: each Race takes the next one, so every test sees a different current
    /// event.
    /// </summary>
    private static long _eventId = 100;

    /// <summary>
    /// A one-hour race of 100 s laps seen through the Web API proxy's models, answered as the Web API controllers
    /// would (laps in ms, stint duration in minutes), with an in-memory store for fields and values.
    /// </summary>
    private sealed class Race : ISeEventProxy, ISeSessionProxy, ISeTrackProxy, ISeCarsProxy, ISeLapsProxy, ISeCustomFieldsProxy, ISeCustomValuesProxy, ISeCustomViewsProxy
    {
        public readonly Car Car;
        /// <summary>
        /// Completed laps, timed in ms. Laps 1 to 8 belong to Anna (11) and laps 9 onwards to Bob
        /// (12), and the stint index switches to 1 from lap 8.
        /// </summary>
        private readonly List<Lap> _laps = [];
        /// <summary>
        /// The latest projection per car as passed to SetExtrapolatedLaps; each call replaces the
        /// previous list.
        /// </summary>
        public readonly Dictionary<long, List<ISeLap>> Extrapolated = [];
        public readonly List<ISeCustomValue> Values = [];
        private readonly List<ISeCustomField> _fields = [];
        private readonly List<ISeCustomView> _views = [];
        private readonly long _eventId = Interlocked.Increment(ref StrategyEngineTests._eventId);
        /// <summary>
        /// One counter serves fields, values and views alike, so ids are unique across all three
        /// stores and start at 1.
        /// </summary>
        private long _nextId = 1;
        private readonly int? _raceLaps;

        /// <param name="raceLaps">When given, the race is run over this many laps instead of one hour.</param>
        public Race(CarPitStopPosition pitPosition, int lapsDone, int? raceLaps = null)
        {
            _raceLaps = raceLaps;
            // Reference lap of 100 s, 12-lap stints, 60 s stops and 30 s for the last stop; the
            // tests below trace these numbers.
            Car = new Car
            {
                Id = 1, CarNumber = "7", Class = "LMP2", Watch = true, PitPosition = pitPosition,
                Drivers = [new Driver { Id = 11, CarId = 1, Name = "Anna", ShortName = "ANN", IsUsed = true, ProviderId = "a", Order = 1 },
                           new Driver { Id = 12, CarId = 1, Name = "Bob", ShortName = "BOB", ProviderId = "b", Order = 2 }],
                CarParameters = new RaceParameters(carId: 1, lapTimeRef: 100, lapStint: 12, pitStopTime: 60, lastPitStopTime: 30, stintDuration: 20, endRaceMode: false),
            };
            // Anna drives to the stop on lap 8 (in 780 s, out 870 s), then Bob.
            for (int n = 1; n <= lapsDone; n++)
                _laps.Add(new Lap(n, 1, "7", 100000, 1_700_000_000_000 + n * 100000L, n * 100000, n < 9 ? 11 : 12, n < 9 ? "Anna" : "Bob", n < 8 ? 0 : 1, false, isUsed: true,
                    inOuts: new PitInfo(1, n, pitInRacetime: n == 8 ? 780000 : null, pitOutRacetime: n == 9 ? 870000 : null, nbPitStop: n < 8 ? 0 : 1)));
        }

        ISeEvent ISeEventProxy.GetCurrentEvent() => new Event { Id = _eventId, Name = "Test", DateEvent = DateTime.Today };
        /// <summary>
        /// A null lap count gives a timed session of 60; otherwise it is a distance session of that
        /// many laps, for example 30 in the distance test.
        /// </summary>
        ISeSession ISeSessionProxy.GetCurrentSession() => new Session { Id = 2, SessionType = SessionSessionType.Race, DurationType = _raceLaps == null ? SessionDurationType.Duration : SessionDurationType.Distance, SessionDuration = 60, SessionDistance = _raceLaps };
        ISeTrack ISeTrackProxy.GetCurrentTrack() => new Track(3, "Ring", 5000, 100, ratioIN: 0.9, ratioOUT: 0.3, pitlaneSpeed: 60, timePitlane: 30, timeInPitlane: 10, timeOutPitlane: 20);
        IEnumerable<ISeCar> ISeCarsProxy.GetCars() => [Car];

        IEnumerable<ISeLap> ISeLapsProxy.GetCompletedLaps(long carId) => _laps.Where(l => l.CarId == carId);
        /// <summary>
        /// A single result for car 7 whose lap count and race time follow the completed laps: with
        /// 15 laps the race time is 1 500 000 ms.
        /// </summary>
        IEnumerable<ISeCarResult> ISeLapsProxy.GetCurrentCarResults() => [new CarResult(_laps.Count, 1, "7", 100000, 0, _laps.Count * 100000, 11, movingAverageLaptime: 100000, lastLaptime: 100000, lastPassingTime: 0, lastRaceTime: _laps.Count * 100000)];
        void ISeLapsProxy.SetExtrapolatedLaps(long carId, bool clearAllExistingLaps, IEnumerable<ISeLap> extrapolatedLaps) => Extrapolated[carId] = extrapolatedLaps.ToList();
        void ISeLapsProxy.CreateRealLap(ISeLap newLap) { }
        ISeLap ISeLapsProxy.CreateObject() => new Lap(0, 0, laptime: 0, passingTime: 0, raceTime: 0, driverId: 0, inOuts: new PitInfo(0, 0), trackStatus: new TrackStatus());

        IEnumerable<ISeCustomField> ISeCustomFieldsProxy.GetCustomFields() => _fields.ToList();
        IEnumerable<ISeCustomField> ISeCustomFieldsProxy.SetCustomFields(IEnumerable<ISeCustomField> customFields) => Store(_fields, customFields, f => f.Id, (f, id) => f.Id = id);
        /// <summary>
        /// RemoveAll returns a count, which is never negative, so the delete methods here always
        /// report success.
        /// </summary>
        bool ISeCustomFieldsProxy.DeleteCustomFields(IEnumerable<long> ids) => _fields.RemoveAll(f => ids.Contains(f.Id)) >= 0;
        ISeCustomField ISeCustomFieldsProxy.CreateObject() => new CustomField();

        /// <summary>
        /// Values are scoped by which of CarId, SessionId and LapNumber are set. Event values have
        /// neither car nor session, and session values have a session but no car.
        /// </summary>
        IEnumerable<ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesEvent() => Values.Where(v => v.CarId == null && v.SessionId == null).ToList();
        IEnumerable<ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesSession() => Values.Where(v => v.CarId == null && v.SessionId != null).ToList();
        IEnumerable<ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesCar(long carId) => Values.Where(v => v.CarId == carId && v.SessionId == null).ToList();
        /// <summary>
        /// Car-session values have a session and no lap (null or 0). Values with LapNumber above 0
        /// go to GetCustomValuesLap instead, whatever their session.
        /// </summary>
        IEnumerable<ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesCarSession(long carId) => Values.Where(v => v.CarId == carId && v.SessionId != null && v.LapNumber is null or 0).ToList();
        IEnumerable<ISeCustomValue> ISeCustomValuesProxy.GetCustomValuesLap(long carId) => Values.Where(v => v.CarId == carId && v.LapNumber > 0).ToList();
        /// <summary>
        /// Create and update both go through Store, so each one upserts by id. Store returns a list
        /// and never null, so both report true.
        /// </summary>
        bool ISeCustomValuesProxy.CreateCustomValues(IEnumerable<ISeCustomValue> customValues) => Store(Values, customValues, v => v.Id, (v, id) => v.Id = id) != null;
        bool ISeCustomValuesProxy.UpdateCustomValues(IEnumerable<ISeCustomValue> customValues) => Store(Values, customValues, v => v.Id, (v, id) => v.Id = id) != null;
        bool ISeCustomValuesProxy.DeleteCustomValues(IEnumerable<long> ids) => Values.RemoveAll(v => ids.Contains(v.Id)) >= 0;
        ISeCustomValue ISeCustomValuesProxy.CreateObject() => new CustomValue(0, 0, 0);

        IEnumerable<ISeCustomView> ISeCustomViewsProxy.GetCustomViews() => _views.ToList();
        ISeCustomView ISeCustomViewsProxy.GetCustomView(long viewId) => _views.FirstOrDefault(v => v.Id == viewId);
        IEnumerable<ISeCustomView> ISeCustomViewsProxy.SetCustomViews(IEnumerable<ISeCustomView> customViews) => Store(_views, customViews, v => v.Id, (v, id) => v.Id = id);
        bool ISeCustomViewsProxy.DeleteCustomViews(IEnumerable<long> ids) => _views.RemoveAll(v => ids.Contains(v.Id)) >= 0;
        ISeCustomView ISeCustomViewsProxy.CreateObject() => new CustomView(0, 0, items: new DisplayItemCollection { CustomFields = [], Images = [], Labels = [] });
        ISeDisplayFieldInformation ISeCustomViewsProxy.CreateDisplayFieldInformation() => new DisplayFieldInformation(null);
        ISeDisplayImageInformation ISeCustomViewsProxy.CreateDisplayImageInformation() => new DisplayImageInformation(null);
        ISeDisplayLabelInformation ISeCustomViewsProxy.CreateDisplayLabelInformation() => new DisplayLabelInformation(null);

        /// <summary>Saves the items as the server does: new ones (id 0) get an id, known ids are replaced.</summary>
        private List<T> Store<T>(List<T> store, IEnumerable<T> items, Func<T, long> id, Action<T, long> setId)
        {
            // Materialized once, so the returned list holds the same instances whose ids were just
            // set.
            var saved = items.ToList();
            foreach (var item in saved)
            {
                // An id of 0 or below marks a new item: with _nextId at 4, the item gets id 4 and
                // the counter moves to 5.
                if (id(item) <= 0)
                    setId(item, _nextId++);
                // Replacement by id removes the old copy and appends the new one, so if one batch
                // repeats an id, the later item wins.
                store.RemoveAll(o => id(o) == id(item));
                store.Add(item);
            }
            return saved;
        }

        /// <summary>
        /// Single throws when no field, or more than one field, carries the name.
        /// </summary>
        public long FieldId(string name) => _fields.Single(f => f.Name == name).Id;

        /// <summary>Runs one engine pass (its timer never fires) and returns what it logged as errors.</summary>
        public IList<string> Run(StrategyEngine.Core.StrategyEngineBase engine)
        {
            // Captures the message and the full exception text, but only for Error and above.
            var errors = new MemoryTarget { Layout = "${message} ${exception:format=tostring}" };
            LogManager.Setup().LoadConfiguration(c => c.ForLogger().FilterMinLevel(LogLevel.Error).WriteTo(errors));
            // Both engines take the race for all eight proxies, and the branches differ only in
            // the engine type. Any other engine type makes the cast throw.
            if (engine is StrategyEngineEndurance endurance)
                endurance.Initialize(this, this, this, this, this, this, this, this, int.MaxValue);
            else
                ((StrategyEngineZenvetor)engine).Initialize(this, this, this, this, this, this, this, this, int.MaxValue);
            engine.Dispose();
            // Clearing the configuration detaches the memory target, so later runs do not log into
            // this list.
            LogManager.Configuration = null;
            return errors.Logs;
        }
    }

    /// <summary>
    /// Throws if the engine never passed laps for this car to SetExtrapolatedLaps.
    /// </summary>
    private static List<ISeLap> Projected(Race race) => race.Extrapolated[race.Car.Id];

    [Fact]
    public void Endurance_ProjectsTheStintsAndStopsToTheFlag()
    {
        var race = new Race(CarPitStopPosition.IN_CH_PIT_OUT, 15);
        Assert.Empty(race.Run(StrategyEngineEndurance.Instance));

        var laps = Projected(race);
        // The projection starts right after the 15 completed laps and numbers its laps without
        // gaps.
        Assert.Equal(Enumerable.Range(16, laps.Count), laps.Select(l => l.LapNumber));
        // Bob's stint began on lap 9: 12-lap stints end on laps 20 and 32, then the last stint runs to the flag.
        Assert.Equal([20, 32], laps.Where(l => l.PitInRacetime > 0).Select(l => l.LapNumber));
        // Projected race times are compared in seconds, unlike the input laps in ms: the last lap
        // reaches 3600 s and the one before it does not.
        Assert.True(laps[^1].RaceTime >= 3600 && laps[^2].RaceTime < 3600);
        // Only values tied to a field and holding non-empty text are counted, and five are
        // expected.
        Assert.Equal(5, race.Values.Count(v => v.CustomFieldId > 0 && v.StringValue?.Length > 0));
    }

    [Fact]
    public void Endurance_DistanceRace_CountsTheRemainingLapsFromTheLastFinishedLap()
    {
        // 15 of 30 laps done, last stop on lap 8: 15 laps remain, not 30 - 8.
        var race = new Race(CarPitStopPosition.IN_CH_PIT_OUT, 15, raceLaps: 30);
        Assert.Empty(race.Run(StrategyEngineEndurance.Instance));

        var carVariables = race.Values.Single(v => v.CustomFieldId == race.FieldId("CarVariablesInfo")).StringValue;
        // Multiline pattern: the line may pad with spaces before 15 and may end with a CR, so
        // Windows line ends also match.
        Assert.Matches(@"(?m)^RemainingLaps: +15\r?$", carVariables);
        // The projection stops at the race's 30th lap instead of running to a clock.
        Assert.Equal(30, Projected(race)[^1].LapNumber);
    }

    [Theory]
    [InlineData(CarPitStopPosition.IN_PIT_CH_OUT, 10 + 60)] // box before the line: the stop is on the in lap
    [InlineData(CarPitStopPosition.IN_CH_PIT_OUT, 10)]      // line before the box: the stop is on the out lap
    public void Endurance_PutsTheStopOnTheLapThatHoldsTheBox(CarPitStopPosition pitPosition, double inLapTimeAfterPitIn)
    {
        var race = new Race(pitPosition, 15);
        race.Run(StrategyEngineEndurance.Instance);

        var inLap = Projected(race).First(l => l.PitInRacetime > 0);
        // With timeInPitlane 10 and pitStopTime 60, IN_PIT_CH_OUT ends the in lap 70 s after pit
        // in, while IN_CH_PIT_OUT leaves only the 10 s of lane. The final 6 is the decimal
        // precision of the comparison.
        Assert.Equal(inLapTimeAfterPitIn, inLap.RaceTime - inLap.PitInRacetime, 6);
    }

    [Fact]
    public void Endurance_TheLastStopIsEnteredWithItsOwnStopTime()
    {
        // IN_PIT_CH_OUT puts the stop time on the in lap, so that time shows in RaceTime minus
        // PitInRacetime.
        var race = new Race(CarPitStopPosition.IN_PIT_CH_OUT, 15);
        race.Run(StrategyEngineEndurance.Instance);

        // The stop on lap 32 is the last one: 10 s of pit lane and its 30 s stop (not the usual 60 s) end that lap.
        var lastInLap = Projected(race).Last(l => l.PitInRacetime > 0);
        Assert.Equal(32, lastInLap.LapNumber);
        Assert.Equal(10 + 30, lastInLap.RaceTime - lastInLap.PitInRacetime, 6);
    }

    [Fact]
    public void Zenvetor_ProjectsTheStintsStopsAndDriversToTheFlag()
    {
        var race = new Race(CarPitStopPosition.IN_CH_PIT_OUT, 15);
        Assert.Empty(race.Run(StrategyEngineZenvetor.Instance));

        var laps = Projected(race);
        Assert.Equal([20, 32], laps.Where(l => l.PitInRacetime > 0).Select(l => l.LapNumber));
        Assert.True(laps[^1].RaceTime >= 3600 && laps[^2].RaceTime < 3600);
        // Each driver's usual run is two stints: Bob keeps the car through the stop on lap 32, then Anna.
        Assert.All(laps, l => Assert.Equal(l.LapNumber <= 32 ? 12 : 11, l.DriverId));
        // 1500 s is the race time of the 15 completed laps of 100 s each, read back from the
        // single value of the RaceTime field.
        Assert.Equal(1500, race.Values.Single(v => v.CustomFieldId == race.FieldId("RaceTime")).TimespanValue);
    }

    [Fact]
    public void Zenvetor_RunsTheWholePitLaneInOneLapWhenTheLineIsBeforeIt()
    {
        var race = new Race(CarPitStopPosition.CH_IN_PIT_OUT, 15);
        race.Run(StrategyEngineZenvetor.Instance);

        var pitLap = Projected(race).First(l => l.PitInRacetime > 0);
        // With the line before the pit lane, pit in and pit out fall on the same projected lap,
        // with out after in.
        Assert.True(pitLap.PitOutRacetime > pitLap.PitInRacetime);
        Assert.Equal(80 + 30 + 10 + 60, pitLap.Laptime, 6); // track to the pit entry, pit lane, pit exit to the line, and the stop
    }

    [Fact]
    public void ProxyDisplayItem_ColoursReadBackAsHtmlTextTheEngineCanWriteAgain()
    {
        ISeDisplayItemInformation item = new LorroRix.Client.WebApiProxy.Model.DisplayItemInformation();
        item.BackColorArgb = "#FF161616";
        // Writing back the value just read must leave the same text, not a converted form.
        item.BackColorArgb = item.BackColorArgb;
        // The fore colour is never set, so white is what the item reports without one.
        Assert.Equal(("#FF161616", "#FFFFFFFF"), (item.BackColorArgb, item.ForeColorArgb));
    }
}
