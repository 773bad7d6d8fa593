/*
 * A singleton strategy engine that, once given the LorroRix proxies, runs its engine loop once
 * straight away and then again on each tick of a System.Timers.Timer. Each strategy computation
 * builds a global context plus per-car and per-category contexts, and runs a fixed chain of
 * analysers over them. It then turns the results for watched cars into custom values grouped by
 * view, extrapolates laps, and sends the whole batch in one call. Validation overrides log
 * warnings and return false when car or session data is unusable. Timer callbacks are serialized
 * by an interlocked flag and skipped once disposal has begun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using LorroRix.StrategyEngine.Zenvetor.Model;

namespace LorroRix.StrategyEngine.Zenvetor
{
    /// <summary>
    /// Only one instance can exist because the constructor is private; callers must use Instance
    /// and then Initialize before the timer runs anything.
    /// </summary>
    public class StrategyEngineZenvetor : StrategyEngineBase
    {
        /// <summary>
        /// Guards the lazy creation in Instance so that two threads reading it at the same time
        /// cannot each create an engine.
        /// </summary>
        private static readonly object Padlock = new object();
        /// <summary>
        /// Set once by Instance and never cleared in this class, so Dispose followed by Initialize
        /// reuses the same object.
        /// </summary>
        private static StrategyEngineZenvetor? _instance;
        /// <summary>
        /// Created by InitTimer during Initialize, so it is null before the first Initialize and
        /// must not be touched before then.
        /// </summary>
        private System.Timers.Timer? _loopTimer;
        /// <summary>
        /// Re-entrancy flag for LoopTimer_Elapsed: 0 means idle and 1 means a loop is running. It
        /// is only changed through Interlocked calls so that concurrent timer threads agree on who
        /// owns the run.
        /// </summary>
        private int _loopTimerInterlock;
        /// <summary>
        /// Kept as a long so Interlocked.Read can be used on it. Dispose sets it to 1 and
        /// Initialize resets it to 0; while it is 1, timer callbacks do nothing.
        /// </summary>
        private long _isDisposing;

        /// <summary>
        /// Private so that Instance is the only way to obtain the engine.
        /// </summary>
        private StrategyEngineZenvetor() { }

        /// <summary>
        /// Returns the single engine, creating it on first access.
        /// </summary>
        public static StrategyEngineZenvetor Instance
        {
            get
            {
                // The null-coalescing assignment runs inside the lock, so even if several threads
                // arrive at once only one constructor call happens.
                lock (Padlock)
                {
                    _instance ??= new StrategyEngineZenvetor();
                }

                // Read after the lock is released; this is sound because the field is set once and
                // never set back to null here.
                return _instance!;
            }
        }

        /// <summary>
        /// Sets up the base with all eight proxies, clears the disposing flag, builds the timer,
        /// runs one engine pass on the calling thread, and only then starts the timer. loopInterval
        /// is the timer interval in milliseconds.
        /// </summary>
        public void Initialize(
            ISeEventProxy eventProxy,
            ISeSessionProxy sessionProxy,
            ISeTrackProxy trackProxy,
            ISeCarsProxy carsProxy,
            ISeLapsProxy lapsProxy,
            ISeCustomFieldsProxy customFieldsProxy,
            ISeCustomValuesProxy customValuesProxy,
            ISeCustomViewsProxy customViewsProxy,
            int loopInterval)
        {
            base.Initialize(
                eventProxy,
                sessionProxy,
                trackProxy,
                carsProxy,
                lapsProxy,
                customFieldsProxy,
                customValuesProxy,
                customViewsProxy);

            // Cleared after the base setup so that a singleton disposed earlier becomes live
            // again. Without this, LoopTimer_Elapsed would keep skipping every tick.
            _isDisposing = 0;

            // Set the timer
            InitTimer(loopInterval);

            // The first pass runs synchronously, before the timer starts, so the first results do
            // not wait a full interval. It also means Initialize blocks until that pass finishes.
            RunEngineLoop();

            // True when there is no token or the token has not been cancelled. A cancelled token
            // leaves the timer created but stopped, so only the single pass above runs.
            if ((this.CancellationToken != null && this.CancellationToken.Value.IsCancellationRequested == false) || this.CancellationToken == null)
            {
                _loopTimer!.Start();
            }
        }

        /// <summary>
        /// Teardown order matters. The disposing flag is raised first so that a tick arriving
        /// mid-teardown skips the loop. Then the timer is stopped, unhooked and disposed, the
        /// proxies are dropped, and base cleanup runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Interlocked so the write is seen by timer threads that use Interlocked.Read on
                // the same field.
                System.Threading.Interlocked.Exchange(ref _isDisposing, 1);

                // The timer is null when Dispose runs before any Initialize, and that case is
                // skipped.
                if (_loopTimer != null)
                {
                    _loopTimer!.Stop();
                    _loopTimer.Elapsed -= LoopTimer_Elapsed;
                    _loopTimer.Dispose();
                }

                // Dropping the proxies means the engine cannot compute again until Initialize
                // supplies a new set.
                CarsProxy = null;
                CustomFieldsProxy = null;
                CustomValuesProxy = null;
                CustomViewsProxy = null;
                EventProxy = null;
                LapsProxy = null;
                SessionProxy = null;
                TrackProxy = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// One strategy pass. Contexts are built from all cars and categories, then the analysers
        /// run in a fixed sequence on the same context objects. Custom values are then collected
        /// for watched cars only, and everything gathered in newCustomValues is sent in a single
        /// SetCustomValues call at the end.
        /// </summary>
        protected override void ComputeStrategy()
        {
            // Every view method and the extrapolation step append to this list, so nothing is sent
            // piecemeal.
            List<ISeCustomValue> newCustomValues = new();

            // Instantiate the global context
            ContextGlobal globalContext = new();

            // Instantiate the cars context
            List<ContextCar> carsContext = ContextCar.CreateCarsContext(MngCars.GetAllCars(), globalContext);

            // Category contexts are built from the car contexts just created, which ties each
            // category to the same car context objects the analysers update.
            List<ContextCategory> categoriesContext = ContextCategory.CreateCatsContext(MngCars.GetCategories(), carsContext);

            // Analyse the cars
            Analysor.AnalyseCars(carsContext, globalContext);

            // Receives both car and category contexts; the category contexts are what
            // SetViewTrackAnalysis later reads as TrackEvolution.
            TrackAnalysor.AnalyseTrack(carsContext, categoriesContext, globalContext);

            // Compute the drivers
            DriverAnalysor.Analyse(carsContext, categoriesContext, globalContext, LapsProxy);

            // Compute the stints
            StintAnalysor.Analyse(carsContext, globalContext);

            // Compute the parameters
            ParamCalculator.ComputeParam(carsContext, globalContext);

            // Calculate heuristics
            Heuristicor.ComputeHeuristics(carsContext, globalContext);

            // Analysis covers every car, but the views, extrapolation and driver totals below only
            // see cars flagged for watching.
            IEnumerable<ContextCar> watchedCarsContext = GetWatchedCarsCtx(carsContext);

            // Set the global view
            SetViewGlobal(globalContext, newCustomValues);

            // Set car analysis
            SetViewCarAnalysis(watchedCarsContext, globalContext, newCustomValues);

            // Set driver
            SetViewDriverAnalysis(watchedCarsContext, globalContext, newCustomValues);

            // Set tyre
            SetViewTyresAnalysis(watchedCarsContext, globalContext, newCustomValues);

            // Set track analysis
            SetViewTrackAnalysis(watchedCarsContext, categoriesContext, globalContext, newCustomValues);

            // Runs after the views are filled and may add its own values to newCustomValues
            // through Extrapolator.
            Extrapolation(watchedCarsContext, globalContext, newCustomValues);

            // Driver info for extrapolated datas
            UpdateViewDriverAnalysis(watchedCarsContext, globalContext, newCustomValues);

            // Send the custom values
            SetCustomValues(newCustomValues);
        }

        /// <summary>
        /// Keeps cars whose CarObj.Watch is true and preserves the input order. It returns an empty
        /// list when none are watched, and every later step then adds no per-car values.
        /// </summary>
        private IEnumerable<ContextCar> GetWatchedCarsCtx(IEnumerable<ContextCar> carsCtx)
        {
            // A concrete list is returned so the five view passes that enumerate it do not re-run
            // the filter.
            List<ContextCar> watchedCarsCtx = new();

            foreach (ContextCar carCtx in carsCtx)
            {
                if (carCtx.CarObj.Watch)
                {
                    watchedCarsCtx.Add(carCtx);
                }
            }

            return watchedCarsCtx;
        }

        /// <summary>
        /// Writes the seven session-level values. They carry only the event and session ids, with
        /// no car id.
        /// </summary>
        private void SetViewGlobal(ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            long eveId = globalCtx.Param.EventId;
            long sesId = globalCtx.Param.SessionId;

            // Set race time
            long cusId = ManagerCustomFields.GetCustomFieldId("RaceTime");
            // Times are passed as numeric values, while counts and the race type go through
            // valueString using ToString on the current culture.
            ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, value: globalCtx.Var.CurrentRacetime);
            newCustomValues.Add(cv);

            // Set race duration
            cusId = ManagerCustomFields.GetCustomFieldId("RaceDuration");
            cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, value: globalCtx.Param.RaceDuration);
            newCustomValues.Add(cv);

            // Set race lap count
            cusId = ManagerCustomFields.GetCustomFieldId("RaceLapCount");
            cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, valueString: globalCtx.Param.RaceLapCount.ToString());
            newCustomValues.Add(cv);

            // Set race type
            cusId = ManagerCustomFields.GetCustomFieldId("RaceType");
            cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, valueString: globalCtx.Param.RaceType.ToString());
            newCustomValues.Add(cv);

            // Set winner car number
            cusId = ManagerCustomFields.GetCustomFieldId("WinnerCarNumber");
            cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, valueString: globalCtx.Var.WinnerCarNumber);
            newCustomValues.Add(cv);

            // Set winner end race time
            cusId = ManagerCustomFields.GetCustomFieldId("WinnerEndRacetime");
            cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, value: globalCtx.Var.WinnerEndRacetime);
            newCustomValues.Add(cv);

            // Set winner end lap count
            cusId = ManagerCustomFields.GetCustomFieldId("WinnerEndLapCount");
            cv = base.CreateCustomValue(cusId, eveId, sesId: sesId, valueString: globalCtx.Var.WinnerEndLapCount.ToString());
            newCustomValues.Add(cv);
        }

        /// <summary>
        /// For each watched car, appends the fixed block of per-car fields, then three aligned text
        /// rows: a column header (Sequence), lap counts (LapsSummary) and durations
        /// (DurationSummary). After those come the projected end lap, end time and slack time.
        /// </summary>
        private void SetViewCarAnalysis(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            long eveId = globalCtx.Param.EventId;
            long sesId = globalCtx.Param.SessionId;

            foreach (var carCtx in carsContext)
            {
                long carId = carCtx.CarObj.Id;

                // Set laptime ref
                long cusId = ManagerCustomFields.GetCustomFieldId("LapTimeRef");
                // The car id and session id are passed positionally here, unlike in SetViewGlobal,
                // so each value is scoped to one car.
                ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: carCtx.Param.LapTimeRef);
                newCustomValues.Add(cv);

                // Set laptime auto
                cusId = ManagerCustomFields.GetCustomFieldId("LapTimeAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: carCtx.Var.LapTimeAuto);
                newCustomValues.Add(cv);

                // Set stint lap count ref
                cusId = ManagerCustomFields.GetCustomFieldId("FuelStintLapCountRef");
                // Lap counts and pit-stop times use valueInt, while durations and lap times use
                // value.
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Param.FuelStintLapCountRef);
                newCustomValues.Add(cv);

                // Set stint lap count auto
                cusId = ManagerCustomFields.GetCustomFieldId("FuelStintLapCountAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.FuelStintLapCountAuto);
                newCustomValues.Add(cv);

                // Set fuel stint duration ref
                cusId = ManagerCustomFields.GetCustomFieldId("FuelStintDurationRef");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: carCtx.Var.FuelStintDurationRef);
                newCustomValues.Add(cv);

                // Set stint duration auto
                cusId = ManagerCustomFields.GetCustomFieldId("FuelStintDurationAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: carCtx.Var.FuelStintDurationAuto);
                newCustomValues.Add(cv);

                // Set stint duration manual
                cusId = ManagerCustomFields.GetCustomFieldId("FuelStintDurationManual");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: carCtx.Var.FuelStintDurationManual);
                newCustomValues.Add(cv);

                // Set fuel pit stop time ref
                cusId = ManagerCustomFields.GetCustomFieldId("FuelPitStopRef");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Param.FuelPitStopRef);
                newCustomValues.Add(cv);

                // Set fuel pit stop time auto
                cusId = ManagerCustomFields.GetCustomFieldId("FuelPitStopAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.FuelPitStopAuto);
                newCustomValues.Add(cv);

                // Set tyres stint count auto
                cusId = ManagerCustomFields.GetCustomFieldId("TyresStintsCountAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresStintsCountAuto);
                newCustomValues.Add(cv);

                // Set tyres stintlap count ref
                cusId = ManagerCustomFields.GetCustomFieldId("TyresStintLapCountRef");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresStintLapCountRef);
                newCustomValues.Add(cv);

                // Set tyres stint lap count auto
                cusId = ManagerCustomFields.GetCustomFieldId("TyresStintLapCountAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresStintLapCountAuto);
                newCustomValues.Add(cv);

                // Set tyres stintlap count manual
                cusId = ManagerCustomFields.GetCustomFieldId("TyresStintLapCountManual");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresStintLapCountManual);
                newCustomValues.Add(cv);

                // Set tyres change time auto
                cusId = ManagerCustomFields.GetCustomFieldId("TyresChangeTimeAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresChangeTimeAuto);
                newCustomValues.Add(cv);

                // Set tyres pit stop ref
                cusId = ManagerCustomFields.GetCustomFieldId("TyresPitStopRef");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresPitStopRef);
                newCustomValues.Add(cv);

                // Set tyres pit stop auto
                cusId = ManagerCustomFields.GetCustomFieldId("TyresPitStopAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresPitStopAuto);
                newCustomValues.Add(cv);

                // Set tyres pit stop manual
                cusId = ManagerCustomFields.GetCustomFieldId("TyresPitStopManual");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.TyresPitStopManual);
                newCustomValues.Add(cv);

                // Set last stint lap count
                cusId = ManagerCustomFields.GetCustomFieldId("LastStintLapCount");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.LastStintLapCount);
                newCustomValues.Add(cv);

                // Set last stint duration
                cusId = ManagerCustomFields.GetCustomFieldId("LastStintDuration");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: carCtx.Var.LastStintDuration);
                newCustomValues.Add(cv);

                // Set last pit stop ref
                cusId = ManagerCustomFields.GetCustomFieldId("LastPitStopRef");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Param.LastPitStopRef);
                newCustomValues.Add(cv);

                // Set last pit stop auto
                cusId = ManagerCustomFields.GetCustomFieldId("LastPitStopAuto");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.LastPitStop);
                newCustomValues.Add(cv);

                // Set sequence
                StringBuilder stringBuilder = new();
                // Header row of the sequence table. Its padded widths of 9, 3, 4, 8, 2 and 6
                // characters match the two summary rows below, so the three strings line up when
                // shown in a fixed-width font.
                stringBuilder.Append("current".PadRight(9));
                stringBuilder.Append("+  ");
                stringBuilder.Append("n".PadRight(4));
                stringBuilder.Append("x Full".PadRight(8));
                stringBuilder.Append("+ ");
                stringBuilder.Append("last".PadRight(6));

                cusId = ManagerCustomFields.GetCustomFieldId("Sequence");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: stringBuilder.ToString());
                newCustomValues.Add(cv);

                // Set laps summary
                stringBuilder = new();
                // Example: 12 laps left in the current stint, 3 full stints of 40 laps and a last
                // stint of 15 produce "12       +  3   x 40    + 15    ". PadRight never
                // truncates, so a longer number pushes the later columns right.
                stringBuilder.Append(carCtx.Var.CurrentStintRemainingLaps.ToString().PadRight(9));
                stringBuilder.Append("+  ");
                stringBuilder.Append(carCtx.Var.RemainingFullStintCount.ToString().PadRight(4));
                stringBuilder.Append(("x " + carCtx.Var.FullStintLapCount).PadRight(8));
                stringBuilder.Append("+ ");
                stringBuilder.Append(carCtx.Var.LastStintLapCount.ToString().PadRight(6));

                cusId = ManagerCustomFields.GetCustomFieldId("LapsSummary");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: stringBuilder.ToString());
                newCustomValues.Add(cv);

                // Set duration summary
                stringBuilder = new();
                // Same layout as the laps row, but in minutes:seconds. "x " plus an MM:SS value is
                // 7 characters, which fits the 8-wide column for durations under 100 minutes.
                stringBuilder.Append(DoubleToMMSS(carCtx.Var.CurrentStintRemainingTime).PadRight(9));
                stringBuilder.Append("+  ");
                stringBuilder.Append(carCtx.Var.RemainingFullStintCount.ToString().PadRight(4));
                stringBuilder.Append(("x " + DoubleToMMSS(carCtx.Var.FullStintDuration)).PadRight(8));
                stringBuilder.Append("+ ");
                stringBuilder.Append(DoubleToMMSS(carCtx.Var.LastStintDuration).PadRight(6));

                cusId = ManagerCustomFields.GetCustomFieldId("DurationSummary");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: stringBuilder.ToString());
                newCustomValues.Add(cv);

                // Set end lap count
                cusId = ManagerCustomFields.GetCustomFieldId("EndLapCount");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: carCtx.Var.EndLapCount);
                newCustomValues.Add(cv);

                // Set end time
                cusId = ManagerCustomFields.GetCustomFieldId("EndTime");
                // valueString is passed explicitly as null alongside the numeric value, so only
                // the number is carried.
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: null, value: carCtx.Var.EndRacetime);
                newCustomValues.Add(cv);

                // Set slack time
                cusId = ManagerCustomFields.GetCustomFieldId("SlackTime");
                cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: null, value: carCtx.Var.SlackTime);
                newCustomValues.Add(cv);
            }
        }

        /// <summary>
        /// Writes name, pace, lap stats, drive time and stint count for up to four drivers per car.
        /// Drivers are taken in the order the ExtendedDriversInfo keys enumerate, and any beyond
        /// the fourth get no fields.
        /// </summary>
        private void SetViewDriverAnalysis(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            long eveId = globalCtx.Param.EventId;
            long sesId = globalCtx.Param.SessionId;

            foreach (ContextCar carCtx in carsContext)
            {
                long carId = carCtx.CarObj.Id;

                // The keys are copied into a list so drivers can be addressed by position 0 to 3.
                List<long> contextDriversId = new(carCtx.ExtendedDriversInfo.Keys);

                // Set Driver1 name
                if (contextDriversId.Any())
                {
                    // Reached only when at least one key exists, so index 0 is valid.
                    long driId1 = contextDriversId[0];

                    DriverEx driver1 = carCtx.ExtendedDriversInfo[driId1];

                    long cusId = ManagerCustomFields.GetCustomFieldId("Driver1Name");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver1.DriverBase.Name);
                    newCustomValues.Add(cv);

                    // Set Driver1 pace auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver1PaceAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver1.PaceAutoUp);
                    newCustomValues.Add(cv);

                    // Set Driver1 lap count
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver1Laps");
                    // Formatted as "normed/total"; for example, 35 normed laps out of 40 gives
                    // "35/40".
                    string driver1Stats = driver1.NormedLapCount.ToString() + "/" + driver1.TotalLapCount;
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver1Stats);
                    newCustomValues.Add(cv);

                    // Set Driver1 drive time
                    cusId = ManagerCustomFields.GetCustomFieldId("ActualDriveTime1");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver1.ActualDrivingTime);
                    newCustomValues.Add(cv);

                    // Set Driver1 stints auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver1StintsAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver1.NbConsecutiveStintAuto);
                    newCustomValues.Add(cv);
                }

                // Set Driver2 name
                if (contextDriversId.Count > 1)
                {
                    long driId2 = contextDriversId[1];

                    DriverEx driver2 = carCtx.ExtendedDriversInfo[driId2];

                    long cusId = ManagerCustomFields.GetCustomFieldId("Driver2Name");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver2.DriverBase.Name);
                    newCustomValues.Add(cv);

                    // Set Driver2 pace auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver2PaceAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver2.PaceAutoUp);
                    newCustomValues.Add(cv);

                    // Set Driver2 lap count
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver2Laps");
                    string driver2Stats = driver2.NormedLapCount.ToString() + "/" + driver2.TotalLapCount;
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver2Stats);
                    newCustomValues.Add(cv);

                    // Set Driver2 drive time
                    cusId = ManagerCustomFields.GetCustomFieldId("ActualDriveTime2");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver2.ActualDrivingTime);
                    newCustomValues.Add(cv);

                    // Set Driver2 stints auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver2StintsAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver2.NbConsecutiveStintAuto);
                    newCustomValues.Add(cv);
                }

                // Set Driver3 name
                if (contextDriversId.Count > 2)
                {
                    long driId3 = contextDriversId[2];

                    DriverEx driver3 = carCtx.ExtendedDriversInfo[driId3];

                    long cusId = ManagerCustomFields.GetCustomFieldId("Driver3Name");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver3.DriverBase.Name);
                    newCustomValues.Add(cv);

                    // Set Driver3 pace auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver3PaceAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver3.PaceAutoUp);
                    newCustomValues.Add(cv);

                    // Set Driver3 lap count
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver3Laps");
                    string driver3Stats = driver3.NormedLapCount.ToString() + "/" + driver3.TotalLapCount;
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver3Stats);
                    newCustomValues.Add(cv);

                    // Set Driver3 drive time
                    cusId = ManagerCustomFields.GetCustomFieldId("ActualDriveTime3");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver3.ActualDrivingTime);
                    newCustomValues.Add(cv);

                    // Set Driver3 stints auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver3StintsAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver3.NbConsecutiveStintAuto);
                    newCustomValues.Add(cv);
                }

                // Set Driver4 name
                if (contextDriversId.Count > 3)
                {
                    long driId4 = contextDriversId[3];

                    DriverEx driver4 = carCtx.ExtendedDriversInfo[driId4];

                    long cusId = ManagerCustomFields.GetCustomFieldId("Driver4Name");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver4.DriverBase.Name);
                    newCustomValues.Add(cv);

                    // Set Driver4 pace auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver4PaceAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver4.PaceAutoUp);
                    newCustomValues.Add(cv);

                    // Set Driver4 lap count
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver4Laps");
                    string driver4Stats = driver4.NormedLapCount.ToString() + "/" + driver4.TotalLapCount;
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: driver4Stats);
                    newCustomValues.Add(cv);

                    // Set Driver4 drive time
                    cusId = ManagerCustomFields.GetCustomFieldId("ActualDriveTime4");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver4.ActualDrivingTime);
                    newCustomValues.Add(cv);

                    // Set Driver4 stints auto
                    cusId = ManagerCustomFields.GetCustomFieldId("Driver4StintsAuto");
                    cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueInt: driver4.NbConsecutiveStintAuto);
                    newCustomValues.Add(cv);
                }
            }
        }

        /// <summary>
        /// Writes only each driver's total drive time. It runs after Extrapolation, so it reads
        /// TotalDrivingTime from the same car contexts the extrapolator has just worked on.
        /// </summary>
        private void UpdateViewDriverAnalysis(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            long eveId = globalCtx.Param.EventId;
            long sesId = globalCtx.Param.SessionId;

            foreach (ContextCar carCtx in carsContext)
            {
                long carId = carCtx.CarObj.Id;

                // Uses the same key order as SetViewDriverAnalysis, so TotalDriveTimeN refers to
                // the same driver as DriverNName.
                List<long> contextDriversId = new(carCtx.ExtendedDriversInfo.Keys);

                // Set Driver1 total drive time
                if (contextDriversId.Any())
                {
                    long driId1 = contextDriversId[0];

                    DriverEx driver1 = carCtx.ExtendedDriversInfo[driId1];

                    long cusId = ManagerCustomFields.GetCustomFieldId("TotalDriveTime1");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver1.TotalDrivingTime);
                    newCustomValues.Add(cv);
                }

                // Set Driver2 total drive time
                if (contextDriversId.Count > 1)
                {
                    long driId2 = contextDriversId[1];

                    DriverEx driver2 = carCtx.ExtendedDriversInfo[driId2];

                    long cusId = ManagerCustomFields.GetCustomFieldId("TotalDriveTime2");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver2.TotalDrivingTime);
                    newCustomValues.Add(cv);
                }

                // Set Driver3 total drive time
                if (contextDriversId.Count > 2)
                {
                    long driId3 = contextDriversId[2];

                    DriverEx driver3 = carCtx.ExtendedDriversInfo[driId3];

                    long cusId = ManagerCustomFields.GetCustomFieldId("TotalDriveTime3");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver3.TotalDrivingTime);
                    newCustomValues.Add(cv);
                }

                // Set Driver4 total drive time
                if (contextDriversId.Count > 3)
                {
                    long driId4 = contextDriversId[3];

                    DriverEx driver4 = carCtx.ExtendedDriversInfo[driId4];

                    long cusId = ManagerCustomFields.GetCustomFieldId("TotalDriveTime4");
                    ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, value: driver4.TotalDrivingTime);
                    newCustomValues.Add(cv);
                }
            }
        }

        /// <summary>
        /// Builds one text table per car from TyresDegradationPerStint: a header, then one row per
        /// stint key in the dictionary's enumeration order.
        /// </summary>
        private void SetViewTyresAnalysis(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            long eveId = globalCtx.Param.EventId;
            long sesId = globalCtx.Param.SessionId;

            foreach (var carCtx in carsContext)
            {
                long carId = carCtx.CarObj.Id;

                // Each list is read at index 0 for the tyres column and at index 1 for the
                // degradation, so every entry needs at least two elements.
                Dictionary<int, List<double>> tyreStint = carCtx.Var.TyresDegradationPerStint;

                StringBuilder textInfo = new();
                textInfo.Append("Stint".PadRight(7));
                textInfo.Append("Tyres".PadRight(10));
                textInfo.Append("Deg (s/lap)".PadRight(8));
                textInfo.AppendLine();

                foreach (var stint in tyreStint.Keys)
                {
                    textInfo.Append(stint.ToString().PadRight(9));
                    textInfo.Append(tyreStint[stint][0].ToString().PadRight(10));
                    // Degradation is shown with three decimals using the current culture's decimal
                    // separator; for example, 0.0456 becomes "0.046".
                    textInfo.Append(tyreStint[stint][1].ToString("0.000").PadRight(8));
                    textInfo.AppendLine();
                }

                // With an empty dictionary, only the header line is sent.
                long cusId = ManagerCustomFields.GetCustomFieldId("TyresDegradation");
                ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: textInfo.ToString());
                newCustomValues.Add(cv);
            }
        }

        /// <summary>
        /// For each watched car, lists the track evolution of every category whose name equals the
        /// car's Class, newest entry first. A car whose class matches no category gets just the
        /// header line.
        /// </summary>
        private void SetViewTrackAnalysis(
            IEnumerable<ContextCar> carsContext,
            IEnumerable<ContextCategory> catsContext,
            ContextGlobal globalCtx,
            List<ISeCustomValue> newCustomValues)
        {
            long eveId = globalCtx.Param.EventId;
            long sesId = globalCtx.Param.SessionId;

            foreach (var carCtx in carsContext)
            {
                long carId = carCtx.CarObj.Id;

                StringBuilder textInfo = new();
                textInfo.Append("RaceTime".PadRight(12));
                textInfo.Append("Track LapTimeRef".PadRight(10));
                textInfo.AppendLine();

                foreach (ContextCategory cat in catsContext)
                {
                    if (carCtx.CarObj.Class == cat.Param.CategoryName)
                    {
                        // Walks the list from the last index down to 0, so the most recently added
                        // sample is printed at the top.
                        for (int i = cat.Var.TrackEvolution.Count - 1; i >= 0; i--)
                        {
                            // Item1 is seconds of race time, shown as HH:MM:SS; Item2 is a lap
                            // time in seconds, shown as M:SS.fff.
                            textInfo.Append(DoubleToHHMMSS(cat.Var.TrackEvolution[i].Item1).PadRight(15));
                            textInfo.Append(DoubleToMSSfff(cat.Var.TrackEvolution[i].Item2).PadRight(10));
                            textInfo.AppendLine();
                        }
                    }
                }

                long cusId = ManagerCustomFields.GetCustomFieldId("TrackEvolution");
                ISeCustomValue cv = base.CreateCustomValue(cusId, eveId, carId, sesId, valueString: textInfo.ToString());
                newCustomValues.Add(cv);
            }
        }

        /// <summary>
        /// Hours come from the floored TotalHours, so durations past a day keep counting up. For
        /// example, 90061 seconds gives "25:01:01" rather than wrapping to "01:01:01".
        /// </summary>
        private static string DoubleToHHMMSS(double value)
        {
            // TimeSpan.FromSeconds throws OverflowException for values outside the TimeSpan range
            // and ArgumentException for NaN; nothing is caught here.
            TimeSpan time = TimeSpan.FromSeconds(value);

            var hours = Math.Floor(time.TotalHours);
            return hours.ToString("00") + ":" +
                   time.Minutes.ToString("00") + ":" +
                   time.Seconds.ToString("00");
        }

        /// <summary>
        /// Minutes come from the floored TotalMinutes, so hours fold into the minutes. For example,
        /// 3725 seconds gives "62:05".
        /// </summary>
        private static string DoubleToMMSS(double value)
        {
            TimeSpan time = TimeSpan.FromSeconds(value);

            var minutes = Math.Floor(time.TotalMinutes);
            return minutes.ToString("00") + ":" +
                   time.Seconds.ToString("00");
        }

        /// <summary>
        /// The custom format m\:ss\.fff uses the minutes component only, so hours are dropped. For
        /// example, 83.456 seconds gives "1:23.456", and 3683.5 seconds gives "1:23.500".
        /// </summary>
        private static string DoubleToMSSfff(double value)
        {
            return TimeSpan.FromSeconds(value).ToString("m\\:ss\\.fff");
        }

        /// <summary>
        /// Appends one labelled line: the label padded right to 30 characters, then the time padded
        /// left to 12, as hh:mm:ss or mm:ss.fff. If FromSeconds overflows, the exception is caught
        /// before anything is appended, so only an empty line is added.
        /// </summary>
        private static void AddLaptimeValue(StringBuilder sb, double value, string name, bool displayHour = false)
        {
            try
            {
                TimeSpan time = TimeSpan.FromSeconds(value);

                sb.Append((name + ":").PadRight(30));

                if (displayHour)
                {
                    // The hh specifier is the hours component, 0 to 23, so any whole days in the
                    // value are not shown.
                    sb.Append(time.ToString(@"hh\:mm\:ss").PadLeft(12));
                }
                else
                {
                    sb.Append(time.ToString(@"mm\:ss\.fff").PadLeft(12));
                }
            }
            catch (OverflowException)
            {
            }

            sb.AppendLine();
        }

        /// <summary>
        /// Same line layout as AddLaptimeValue, always in hh:mm:ss form.
        /// </summary>
        private static void AddTimeValue(StringBuilder sb, double value, string name)
        {
            AddLaptimeValue(sb, value, name, true);
        }

        /// <summary>
        /// Appends a labelled number formatted with the invariant culture, so the decimal separator
        /// is always a dot. When a unit is given it follows in brackets; for example, 12.5 with
        /// format "0.0" and unit "L" gives "12.5 (L)", left-padded to 12.
        /// </summary>
        private static void AddDecimalValue(StringBuilder sb, double value, string name, string? unit, string format)
        {
            sb.Append((name + ":").PadRight(30));

            if (String.IsNullOrEmpty(unit))
            {
                sb.Append((value.ToString(format, System.Globalization.CultureInfo.InvariantCulture) ?? "").PadLeft(12));
            }
            else
            {
                sb.Append((value.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + " (" + unit + ")").PadLeft(12));
            }

            sb.AppendLine();
        }

        /// <summary>
        /// bool.ToString writes "True" or "False", right-aligned in 12 characters after the
        /// 30-character label.
        /// </summary>
        private static void AddBooleanValue(StringBuilder sb, bool value, string name)
        {
            sb.Append((name + ":").PadRight(30));
            sb.Append(value.ToString().PadLeft(12));
            sb.AppendLine();
        }

        /// <summary>
        /// Formats with "0" and no unit, so the double is rounded to a whole number; for example,
        /// 3.6 is shown as "4".
        /// </summary>
        private static void AddIntValue(StringBuilder sb, double value, string name)
        {
            AddDecimalValue(sb, value, name, null, "0");
        }

        /// <summary>
        /// value must not be null, because PadLeft is called on it directly.
        /// </summary>
        private static void AddStringValue(StringBuilder sb, string value, string name)
        {
            sb.Append((name + ":").PadRight(30));
            sb.Append(value.PadLeft(12));
            sb.AppendLine();
        }

        /// <summary>
        /// For each watched car, replaces the stored extrapolated laps through LapsProxy. Retired
        /// cars, and any null car entry, get an empty list; the others get what
        /// Extrapolator.ExtrapolateCar returns, which may also add custom values.
        /// ResetNotWatchedCars runs at the end in every case, even when an argument is null and the
        /// loop is skipped.
        /// </summary>
        private void Extrapolation(IEnumerable<ContextCar>? carsContext, ContextGlobal? globalCtx, List<ISeCustomValue>? newCustomValues)
        {
            if (carsContext != null && globalCtx != null && newCustomValues != null)
            {
                foreach (var carCtx in carsContext)
                {
                    try
                    {
                        // Defaults to an empty list, so a retired car has its previous
                        // extrapolated laps replaced by nothing.
                        IEnumerable<ISeLap> extrapolatedLaps = new List<ISeLap>();
                        if (carCtx != null && carCtx.Var.IsRetired == false)
                        {
                            extrapolatedLaps = Extrapolator.ExtrapolateCar(carCtx, globalCtx, newCustomValues, LapsProxy);
                        }
                        // Called for retired cars too, with the empty default list.
                        LapsProxy.SetExtrapolatedLaps(carCtx!.CarObj.Id, true, extrapolatedLaps.ToList());
                    }
                    catch (Exception e)
                    {
                        // Errors are caught per car, so one car failing to extrapolate is logged
                        // and the loop moves on to the next.
                        Logger.Error(e);
                    }
                }
            }

            // Runs after the loop and outside the null check, so it happens on every pass.
            ResetNotWatchedCars();
        }

        // Control if all datas of each objects needed for the strategy engine
        // have been set. Otherwise, do not start
        protected override bool CheckEventDataBeforeComputing(ISeEvent eve)
        {
            // Nothing to control
            return true;
        }

        /// <summary>
        /// Returns false straight away when there are no categories or no cars. Otherwise it checks
        /// every car before returning, so all problems are logged in one pass. A bad id, an empty
        /// car number, or no drivers makes the result false; null parameters, a null class, a
        /// single driver, or more than four drivers only log a warning.
        /// </summary>
        protected override bool CheckCarDataBeforeComputing(IEnumerable<ISeCar> cars)
        {
            bool isOk = true;

            // Count() on an enumerable may iterate the whole sequence; any category at all is
            // enough to pass.
            if (MngCars.GetCategories().Count() == 0)
            {
                Logger.Warn("Cars have no class. Please create at least one class and attribute it to the cars.");
                return false;
            }

            if (cars.Count() == 0)
            {
                Logger.Warn("No car are 'watched' in LorroRix. Please select some cars to run the strategy engine.");
                return false;
            }

            foreach (var car in cars)
            {
                // Ids of zero or below count as invalid.
                if (car.Id <= 0)
                {
                    Logger.Warn("Invalid Id for the car " + car.CarNumber);
                    isOk = false;
                }

                if (string.IsNullOrEmpty(car.CarNumber))
                {
                    Logger.Warn("Invalid name for the car " + car.CarNumber);
                    isOk = false;
                }

                // Null and empty driver collections are both rejected.
                if (car.Drivers == null || car.Drivers.Count() == 0)
                {
                    Logger.Warn("The car " + car.CarNumber + " doesn't contains any drivers.");
                    isOk = false;
                }

                // Warning only; the result is not changed.
                if (car.CarParameters == null)
                {
                    Logger.Warn("The car " + car.CarNumber + " parameters are corrupted.");
                }

                if (car.Class == null)
                {
                    Logger.Warn("The car " + car.CarNumber + " doesn't have a class.");
                }

                if (car.Drivers != null && car.Drivers.Count() == 1)
                {
                    Logger.Warn("The car " + car.CarNumber + " has only one driver.");
                }

                // Warning only. The driver views show just the first four drivers, so any extra
                // drivers are computed but not displayed.
                if (car.Drivers != null && car.Drivers.Count() > 4)
                {
                    Logger.Warn("The car " + car.CarNumber + " has more than four drivers.");
                }
            }

            return isOk;
        }

        /// <summary>
        /// The session must be a race. Duration is required only in Duration or Both mode, and
        /// distance only in Distance or Both mode. For example, a Distance-mode race with
        /// SessionDuration 0 and SessionDistance 50 passes.
        /// </summary>
        protected override bool CheckSessionDataBeforeComputing(ISeSession ses)
        {
            ISeDurationTypeEnum durationMode = ses.DurationType;

            if (ses.SessionType != ISeSessionTypeEnum.Race)
            {
                Logger.Warn("The current session in LorroRix is not in race mode. The strategy engine cannot start.");
                return false;
            }

            // A zero or negative duration is tolerated when the mode does not use duration.
            if (ses.SessionDuration <= 0)
            {
                if (durationMode == ISeDurationTypeEnum.Duration || durationMode == ISeDurationTypeEnum.Both)
                {
                    Logger.Warn("The race duration is not set in LorroRix");
                    return false;
                }
            }

            // Distance is the race lap count; a zero or negative value fails only in Distance or
            // Both mode.
            if (ses.SessionDistance <= 0)
            {
                if (durationMode == ISeDurationTypeEnum.Distance || durationMode == ISeDurationTypeEnum.Both)
                {
                    Logger.Warn("The number of lap of the race is not set in LorroRix");
                    return false;
                }
            }

            return true;
        }

        protected override bool CheckTrackDataBeforeComputing(ISeTrack trk)
        {
            // Nothing to control
            return true;
        }

        /// <summary>
        /// Delegates to CustomItems, passing the base class's custom fields proxy.
        /// </summary>
        protected override IEnumerable<ISeCustomField> CreateCustomFields(long eventId)
        {
            return CustomItems.CreateCustomFields(eventId, base.CustomFieldsProxy);
        }

        /// <summary>
        /// Creates the five views in a fixed order: global, car, driver, tyres and track. Each view
        /// method above fills one of them.
        /// </summary>
        protected override IEnumerable<ISeCustomView> CreateCustomViews(long eventId)
        {
            return new List<ISeCustomView>()
            {
                CustomItems.CreateViewGlobal(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewCarAnalysis(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewDriverAnalysis(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewTyresAnalysis(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewTrackAnalysis(eventId, base.CustomViewsProxy)
            };
        }

        #region Timer Management

        /// <summary>
        ///     This is the method to run when the timer is raised.
        /// </summary>
        private void LoopTimer_Elapsed(object? sender, ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can overlap. A
            // tick does nothing if disposal has started. CompareExchange lets only the tick that
            // moves the flag from 0 to 1 run the loop; a tick that finds it at 1 returns at once.
            if (System.Threading.Interlocked.Read(ref _isDisposing) == 0
                && System.Threading.Interlocked.CompareExchange(ref _loopTimerInterlock, 1, 0) == 0)
            {
                // The timer is stopped while the loop runs, so the next interval starts counting
                // only after this pass ends.
                _loopTimer!.Stop();

                // Writes a blank console line between passes to separate their output.
                Console.WriteLine(string.Empty);

                RunEngineLoop();

                // Restarts only when there is no cancellation token or it has not been cancelled;
                // otherwise the timer stays stopped after this pass.
                if ((this.CancellationToken != null && this.CancellationToken.Value.IsCancellationRequested == false) || this.CancellationToken == null)
                {
                    _loopTimer.Start();
                }

                // Releases the flag after the restart decision, so a tick from the restarted timer
                // that arrives first simply returns.
                System.Threading.Interlocked.Exchange(ref _loopTimerInterlock, 0);
            }
        }

        /// <summary>
        /// Resets the re-entrancy flag and creates a new timer with the default AutoReset of true,
        /// so it would fire repeatedly. The handler is attached here and detached again in Dispose.
        /// </summary>
        private void InitTimer(int loopInterval)
        {
            _loopTimerInterlock = 0;
            // The interval is in milliseconds, and System.Timers.Timer throws ArgumentException
            // when it is zero or negative.
            _loopTimer = new System.Timers.Timer(loopInterval);
            _loopTimer.Elapsed += LoopTimer_Elapsed;
        }
        #endregion
    }
}
