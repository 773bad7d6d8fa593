/*
 * Runs an endurance-race strategy engine as one shared instance and repeats its work on a
 * System.Timers.Timer. Initialize hands the data proxies to StrategyEngineBase, runs one engine
 * loop at once, then starts the timer. The timer's Elapsed handler runs further loops one at a
 * time and restarts the timer only after each loop finishes. The overridden check methods accept
 * or reject event, car, session and track data. ComputeStrategy builds per-car contexts, runs
 * analysis then heuristics, renders five text views as custom values, injects extrapolated laps
 * and sends all values in one batch. Dispose raises a flag the timer handler reads, stops the
 * timer and drops the proxies.
 */
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Timer = System.Timers.Timer;

namespace LorroRix.StrategyEngine.Endurance
{
    /// <summary>
    /// Derives from StrategyEngineBase and overrides its check, compute and custom item hooks; the
    /// private constructor keeps it to one shared instance.
    /// </summary>
    public class StrategyEngineEndurance : StrategyEngineBase
    {
        #region Fields
        /// <summary>
        /// Lock object guarding the lazy creation of _instance, so two threads reading Instance at
        /// once cannot each build an engine.
        /// </summary>
        private static readonly Object Padlock = new Object();
        private static StrategyEngineEndurance _instance;
        /// <summary>
        /// Built anew by each Initialize call through InitTimer and null until the first call,
        /// which is why Dispose checks it before use.
        /// </summary>
        private Timer _loopTimer;
        /// <summary>
        /// Holds 0 while no timer-driven loop runs and 1 while LoopTimer_Elapsed is running one. It
        /// is changed only through Interlocked, so concurrent Elapsed callbacks cannot both get
        /// past the check.
        /// </summary>
        private Int32 _loopTimerInterlock = 0;
        /// <summary>
        /// Set to 1 by Dispose and back to 0 by Initialize; it is an Int64 so the timer callback
        /// can read it with Interlocked.Read.
        /// </summary>
        private Int64 _isDisposing = 0;
        #endregion

        #region Constructor
        /// <summary>
        /// Private, so Instance is the only way to obtain the engine.
        /// </summary>
        private StrategyEngineEndurance()
        {
        }
        #endregion

        #region Public
        public static StrategyEngineEndurance Instance
        {
            get
            {
                // The null check and the assignment both sit inside the lock, so only one instance
                // is built even when the first accesses happen at the same time.
                lock (Padlock)
                {
                    if (null == _instance)
                    {
                        _instance = new StrategyEngineEndurance();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// loopInterval is passed to the timer as milliseconds. System.Timers.Timer rejects zero or
        /// negative intervals with an ArgumentException, so the value must be positive.
        /// </summary>
        public void Initialize(ISeEventProxy eventProxy, ISeSessionProxy sessionProxy, ISeTrackProxy trackProxy, ISeCarsProxy carsProxy, ISeLapsProxy lapsProxy, ISeCustomFieldsProxy customFieldsProxy, ISeCustomValuesProxy customValuesProxy, ISeCustomViewsProxy customViewsProxy, Int32 loopInterval)
        {
            base.Initialize(eventProxy, sessionProxy, trackProxy, carsProxy, lapsProxy, customFieldsProxy, customValuesProxy, customViewsProxy);

            // Cleared before the new timer exists, so a singleton that was disposed earlier can be
            // initialized again without its new timer callbacks being ignored.
            _isDisposing = 0;
            this.InitTimer(loopInterval);

            // The first loop runs synchronously on the caller's thread, so Initialize returns only
            // after it finishes; the timer then takes over the later loops.
            base.RunEngineLoop();

            // Reads as "not cancelled": with no token the timer always starts, and with a token it
            // starts only if cancellation has not been requested.
            if (!base.CancellationToken.HasValue || (base.CancellationToken.HasValue && !base.CancellationToken.Value.IsCancellationRequested))
            {
                _loopTimer.Start();
            }
        }
        #endregion

        #region Dispose
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // The flag is raised before the timer is stopped, so a callback already dispatched
                // on a pool thread sees it and returns without running another loop.
                Interlocked.Exchange(ref _isDisposing, 1);

                if (null != _loopTimer)
                {
                    _loopTimer.Stop();
                    // Unsubscribing releases the timer's reference to this handler; a later
                    // Initialize subscribes the handler to a fresh timer.
                    _loopTimer.Elapsed -= this.LoopTimer_Elapsed;
                    _loopTimer.Dispose();
                }

                // Ensure the StrategyEngine to delete all proxies
                base.CarsProxy = null;
                base.CustomFieldsProxy = null;
                base.CustomValuesProxy = null;
                base.CustomViewsProxy = null;
                base.EventProxy = null;
                base.LapsProxy = null;
                base.SessionProxy = null;
                base.TrackProxy = null;
            }

            // Called whether or not disposing is true, so the base class always runs its own
            // cleanup.
            base.Dispose(disposing);
        }
        #endregion

        #region Protected
        /// <summary>
        /// Builds contexts for the watched cars and formats the views only after AnalyseCars and
        /// ComputeHeuristics have been given those same contexts. Extrapolation runs before
        /// SetCustomValues, so any value it adds to newCustomValues is sent in the same single
        /// batch.
        /// </summary>
        protected override void ComputeStrategy()
        {
            List<ISeCustomValue> newCustomValues = new List<ISeCustomValue>();
            // One global context is shared by every car context and every step below, so all of
            // them see the same global parameters and variables.
            ContextGlobal globalCtx = new ContextGlobal();

            // Create list of context of watched cars
            List<ContextCar> carsContext = ContextCar.CreateCarsContext(base.MngCars.GetWatchedCars(), globalCtx);

            // Compute all variables for all cars, compute all heuristics for all cars
            Analysor.AnalyseCars(carsContext, globalCtx);
            Heuristicor.ComputeHeuristics(carsContext, globalCtx);

            // Update all custom views
            SetViewGlobal(globalCtx, newCustomValues);
            SetViewCarParameters(carsContext, globalCtx, newCustomValues);
            SetViewCarVariables(carsContext, globalCtx, newCustomValues);
            SetViewStintAnalysis(carsContext, globalCtx, newCustomValues);
            SetViewRaceSummary(carsContext, globalCtx, newCustomValues);

            // Inject extrapolated laps
            Extrapolation(carsContext, globalCtx, newCustomValues);

            // Add new values
            base.SetCustomValues(newCustomValues);
        }

        /// <summary>
        /// Builds one text block per car listing its variables. Each line has its label padded to
        /// 30 characters and its value right-aligned in 12, and the block is stored under the
        /// CarVariablesInfo field with the car's Id as relation. For example, a LapTime of 83.5
        /// gives "LapTime:" followed by "   01:23.500".
        /// </summary>
        private void SetViewCarVariables(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            // The field id is looked up once per call and shared by all cars.
            Int64 customFieldId = ManagerCustomFields.GetCustomFieldId("CarVariablesInfo", default);
            Int64 customEventId = globalCtx.Param.EventId;

            foreach (ContextCar ctxCar in carsContext)
            {
                Int64 relationId = ctxCar.CarObj.Id;

                StringBuilder sb = new StringBuilder();

                // Variables part
                sb.AppendLine("- Analyse -");
                AddLaptimeValue(sb, ctxCar.Var.LapTime, nameof(VariablesCar.LapTime));
                AddLaptimeValue(sb, ctxCar.Var.TrackInTime, nameof(VariablesCar.TrackInTime));
                AddLaptimeValue(sb, ctxCar.Var.TrackOutTime, nameof(VariablesCar.TrackOutTime));
                AddLaptimeValue(sb, ctxCar.Var.InLaptime, nameof(VariablesCar.InLaptime));
                AddLaptimeValue(sb, ctxCar.Var.OutLaptime, nameof(VariablesCar.OutLaptime));
                AddLaptimeValue(sb, ctxCar.Var.LastInLaptime, nameof(VariablesCar.LastInLaptime));
                AddLaptimeValue(sb, ctxCar.Var.LastOutLaptime, nameof(VariablesCar.LastOutLaptime));
                AddIntValue(sb, ctxCar.Var.FullStintLapCount, nameof(VariablesCar.FullStintLapCount));
                // The true flag switches to hh:mm:ss because a full stint spans more time than a
                // lap; for example, 5400 s is shown as 01:30:00.
                AddLaptimeValue(sb, ctxCar.Var.FullStintTime, nameof(VariablesCar.FullStintTime), true);
                AddTimeValue(sb, ctxCar.Var.LastInRacetime, nameof(VariablesCar.LastInRacetime));
                AddIntValue(sb, ctxCar.Var.LastInLapNumber, nameof(VariablesCar.LastInLapNumber));
                AddTimeValue(sb, ctxCar.Var.LastOutRacetime, nameof(VariablesCar.LastOutRacetime));
                AddIntValue(sb, ctxCar.Var.LastOutLapNumber, nameof(VariablesCar.LastOutLapNumber));
                AddTimeValue(sb, ctxCar.Var.LastLapRacetime, nameof(VariablesCar.LastLapRacetime));
                AddIntValue(sb, ctxCar.Var.LastLapNumber, nameof(VariablesCar.LastLapNumber));
                AddIntValue(sb, ctxCar.Var.CurrentStintLapDoneCount, nameof(VariablesCar.CurrentStintLapDoneCount));
                AddLaptimeValue(sb, ctxCar.Var.CurrentStintTimeElapsed, nameof(VariablesCar.CurrentStintTimeElapsed), true);
                sb.AppendLine();

                // The values below are the heuristic results: counts appear as whole numbers,
                // flags as True or False, and times as hh:mm:ss.
                sb.AppendLine("- Heuristic -");
                AddIntValue(sb, ctxCar.Var.RemainingLaps, nameof(VariablesCar.RemainingLaps));
                AddIntValue(sb, ctxCar.Var.CurrentStintTotalLapCount, nameof(VariablesCar.CurrentStintTotalLapCount));
                AddIntValue(sb, ctxCar.Var.CurrentStintRemainingLaps, nameof(VariablesCar.CurrentStintRemainingLaps));
                AddTimeValue(sb, ctxCar.Var.CurrentStintEndRacetime, nameof(VariablesCar.CurrentStintEndRacetime));
                AddTimeValue(sb, ctxCar.Var.CurrentStintDuration, nameof(VariablesCar.CurrentStintDuration));
                AddIntValue(sb, ctxCar.Var.CurrentStintEndLapNumber, nameof(VariablesCar.CurrentStintEndLapNumber));
                AddBooleanValue(sb, ctxCar.Var.IsCurrentStintStarted, nameof(VariablesCar.IsCurrentStintStarted));
                AddTimeValue(sb, ctxCar.Var.MinFinalInRacetime, nameof(VariablesCar.MinFinalInRacetime));
                AddTimeValue(sb, ctxCar.Var.MinFinalOutRacetime, nameof(VariablesCar.MinFinalOutRacetime));
                AddIntValue(sb, ctxCar.Var.RemainingFullStintCount, nameof(VariablesCar.RemainingFullStintCount));
                AddBooleanValue(sb, ctxCar.Var.IsFinalStintStarted, nameof(VariablesCar.IsFinalStintStarted));
                AddTimeValue(sb, ctxCar.Var.FinalStintLeftTime, nameof(VariablesCar.FinalStintLeftTime));
                AddIntValue(sb, ctxCar.Var.FinalStintLapCount, nameof(VariablesCar.FinalStintLapCount));
                AddTimeValue(sb, ctxCar.Var.FinalStintTime, nameof(VariablesCar.FinalStintTime));
                AddTimeValue(sb, ctxCar.Var.SlackTime, nameof(VariablesCar.SlackTime));
                AddIntValue(sb, ctxCar.Var.EndLapCount, nameof(VariablesCar.EndLapCount));
                AddTimeValue(sb, ctxCar.Var.EndRacetime, nameof(VariablesCar.EndRacetime));
                String value = sb.ToString();

                // The value only goes into the list; nothing is sent until ComputeStrategy calls
                // SetCustomValues.
                ISeCustomValue customValue = base.CreateCustomValue(customFieldId, customEventId, relationId, default, default, value, default, default);
                newCustomValues.Add(customValue);
            }
        }

        /// <summary>
        /// Uses the same line layout as the variables view, with one block per car stored under
        /// CarParametersInfo.
        /// </summary>
        private void SetViewCarParameters(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            Int64 customFieldId = ManagerCustomFields.GetCustomFieldId("CarParametersInfo", default);
            Int64 customEventId = globalCtx.Param.EventId;

            foreach (ContextCar ctxCar in carsContext)
            {
                Int64 relationId = ctxCar.CarObj.Id;

                StringBuilder sb = new StringBuilder();

                AddLaptimeValue(sb, ctxCar.Param.LapTimeRef, nameof(ParametersCar.LapTimeRef));
                AddIntValue(sb, ctxCar.Param.StintLapCount, nameof(ParametersCar.StintLapCount));
                AddTimeValue(sb, ctxCar.Param.StintDuration, nameof(ParametersCar.StintDuration));
                // EndRaceMode is written as its number through Convert.ToInt32, not as a name,
                // unlike RaceType in the global view, which uses ToString.
                AddIntValue(sb, Convert.ToInt32(ctxCar.Param.EndRaceMode), nameof(ParametersCar.EndRaceMode));
                AddTimeValue(sb, ctxCar.Param.PitstopTime, nameof(ParametersCar.PitstopTime));
                AddTimeValue(sb, ctxCar.Param.LastPitstopTime, nameof(ParametersCar.LastPitstopTime));
                String value = sb.ToString();

                ISeCustomValue customValue = base.CreateCustomValue(customFieldId, customEventId, relationId, default, default, value, default, default);
                newCustomValues.Add(customValue);
            }
        }

        /// <summary>
        /// Produces a single block for the whole event rather than one per car, in three sections
        /// separated by blank lines.
        /// </summary>
        private void SetViewGlobal(ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            Int64 customFieldId = ManagerCustomFields.GetCustomFieldId("CommonParametersInfo", default);
            Int64 customEventId = globalCtx.Param.EventId;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("- Session parameters -");
            AddTimeValue(sb, globalCtx.Param.RaceDuration, nameof(ParametersGlobal.RaceDuration));
            AddIntValue(sb, globalCtx.Param.RaceLapCount, nameof(ParametersGlobal.RaceLapCount));
            AddStringValue(sb, globalCtx.Param.RaceType.ToString(), nameof(ParametersGlobal.RaceType));
            sb.AppendLine();

            sb.AppendLine("- Track parameters -");
            // Ratios carry "-" as their unit and two decimals; for example, 0.857 becomes "0.86
            // (-)", right-aligned in 12.
            AddDecimalValue(sb, globalCtx.Param.RatioIn, nameof(ParametersGlobal.RatioIn), "-", "0.00");
            AddDecimalValue(sb, globalCtx.Param.RatioOut, nameof(ParametersGlobal.RatioOut), "-", "0.00");
            // Pit lane times are given in seconds with one decimal, so 23.46 becomes "23.5 (s)".
            AddDecimalValue(sb, globalCtx.Param.PitlaneTime, nameof(ParametersGlobal.PitlaneTime), "s", "0.0");
            AddDecimalValue(sb, globalCtx.Param.PitLaneInTime, nameof(ParametersGlobal.PitLaneInTime), "s", "0.0");
            AddDecimalValue(sb, globalCtx.Param.PitLaneOutTime, nameof(ParametersGlobal.PitLaneOutTime), "s", "0.0");
            sb.AppendLine();

            sb.AppendLine("- Winner -");
            AddStringValue(sb, globalCtx.Var.WinnerCarNumber, nameof(VariablesGlobal.WinnerCarNumber));
            AddTimeValue(sb, globalCtx.Var.WinnerEndRacetime, nameof(VariablesGlobal.WinnerEndRacetime));
            AddIntValue(sb, globalCtx.Var.WinnerEndLapCount, nameof(VariablesGlobal.WinnerEndLapCount));
            String value = sb.ToString();

            // No car or session id is given here, so this value applies to the whole event.
            ISeCustomValue customValue = base.CreateCustomValue(customFieldId, customEventId, default, default, default, value, default, default);
            newCustomValues.Add(customValue);
        }

        /// <summary>
        /// Draws a fixed-width table for each car: an 8-wide label, "| ", an 11-wide sub-label, "|
        /// ", a 10-wide value and a 6-wide unit. That adds up to 39 characters, the same length as
        /// the dash separator rows.
        /// </summary>
        private void SetViewStintAnalysis(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            Int64 customFieldId = ManagerCustomFields.GetCustomFieldId("CarStintAnalysis", default);
            Int64 customEventId = globalCtx.Param.EventId;

            foreach (ContextCar context in carsContext)
            {
                // The try sits inside the loop. A car whose table throws, for example when a time
                // is too large for TimeSpan, is logged and left without a value for this pass,
                // while the other cars still get theirs.
                try
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("Car".PadRight(8));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(11));
                    sb.Append("| ");
                    sb.Append(context.CarObj.CarNumber.ToString().PadRight(10));
                    sb.Append(String.Empty.PadRight(6));
                    sb.AppendLine();

                    sb.Append("Laptime".PadRight(8));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(11));
                    sb.Append("| ");
                    // The lap time keeps milliseconds through DoubleToMSSfff, whereas the stint
                    // rows below use DoubleToMMSS.
                    sb.Append(this.DoubleToMSSfff(context.Var.LapTime).PadRight(10));
                    sb.Append("min/ss".PadRight(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(39, '-'));
                    sb.AppendLine();

                    sb.Append("Full".PadRight(8));
                    sb.Append("| ");
                    sb.Append("Laps".PadRight(11));
                    sb.Append("| ");
                    sb.Append(context.Var.FullStintLapCount.ToString().PadRight(10));
                    sb.Append("laps".PadRight(6));
                    sb.AppendLine();

                    sb.Append("stint".PadRight(8));
                    sb.Append("| ");
                    sb.Append("Duration".PadRight(11));
                    sb.Append("| ");
                    sb.Append(this.DoubleToMMSS(context.Var.FullStintTime).PadRight(10));
                    sb.Append("min/ss".PadRight(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(39, '-'));
                    sb.AppendLine();

                    sb.Append("Current".PadRight(8));
                    sb.Append("| ");
                    sb.Append("Laps".PadRight(11));
                    sb.Append("| ");
                    sb.Append(context.Var.CurrentStintTotalLapCount.ToString().PadRight(10));
                    sb.Append("laps".PadRight(6));
                    sb.AppendLine();

                    sb.Append("stint".PadRight(8));
                    sb.Append("| ");
                    sb.Append("Duration".PadRight(11));
                    sb.Append("| ");
                    sb.Append(this.DoubleToMMSS(context.Var.CurrentStintDuration).PadRight(10));
                    sb.Append("min/ss".PadRight(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(8));
                    sb.Append("| ");
                    sb.Append("In lap".PadRight(11));
                    sb.Append("| ");
                    sb.Append(context.Var.CurrentStintEndLapNumber.ToString().PadRight(10));
                    sb.Append("laps".PadRight(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(39, '-'));
                    sb.AppendLine();

                    sb.Append("Last".PadRight(8));
                    sb.Append("| ");
                    sb.Append("Laps".PadRight(11));
                    sb.Append("| ");
                    sb.Append(context.Var.FinalStintLapCount.ToString().PadRight(10));
                    sb.Append("laps".PadRight(6));
                    sb.AppendLine();

                    sb.Append("stint".PadRight(8));
                    sb.Append("| ");
                    sb.Append("Duration".PadRight(11));
                    sb.Append("| ");
                    sb.Append(this.DoubleToMMSS(context.Var.FinalStintTime).PadRight(10));
                    sb.Append("min/ss".PadRight(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(8));
                    sb.Append("| ");
                    sb.Append("Slack time".PadRight(11));
                    sb.Append("| ");
                    sb.Append(this.DoubleToMMSS(context.Var.SlackTime).PadRight(10));
                    // The last row ends without a line break, so the text has no trailing newline.
                    sb.Append("min/ss".PadRight(6));

                    String value = sb.ToString();

                    Int64 relationId = context.CarObj.Id;

                    ISeCustomValue customValue = base.CreateCustomValue(customFieldId, customEventId, relationId, default, default, value, default, default);
                    newCustomValues.Add(customValue);
                }
                catch (Exception e)
                {
                    base.Logger.Error(e);
                }
            }
        }

        /// <summary>
        /// Builds a summary table for each car showing laps and end race time. It then splits the
        /// rest of the race into the current stint, n full stints and a last stint, for both laps
        /// and duration.
        /// </summary>
        private void SetViewRaceSummary(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            Int64 customFieldId = ManagerCustomFields.GetCustomFieldId("CarRaceSummary", default);
            Int64 customEventId = globalCtx.Param.EventId;

            foreach (ContextCar context in carsContext)
            {
                try
                {
                    VariablesCar carVar = context.Var;

                    StringBuilder sb = new StringBuilder();
                    sb.Append("Car".PadRight(9));
                    sb.Append("|  ");
                    sb.Append(context.CarObj.CarNumber.ToString().PadRight(9));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(4));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(8));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(44, '-'));
                    sb.AppendLine();

                    sb.Append("Position".PadRight(9));
                    sb.Append("|  ");
                    sb.Append(String.Empty.PadLeft(9));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(4));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(8));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(6));
                    sb.AppendLine();

                    sb.Append("Laps".PadRight(9));
                    sb.Append("| ");
                    sb.Append(carVar.EndLapCount.ToString().PadRight(9));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(4));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(8));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(6));
                    sb.AppendLine();

                    sb.Append("End race".PadRight(9));
                    sb.Append("| ");
                    sb.Append(this.DoubleToHHMMSS(carVar.EndRacetime).PadRight(9));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(4));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(8));
                    sb.Append("  ");
                    sb.Append(String.Empty.PadLeft(6));
                    sb.AppendLine();

                    sb.Append(String.Empty.PadRight(44, '-'));
                    sb.AppendLine();

                    // Header for the sequence rows. Below it, a car with 12 laps done in this
                    // stint, 3 full stints of 30 laps and a last stint of 18 laps reads "12
                    // +  3   x 30    + 18".
                    sb.Append("Sequence".PadRight(9));
                    sb.Append("| ");
                    sb.Append("current".PadRight(9));
                    sb.Append("+  ");
                    sb.Append("n".PadRight(4));
                    sb.Append("x Full".PadRight(8));
                    sb.Append("+ ");
                    sb.Append("last".PadRight(6));
                    sb.AppendLine();

                    sb.Append("Laps".PadRight(9));
                    sb.Append("| ");
                    sb.Append(carVar.CurrentStintLapDoneCount.ToString().PadRight(9));
                    sb.Append("+  ");
                    sb.Append(carVar.RemainingFullStintCount.ToString().PadRight(4));
                    sb.Append(String.Concat("x ", carVar.FullStintLapCount.ToString()).PadRight(8));
                    sb.Append("+ ");
                    sb.Append(carVar.FinalStintLapCount.ToString().PadRight(6));
                    sb.AppendLine();

                    sb.Append("Duration".PadRight(9));
                    sb.Append("| ");
                    sb.Append(this.DoubleToMMSS(carVar.CurrentStintTimeElapsed).PadRight(9));
                    sb.Append("+  ");
                    sb.Append(carVar.RemainingFullStintCount.ToString().PadRight(4));
                    // The full stint time is shown in total minutes, so 3725 s appears as "x
                    // 62:05".
                    sb.Append(String.Concat("x ", this.DoubleToMMSS(carVar.FullStintTime)).PadRight(8));
                    sb.Append("+ ");
                    sb.Append(this.DoubleToMMSS(carVar.FinalStintTime).PadRight(6));

                    String value = sb.ToString();

                    Int64 relationId = context.CarObj.Id;

                    ISeCustomValue customValue = base.CreateCustomValue(customFieldId, customEventId, relationId, default, default, value, default, default);
                    newCustomValues.Add(customValue);
                }
                catch (Exception e)
                {
                    base.Logger.Error(e);
                }
            }
        }

        /// <summary>
        /// Hours come from TotalHours rounded down, so they are not capped at 24; for example,
        /// 90061 s gives "25:01:01".
        /// </summary>
        private String DoubleToHHMMSS(Double value)
        {
            TimeSpan t = TimeSpan.FromSeconds(value);
            return Math.Floor(t.TotalHours).ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
        }

        /// <summary>
        /// Minutes come from TotalMinutes rounded down, so hours fold into them; for example, 3725
        /// s gives "62:05".
        /// </summary>
        private String DoubleToMMSS(Double value)
        {
            TimeSpan t = TimeSpan.FromSeconds(value);
            return Math.Floor(t.TotalMinutes).ToString("00") + ":" + t.Seconds.ToString("00");
        }

        /// <summary>
        /// The m specifier is the minutes component alone, so hours do not appear; for example,
        /// 95.4321 s gives "1:35.432".
        /// </summary>
        private String DoubleToMSSfff(Double value)
        {
            TimeSpan t = TimeSpan.FromSeconds(value);
            return t.ToString(@"m\:ss\.fff");
        }

        /// <summary>
        /// Writes one "label: value" line. displayHour selects hh:mm:ss, otherwise mm:ss.fff is
        /// used, and both are right-aligned in 12 characters.
        /// </summary>
        private void AddLaptimeValue(StringBuilder sb, Double value, String name, Boolean displayHour = false)
        {
            try
            {
                // Converted before anything is appended. When TimeSpan.FromSeconds throws
                // OverflowException for infinite or out-of-range seconds, the catch below leaves
                // only the line break, so an empty line stands in place of the entry.
                TimeSpan timeSpan = TimeSpan.FromSeconds(value);

                sb.Append((name + ":").PadRight(30));

                if (displayHour)
                {
                    // hh is the hours component (0 to 23), so days are not shown.
                    sb.Append(timeSpan.ToString(@"hh\:mm\:ss").PadLeft(12));
                }
                else
                {
                    sb.Append(timeSpan.ToString(@"mm\:ss\.fff").PadLeft(12));
                }
            }
            catch (OverflowException)
            {
            }

            sb.AppendLine();
        }

        /// <summary>
        /// Race times and stint spans always use the hour format.
        /// </summary>
        private void AddTimeValue(StringBuilder sb, Double value, String name)
        {
            this.AddLaptimeValue(sb, value, name, true);
        }

        /// <summary>
        /// The label is padded to 30 and the value right-aligned in 12. Formatting uses the
        /// invariant culture, so the decimal separator is always a dot whatever the machine's
        /// culture.
        /// </summary>
        private void AddDecimalValue(StringBuilder sb, Double value, String name, String unit, String format)
        {
            sb.Append((name + ":").PadRight(30));

            // Without a unit only the bare number is written; AddIntValue relies on this by
            // passing null.
            if (String.IsNullOrEmpty(unit))
            {
                sb.Append((value.ToString(format, CultureInfo.InvariantCulture) ?? String.Empty).PadLeft(12));
            }
            else
            {
                sb.Append((value.ToString(format, CultureInfo.InvariantCulture) + " (" + unit + ")").PadLeft(12));
            }

            sb.AppendLine();
        }

        private void AddBooleanValue(StringBuilder sb, Boolean value, String name)
        {
            sb.Append((name + ":").PadRight(30));
            // Boolean.ToString gives "True" or "False".
            sb.Append(value.ToString().PadLeft(12));
            sb.AppendLine();
        }

        /// <summary>
        /// Takes a Double so both ints and doubles fit; the "0" format rounds to a whole number, so
        /// 12.6 is shown as 13.
        /// </summary>
        private void AddIntValue(StringBuilder sb, Double value, String name)
        {
            this.AddDecimalValue(sb, value, name, null, "0");
        }

        /// <summary>
        /// Uses the same label and value layout as the other helpers, for text that needs no
        /// formatting.
        /// </summary>
        private void AddStringValue(StringBuilder sb, String value, String name)
        {
            sb.Append((name + ":").PadRight(30));
            sb.Append(value.PadLeft(12));
            sb.AppendLine();
        }

        /// <summary>
        /// Gathers extrapolated laps for each car and hands them to the laps proxy, then resets the
        /// planners of cars that are not watched.
        /// </summary>
        private void Extrapolation(IEnumerable<ContextCar> carsContext, ContextGlobal globalCtx, List<ISeCustomValue> newCustomValues)
        {
            // If any argument is null, no car is processed. ResetNotWatchedCars below still runs,
            // because it sits outside this check.
            if (null != carsContext && null != globalCtx && null != newCustomValues)
            {
                foreach (ContextCar ctxCar in carsContext)
                {
                    try
                    {
                        // Starts empty, so a retired car still gets SetExtrapolatedLaps, called
                        // with an empty list, instead of being skipped.
                        IEnumerable<ISeLap> extraLaps = new List<ISeLap>();

                        if (null != ctxCar && !ctxCar.Var.IsRetired)
                        {
                            // Compute extrapolated laps
                            extraLaps = Extrapolator.ExtrapolateCar(ctxCar, globalCtx, newCustomValues, base.LapsProxy);
                        }

                        // Set extrapolated laps
                        base.LapsProxy.SetExtrapolatedLaps(ctxCar.CarObj.Id, true, extraLaps.ToList());
                    }
                    catch (Exception e)
                    {
                        // A failure for one car is logged and the loop goes on with the next car.
                        base.Logger.Error(e);
                    }
                }
            }

            // Ensure all planner are reseted for not seen cars
            base.ResetNotWatchedCars();
        }

        /// <summary>
        /// Accepts any event; this engine checks no event data.
        /// </summary>
        protected override Boolean CheckEventDataBeforeComputing(ISeEvent eve)
        {
            return true;
        }

        /// <summary>
        /// Returns false at once when no car is watched. Otherwise it checks every car and logs
        /// each problem found, so one pass reports all bad cars rather than only the first.
        /// </summary>
        protected override Boolean CheckCarDataBeforeComputing(IEnumerable<ISeCar> cars)
        {
            Boolean retValue = true;

            if (cars.Count() == 0)
            {
                base.Logger.Warn("No car are 'watched' in LorroRix. Please select some cars to run the strategy engine.");
                return false;
            }

            foreach (ISeCar car in cars)
            {
                if (car.Id <= 0)
                {
                    base.Logger.Warn("Invalid Id for the car " + car.CarNumber);
                    retValue = false;
                }

                if (String.IsNullOrEmpty(car.CarNumber))
                {
                    base.Logger.Warn("Invalid name for the car " + car.CarNumber);
                    retValue = false;
                }

                if (car.Drivers == null || car.Drivers.Count() == 0)
                {
                    base.Logger.Warn("The car " + car.CarNumber + " doesn't contains any drivers.");
                    retValue = false;
                }

                // Missing parameters only log a warning and do not change the result.
                if (car.CarParameters is null)
                {
                    base.Logger.Warn("The car " + car.CarNumber + " parameters are corrupted.");
                }
            }

            return retValue;
        }

        /// <summary>
        /// Requires a race session, then requires a duration, a lap count or both, depending on
        /// DurationType. For example, a Distance race with a duration of 0 passes as long as
        /// SessionDistance is above 0.
        /// </summary>
        protected override Boolean CheckSessionDataBeforeComputing(ISeSession ses)
        {
            ISeDurationTypeEnum type = ses.DurationType;

            if (ses.SessionType != ISeSessionTypeEnum.Race)
            {
                base.Logger.Warn("The current session in LorroRix is not in race mode. The strategy engine cannot start.");
                return false;
            }

            if (ses.SessionDuration <= 0)
            {
                if (type == ISeDurationTypeEnum.Duration || type == ISeDurationTypeEnum.Both)
                {
                    base.Logger.Warn("The race duration is not set in LorroRix");
                    return false;
                }
            }

            if (ses.SessionDistance <= 0)
            {
                if (type == ISeDurationTypeEnum.Distance || type == ISeDurationTypeEnum.Both)
                {
                    base.Logger.Warn("The number of lap of the race is not set in LorroRix");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Accepts any track.
        /// </summary>
        protected override Boolean CheckTrackDataBeforeComputing(ISeTrack trk)
        {
            return true;
        }

        /// <summary>
        /// Field creation is delegated to CustomItems together with the fields proxy.
        /// </summary>
        protected override IEnumerable<ISeCustomField> CreateCustomFields(Int64 eventId)
        {
            return CustomItems.CreateCustomFields(eventId, base.CustomFieldsProxy);
        }

        /// <summary>
        /// Creates one view for each text block that ComputeStrategy fills: global, car parameters,
        /// car variables, stint analysis and race summary.
        /// </summary>
        protected override IEnumerable<ISeCustomView> CreateCustomViews(Int64 eventId)
        {
            return new List<ISeCustomView>(){
                CustomItems.CreateViewGlobal(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewCarParameters(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewCarVariables(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewStintAnalysis(eventId, base.CustomViewsProxy),
                CustomItems.CreateViewRaceSummary(eventId, base.CustomViewsProxy)
            };
        }
        #endregion

        #region Callback
        /// <summary>
        /// Runs on a thread-pool thread each time the timer fires.
        /// </summary>
        private void LoopTimer_Elapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            // Skips the tick while disposing. CompareExchange lets only the callback that turns
            // the flag from 0 to 1 proceed, so a tick arriving while a loop runs is dropped rather
            // than queued.
            if ((Interlocked.Read(in _isDisposing) == 0) && Interlocked.CompareExchange(ref _loopTimerInterlock, 1, 0) == 0)
            {
                // Stopping before the loop means the next interval starts only when this loop
                // ends, not from the previous tick.
                _loopTimer.Stop();

                // Writes an empty line to the console before each timer-driven loop.
                Console.WriteLine(String.Empty);

                base.RunEngineLoop();

                // Uses the same not-cancelled test as Initialize; once cancellation is requested,
                // the timer stays stopped and no further loop runs.
                if (!base.CancellationToken.HasValue || (base.CancellationToken.HasValue && !base.CancellationToken.Value.IsCancellationRequested))
                {
                    _loopTimer.Start();
                }

                // The flag is released last, so a tick fired by the restarted timer before this
                // point is dropped by the check above.
                Interlocked.Exchange(ref _loopTimerInterlock, 0);
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Builds a new timer with the given interval in milliseconds and subscribes the callback.
        /// The timer is not started here; Initialize starts it after the first loop.
        /// </summary>
        private void InitTimer(Int32 loopInterval)
        {
            // Reset so a flag left at 1 cannot block the new timer's callbacks.
            _loopTimerInterlock = 0;
            _loopTimer = new Timer(loopInterval);
            _loopTimer.Elapsed += this.LoopTimer_Elapsed;
        }
        #endregion
    }
}
