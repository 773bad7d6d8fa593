/*
 * Keeps the client's lap table in step with best-time calculation results. It remembers,
 * field-wide and per car, which lap holds each best sector, loop, extra section and lap time, and
 * it moves the matching flags and times on the lap rows when a holder changes.
 * SetCalculationResult is the only entry point: a result whose CarId is long.MinValue goes to the
 * field-wide path, and any other result goes to the per-car path. Both paths compare incoming ids
 * with the stored holders, clear the old row, mark the new row and then overwrite the holder. Rows
 * are found through GetLaptime by car, session and lap number, and the stored holders persist
 * across calls until Reset replaces them.
 */
using Atom.Core;
using Atom.Mvp.Wpf;

using NLog;

using LorroRix.Client.IService.DataManager;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;

using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.Service.Helpers
{
    /// <summary>
    /// One instance carries the best-holder state from call to call. For each holder it stores car,
    /// session, lap number and id rather than a row reference, so each call looks the rows up again
    /// in the list it is given. A row that is missing from that list is skipped, while the stored
    /// holder is still updated.
    /// </summary>
    public class BestCalculationResultHelper
    {
        #region Private-Fields

        /// <summary>
        /// Read only in the two lap-time steps. It loads the LapTime behind a result's best lap id
        /// so that the lap's car, session, lap number and time are known, since the result carries
        /// only the id.
        /// </summary>
        private ILapTimeManager _LapTimeManager;
        private IInterTimeManager _InterTimeManager;
        /// <summary>
        /// Receives a warning when either update path throws. Only the exception message is
        /// written, with the class name in front.
        /// </summary>
        private Logger _Logger;
        /// <summary>
        /// Field-wide holders. Its sector, loop and extra-section dictionaries are keyed by time
        /// type, and its BestLaptime records the lap that currently carries the overall lap value.
        /// </summary>
        private CarResultItem _BestOverallResult;
        /// <summary>
        /// Per-car holders, keyed by the result's CarId. An entry is created the first time that
        /// car's result reaches the lap-time step, or earlier if the result carries sector, loop or
        /// extra-section bests. It stays until Reset.
        /// </summary>
        private Dictionary<long, CarResultItem> _BestCarResults;

        #endregion Private-Fields

        #region Constructors

        public BestCalculationResultHelper(ILapTimeManager lapTimeManager, IInterTimeManager interTimeManager, Logger logger)
        {
            _LapTimeManager = lapTimeManager;
            _InterTimeManager = interTimeManager;
            _Logger = logger;

            // Both holders start empty. The update paths dereference the overall holder's
            // dictionaries and BestLaptime without null checks.
            BestCarResults = new Dictionary<long, CarResultItem>();
            BestOverallResult = new CarResultItem();
        }

        #endregion Constructors

        #region Public-Properties

        /// <summary>
        /// Returns the live holder, so callers see later in-place updates. After Reset swaps in a
        /// new instance, a reference taken earlier no longer reflects the state.
        /// </summary>
        public CarResultItem BestOverallResult
        {
            get { return _BestOverallResult; }
            private set
            {
                _BestOverallResult = value;
            }
        }

        /// <summary>
        /// The live dictionary is returned, so a caller that changes it also changes what the
        /// per-car path compares against on the next result.
        /// </summary>
        public Dictionary<long, CarResultItem> BestCarResults
        {
            get { return _BestCarResults; }
            private set
            {
                _BestCarResults = value;
            }
        }

        #endregion Public-Properties

        #region Public-Methods

        /// <summary>
        /// Handles one calculation result. dataByCar is the lap table grouped by car id, and its
        /// rows are the ones that get flagged. A null result or a null list is ignored without
        /// touching any state.
        /// </summary>
        public void SetCalculationResult(CalculationResult result, ChunkBindingList<long, LaptimeViewModel> dataByCar)
        {
            if (result == null || dataByCar == null)
                return;

            // Overall best
            if (result.CarId == long.MinValue)
            {
                // CarId long.MinValue marks a field-wide result. Any other value names the car
                // whose own bests the result carries.
                SetOverallBestCalculationResult(result, dataByCar);
            }

            // Best per car
            else
            {
                SetBestCarCalculationResult(result, dataByCar);
            }
        }

        /// <summary>
        /// Forgets every stored holder by replacing the containers. The lap rows are not touched,
        /// so flags and times already written to them stay until a later result overwrites them.
        /// </summary>
        public void Reset()
        {
            BestCarResults = new Dictionary<long, CarResultItem>();
            BestOverallResult = new CarResultItem();
        }

        #endregion Public-Methods

        #region Private-Methods

        /// <summary>
        /// Applies a field-wide result in four independent steps: sectors, loops, extra sections,
        /// then lap time. When the result lacks a part, that step clears everything it stored for
        /// the part; otherwise it merges the result's entries into BestOverallResult.
        /// </summary>
        private void SetOverallBestCalculationResult(CalculationResult e, ChunkBindingList<long, LaptimeViewModel> list)
        {
            if (e == null || list == null)
                return;
            // Repeats the routing test, so a per-car result passed in directly is ignored here.
            if (e.CarId != long.MinValue)
                return;

            // An exception stops the remaining steps and is logged. Changes that earlier steps
            // already made to rows and holders stay in place.
            try
            {
                #region sectors

                #region special case reset
                // No InterTimeResult, or one with no sector set, means there is no field-wide
                // sector best. Every flagged row is cleared and the holders are forgotten.
                if (e.InterTimeResult?.BestSectors is null)
                {
                    if (BestOverallResult.BestSectors.Count > 0)
                    {
                        // Each holder points at the row that carries its flag. The whole flag
                        // array of that row is reset, not only the holder's slot, and one change
                        // notification is raised per row.
                        foreach (BestIntertimeItem sector in BestOverallResult.BestSectors.Values)
                        {
                            long carId = sector.CarId;
                            long sessionId = sector.SessionId;
                            int lapNumber = sector.LapNumber;

                            LaptimeViewModel item = GetLaptime(list, carId, sessionId, lapNumber);
                            if (item?.InterTime?.IsBestOverallSectorArray != null)
                            {
                                for (int i = 0; i < item.InterTime.IsBestOverallSectorArray.Length; i++)
                                {
                                    item.InterTime.IsBestOverallSectorArray[i] = false;
                                }
                                item.InterTime.OnPropertyChanged(nameof(item.InterTime.IsBestOverallSectorArray));
                            }
                        }
                    }
                    // The dictionary is cleared outside the count check, so after this step the
                    // state is always empty. The next result with sectors then sends every entry
                    // through the add branch.
                    BestOverallResult.BestSectors.Clear();
                }
                #endregion

                // Best Sectors
                else
                {
                    // Merge: only time types present in the result are visited. A stored holder
                    // whose type is absent from this result keeps its entry, and its row keeps the
                    // flag.
                    foreach (KeyValuePair<LorroRix.StaticData.TimeType, InterTime> kvp in e.InterTimeResult.BestSectors)
                    {
                        if (BestOverallResult.BestSectors.TryGetValue(kvp.Key, out var bestIntertime))
                        {
                            // The same InterTime id means the same holder as before. Nothing is
                            // redrawn and no change notification is raised.
                            if (bestIntertime.IntertimeId != kvp.Value.Id)
                            {
                                long carId = bestIntertime.CarId;
                                long sessionId = bestIntertime.SessionId;
                                int lapNumber = bestIntertime.LapNumber;

                                // The old row is cleared before the new one is set. If both refer
                                // to the same lap row, the flag ends up true; with the order
                                // reversed it would end up false.
                                SetBestOverallSectorFlag(list, kvp.Key, carId, sessionId, lapNumber, false);
                                carId = kvp.Value.CarId;
                                sessionId = kvp.Value.SessionId;
                                lapNumber = kvp.Value.LapNumber;
                                SetBestOverallSectorFlag(list, kvp.Key, carId, sessionId, lapNumber, true);

                                // The holder object is updated in place, so its dictionary entry
                                // needs no replacement.
                                bestIntertime.CarId = kvp.Value.CarId;
                                bestIntertime.IntertimeId = kvp.Value.Id;
                                bestIntertime.LapNumber = kvp.Value.LapNumber;
                                bestIntertime.SectorType = kvp.Value.TimeType;
                                bestIntertime.SessionId = kvp.Value.SessionId;
                            }
                        }
                        else
                        {
                            // This is the first holder for this time type. It is recorded and its
                            // row is flagged; there is nothing stored for this type to clear
                            // first.
                            bestIntertime = new BestIntertimeItem();
                            bestIntertime.CarId = kvp.Value.CarId;
                            bestIntertime.IntertimeId = kvp.Value.Id;
                            bestIntertime.LapNumber = kvp.Value.LapNumber;
                            bestIntertime.SectorType = kvp.Value.TimeType;
                            bestIntertime.SessionId = kvp.Value.SessionId;
                            BestOverallResult.BestSectors.Add(kvp.Key, bestIntertime);

                            long bestCarId = bestIntertime.CarId;
                            long bestSessionId = bestIntertime.SessionId;
                            int bestLapNumber = bestIntertime.LapNumber;
                            SetBestOverallSectorFlag(list, kvp.Key, bestCarId, bestSessionId, bestLapNumber, true);
                        }
                    }
                }
                #endregion

                #region loops

                #region special case reset
                // Same reset rule as for sectors, applied to the loop flags and BestLoops.
                if (e.LoopTimeResult?.BestLoops is null)
                {
                    if (BestOverallResult.BestLoops.Count > 0)
                    {
                        foreach (BestIntertimeItem loop in BestOverallResult.BestLoops.Values)
                        {
                            long carId = loop.CarId;
                            long sessionId = loop.SessionId;
                            int lapNumber = loop.LapNumber;

                            LaptimeViewModel item = GetLaptime(list, carId, sessionId, lapNumber);
                            if (item?.LoopTime?.IsBestOverallLoopArray != null)
                            {
                                for (int i = 0; i < item.LoopTime.IsBestOverallLoopArray.Length; i++)
                                {
                                    item.LoopTime.IsBestOverallLoopArray[i] = false;
                                }
                                item.LoopTime.OnPropertyChanged(nameof(item.LoopTime.IsBestOverallLoopArray));
                            }
                        }
                    }
                    BestOverallResult.BestLoops.Clear();
                }
                #endregion

                // Best Loops
                else
                {
                    // The loop merge mirrors the sector merge, using SetBestOverallLoopFlag and
                    // slots counted from L1.
                    foreach (KeyValuePair<LorroRix.StaticData.TimeType, InterTime> kvp in e.LoopTimeResult.BestLoops)
                    {
                        if (BestOverallResult.BestLoops.TryGetValue(kvp.Key, out var bestLoop))
                        {
                            if (bestLoop.IntertimeId != kvp.Value.Id)
                            {
                                long carId = bestLoop.CarId;
                                long sessionId = bestLoop.SessionId;
                                int lapNumber = bestLoop.LapNumber;

                                // The clear-then-set order matters here for the same reason as for
                                // sectors.
                                SetBestOverallLoopFlag(list, kvp.Key, carId, sessionId, lapNumber, false);
                                carId = kvp.Value.CarId;
                                sessionId = kvp.Value.SessionId;
                                lapNumber = kvp.Value.LapNumber;
                                SetBestOverallLoopFlag(list, kvp.Key, carId, sessionId, lapNumber, true);

                                bestLoop.CarId = kvp.Value.CarId;
                                bestLoop.IntertimeId = kvp.Value.Id;
                                bestLoop.LapNumber = kvp.Value.LapNumber;
                                bestLoop.SectorType = kvp.Value.TimeType;
                                bestLoop.SessionId = kvp.Value.SessionId;
                            }
                        }
                        else
                        {
                            bestLoop = new BestIntertimeItem();
                            bestLoop.CarId = kvp.Value.CarId;
                            bestLoop.IntertimeId = kvp.Value.Id;
                            bestLoop.LapNumber = kvp.Value.LapNumber;
                            bestLoop.SectorType = kvp.Value.TimeType;
                            bestLoop.SessionId = kvp.Value.SessionId;
                            BestOverallResult.BestLoops.Add(kvp.Key, bestLoop);

                            long bestCarId = bestLoop.CarId;
                            long bestSessionId = bestLoop.SessionId;
                            int bestLapNumber = bestLoop.LapNumber;
                            SetBestOverallLoopFlag(list, kvp.Key, bestCarId, bestSessionId, bestLapNumber, true);
                        }
                    }
                }
                #endregion

                #region xtra sector laps

                #region special case reset
                // Extra sections read BestSectors from XtraSectionTimeResult and write to the
                // row's XtraSectionTime part. They are tracked separately in BestXtraSections.
                if (e.XtraSectionTimeResult?.BestSectors is null)
                {
                    if (BestOverallResult.BestXtraSections.Count > 0)
                    {
                        foreach (BestIntertimeItem sector in BestOverallResult.BestXtraSections.Values)
                        {
                            long carId = sector.CarId;
                            long sessionId = sector.SessionId;
                            int lapNumber = sector.LapNumber;

                            LaptimeViewModel item = GetLaptime(list, carId, sessionId, lapNumber);

                            if (item?.XtraSectionTime?.IsBestOverallSectorArray != null)
                            {
                                for (int i = 0; i < item.XtraSectionTime.IsBestOverallSectorArray.Length; i++)
                                {
                                    item.XtraSectionTime.IsBestOverallSectorArray[i] = false;
                                }
                                item.XtraSectionTime.OnPropertyChanged(nameof(item.XtraSectionTime.IsBestOverallSectorArray));
                            }
                        }
                    }
                    BestOverallResult.BestXtraSections.Clear();
                }
                #endregion

                // Best Sectors
                else
                {
                    // The extra-section merge mirrors the sector merge. Only the target part of
                    // the row and the slot base differ.
                    foreach (KeyValuePair<LorroRix.StaticData.TimeType, InterTime> kvp in e.XtraSectionTimeResult.BestSectors)
                    {
                        if (BestOverallResult.BestXtraSections.TryGetValue(kvp.Key, out var bestXtraSection))
                        {
                            if (bestXtraSection.IntertimeId != kvp.Value.Id)
                            {
                                long carId = bestXtraSection.CarId;
                                long sessionId = bestXtraSection.SessionId;
                                int lapNumber = bestXtraSection.LapNumber;

                                // Field-wide extra-section flags go through
                                // SetBestOverallXtraSectionFlag. That method writes
                                // IsBestOverallSectorArray, the overall array.
                                SetBestOverallXtraSectionFlag(list, kvp.Key, carId, sessionId, lapNumber, false);
                                carId = kvp.Value.CarId;
                                sessionId = kvp.Value.SessionId;
                                lapNumber = kvp.Value.LapNumber;
                                SetBestOverallXtraSectionFlag(list, kvp.Key, carId, sessionId, lapNumber, true);

                                bestXtraSection.CarId = kvp.Value.CarId;
                                bestXtraSection.IntertimeId = kvp.Value.Id;
                                bestXtraSection.LapNumber = kvp.Value.LapNumber;
                                bestXtraSection.SectorType = kvp.Value.TimeType;
                                bestXtraSection.SessionId = kvp.Value.SessionId;
                            }
                        }
                        else
                        {
                            bestXtraSection = new BestIntertimeItem();
                            bestXtraSection.CarId = kvp.Value.CarId;
                            bestXtraSection.IntertimeId = kvp.Value.Id;
                            bestXtraSection.LapNumber = kvp.Value.LapNumber;
                            bestXtraSection.SectorType = kvp.Value.TimeType;
                            bestXtraSection.SessionId = kvp.Value.SessionId;
                            BestOverallResult.BestXtraSections.Add(kvp.Key, bestXtraSection);

                            long bestCarId = bestXtraSection.CarId;
                            long bestSessionId = bestXtraSection.SessionId;
                            int bestLapNumber = bestXtraSection.LapNumber;
                            SetBestOverallXtraSectionFlag(list, kvp.Key, bestCarId, bestSessionId, bestLapNumber, true);
                        }
                    }
                }
                #endregion

                #region laptime

                #region reset
                // A missing lap-time result, or a best lap time of zero or less, counts as no
                // overall best lap. The flagged row loses its value and the holder is replaced
                // with a new one.
                if (e.LaptimeResult is null || e.LaptimeResult.BestLaptime <= 0)
                {
                    // A positive LaptimeId is taken to mean that a lap is currently marked.
                    if (BestOverallResult.BestLaptime.LaptimeId > 0)
                    {
                        long carId = BestOverallResult.BestLaptime.CarId;
                        long sessionId = BestOverallResult.BestLaptime.SessionId;
                        int lapNumber = BestOverallResult.BestLaptime.LapNumber;

                        LaptimeViewModel item = GetLaptime(list, carId, sessionId, lapNumber);
                        // Only a row that still shows a value is written, so a row that is already
                        // empty is left alone.
                        if (item != null && item.BestOverallLaptime.HasValue)
                        {
                            item.BestOverallLaptime = null;
                        }
                    }
                    BestOverallResult.BestLaptime = new BestLaptimeItem();
                }
                #endregion

                #region update
                else
                {
                    // Equal ids mean the same best lap as before, so the rows are left unchanged.
                    if (BestOverallResult.BestLaptime.LaptimeId != e.LaptimeResult.BestLaptimeId)
                    {
                        // The previous best-lap row is cleared before the new one is marked. If
                        // both are the same row, the value written below wins.
                        if (BestOverallResult.BestLaptime.LaptimeId > 0)
                        {
                            long carId = BestOverallResult.BestLaptime.CarId;
                            long sessionId = BestOverallResult.BestLaptime.SessionId;
                            int lapNumber = BestOverallResult.BestLaptime.LapNumber;

                            LaptimeViewModel item = GetLaptime(list, carId, sessionId, lapNumber);
                            if (item != null)
                            {
                                item.BestOverallLaptime = null;
                            }
                        }

                        // The result carries only an id, so the lap's car, session, lap number and
                        // time are loaded from the lap-time manager.
                        LapTime bestLap = _LapTimeManager.GetValue(e.LaptimeResult.BestLaptimeId);
                        // If the lap cannot be loaded, the holder keeps its old id while its row
                        // is already cleared. The next result with this id again differs from the
                        // stored one, so the lookup is tried again.
                        if (bestLap != null)
                        {
                            long carId = bestLap.CarId;
                            long sessionId = bestLap.SessionId;
                            int lapNumber = bestLap.LapNumber;

                            LaptimeViewModel item = GetLaptime(list, carId, sessionId, lapNumber);
                            if (item != null)
                            {
                                // The stored lap time is converted with DoubleMsToTimeSpan for
                                // display, and IsImprovedOverallLapTime is set with it.
                                item.BestOverallLaptime = bestLap.Laptime.DoubleMsToTimeSpan();
                                item.IsImprovedOverallLapTime = true;
                            }

                            // The holder is updated even when the row was not in the list, so a
                            // later change clears against the right car, session and lap.
                            BestOverallResult.BestLaptime.CarId = carId;
                            BestOverallResult.BestLaptime.LapNumber = lapNumber;
                            BestOverallResult.BestLaptime.LaptimeId = bestLap.Id;
                            BestOverallResult.BestLaptime.SessionId = sessionId;
                        }
                    }
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // Logged as a warning only. The caller gets no signal that the update stopped part
                // way.
                _Logger.Warn(string.Concat(GetType().Name, ": could not visualize best overall lap data, reason: ", ex.Message));
            }
        }

        /// <summary>
        /// Per-car version of the field-wide path. It works on BestCarResults[e.CarId] and writes
        /// times into the rows' BestCar arrays instead of boolean flags. The per-car lap time also
        /// carries BestLaptimePowerMode.
        /// </summary>
        private void SetBestCarCalculationResult(CalculationResult e, ChunkBindingList<long, LaptimeViewModel> laps)
        {
            if (e == null || laps == null)
                return;
            // Ignores field-wide results if called directly; SetCalculationResult already routes
            // by the same test.
            if (e.CarId == long.MinValue)
                return;

            try
            {
                // carResult stays null for a car not seen before. Each branch creates it only when
                // that branch has something to store.
                BestCarResults.TryGetValue(e.CarId, out var carResult);

                #region sectors

                #region sector reset
                // Without a sector set, the car's stored sector bests are dropped. Their rows lose
                // the whole BestCarSectorArray, not just one slot.
                if (e.InterTimeResult?.BestSectors is null)
                {
                    // A car with no entry yet has nothing to clear, and this branch does not
                    // create an entry.
                    if (carResult != null && carResult.BestSectors.Count > 0)
                    {
                        foreach (BestIntertimeItem sector in carResult.BestSectors.Values)
                        {
                            long carId = sector.CarId;
                            long sessionId = sector.SessionId;
                            int lapNumber = sector.LapNumber;

                            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
                            if (item?.InterTime != null)
                            {
                                item.InterTime.BestCarSectorArray = null;
                            }
                        }

                        // The stored sector holders are emptied only after every row they point at
                        // has been cleared.
                        carResult.BestSectors.Clear();
                    }
                }
                #endregion

                // Best Sectors
                else
                {
                    // Creates the car's entry on demand. The same check appears before loops,
                    // extra sections and lap time, because any of them may be the first to store
                    // something.
                    if (carResult == null)
                    {
                        carResult = new CarResultItem();
                        BestCarResults[e.CarId] = carResult;
                    }

                    foreach (KeyValuePair<LorroRix.StaticData.TimeType, InterTime> kvp in e.InterTimeResult.BestSectors)
                    {
                        // Lookup by time type within this car's holders only; holders of other
                        // cars are never compared.
                        if (carResult.BestSectors.TryGetValue(kvp.Key, out var bestIntertime))
                        {
                            if (bestIntertime.IntertimeId != kvp.Value.Id)
                            {
                                long carId = bestIntertime.CarId;
                                long sessionId = bestIntertime.SessionId;
                                int lapNumber = bestIntertime.LapNumber;

                                // Null empties the old holder's slot. The new holder's slot then
                                // gets the InterTime's IntermediaryTime converted with
                                // DoubleMsToTimeSpan, and this order means a shared row keeps the
                                // new time.
                                SetBestCarSectorTime(laps, kvp.Key, carId, sessionId, lapNumber, null);
                                carId = kvp.Value.CarId;
                                sessionId = kvp.Value.SessionId;
                                lapNumber = kvp.Value.LapNumber;
                                SetBestCarSectorTime(laps, kvp.Key, carId, sessionId, lapNumber, kvp.Value.IntermediaryTime.DoubleMsToTimeSpan());

                                bestIntertime.CarId = kvp.Value.CarId;
                                bestIntertime.IntertimeId = kvp.Value.Id;
                                bestIntertime.LapNumber = kvp.Value.LapNumber;
                                bestIntertime.SectorType = kvp.Value.TimeType;
                                bestIntertime.SessionId = kvp.Value.SessionId;
                            }
                        }
                        else
                        {
                            // This is the car's first best for this type. It is stored and its
                            // time is written to the row.
                            bestIntertime = new BestIntertimeItem();
                            bestIntertime.CarId = kvp.Value.CarId;
                            bestIntertime.IntertimeId = kvp.Value.Id;
                            bestIntertime.LapNumber = kvp.Value.LapNumber;
                            bestIntertime.SectorType = kvp.Value.TimeType;
                            bestIntertime.SessionId = kvp.Value.SessionId;
                            carResult.BestSectors.Add(kvp.Key, bestIntertime);

                            long bestCarId = bestIntertime.CarId;
                            long bestSessionId = bestIntertime.SessionId;
                            int bestLapNumber = bestIntertime.LapNumber;
                            SetBestCarSectorTime(laps, kvp.Key, bestCarId, bestSessionId, bestLapNumber, kvp.Value.IntermediaryTime.DoubleMsToTimeSpan());
                        }
                    }
                }
                #endregion

                #region loops

                #region loop reset
                // Same per-car reset as for sectors, applied to BestCarLoopArray and BestLoops.
                if (e.LoopTimeResult?.BestLoops is null)
                {
                    if (carResult != null && carResult.BestLoops.Count > 0)
                    {
                        foreach (BestIntertimeItem loop in carResult.BestLoops.Values)
                        {
                            long carId = loop.CarId;
                            long sessionId = loop.SessionId;
                            int lapNumber = loop.LapNumber;

                            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
                            if (item?.LoopTime != null)
                            {
                                item.LoopTime.BestCarLoopArray = null;
                            }
                        }

                        carResult.BestLoops.Clear();
                    }
                }
                #endregion

                // Best Loops
                else
                {
                    if (carResult == null)
                    {
                        carResult = new CarResultItem();
                        BestCarResults[e.CarId] = carResult;
                    }

                    // The loop merge mirrors the per-car sector merge through SetBestCarLoopTime.
                    foreach (KeyValuePair<LorroRix.StaticData.TimeType, InterTime> kvp in e.LoopTimeResult.BestLoops)
                    {
                        if (carResult.BestLoops.TryGetValue(kvp.Key, out var bestIntertime))
                        {
                            if (bestIntertime.IntertimeId != kvp.Value.Id)
                            {
                                long carId = bestIntertime.CarId;
                                long sessionId = bestIntertime.SessionId;
                                int lapNumber = bestIntertime.LapNumber;

                                // Null clears the previous holder's loop slot before the new time
                                // is written, with the same ordering effect as for sectors.
                                SetBestCarLoopTime(laps, kvp.Key, carId, sessionId, lapNumber, null);
                                carId = kvp.Value.CarId;
                                sessionId = kvp.Value.SessionId;
                                lapNumber = kvp.Value.LapNumber;
                                SetBestCarLoopTime(laps, kvp.Key, carId, sessionId, lapNumber, kvp.Value.IntermediaryTime.DoubleMsToTimeSpan());

                                bestIntertime.CarId = kvp.Value.CarId;
                                bestIntertime.IntertimeId = kvp.Value.Id;
                                bestIntertime.LapNumber = kvp.Value.LapNumber;
                                bestIntertime.SectorType = kvp.Value.TimeType;
                                bestIntertime.SessionId = kvp.Value.SessionId;
                            }
                        }
                        else
                        {
                            bestIntertime = new BestIntertimeItem();
                            bestIntertime.CarId = kvp.Value.CarId;
                            bestIntertime.IntertimeId = kvp.Value.Id;
                            bestIntertime.LapNumber = kvp.Value.LapNumber;
                            bestIntertime.SectorType = kvp.Value.TimeType;
                            bestIntertime.SessionId = kvp.Value.SessionId;
                            carResult.BestLoops.Add(kvp.Key, bestIntertime);

                            long bestCarId = bestIntertime.CarId;
                            long bestSessionId = bestIntertime.SessionId;
                            int bestLapNumber = bestIntertime.LapNumber;
                            SetBestCarLoopTime(laps, kvp.Key, bestCarId, bestSessionId, bestLapNumber, kvp.Value.IntermediaryTime.DoubleMsToTimeSpan());
                        }
                    }
                }
                #endregion

                #region xtra sector laps

                #region xtra sector lap reset
                if (e.XtraSectionTimeResult?.BestSectors is null)
                {
                    // This check also accepts an existing entry whose BestXtraSections is null,
                    // and then does nothing.
                    if (carResult?.BestXtraSections != null && carResult.BestXtraSections.Count > 0)
                    {
                        foreach (BestIntertimeItem sector in carResult.BestXtraSections.Values)
                        {
                            long carId = sector.CarId;
                            long sessionId = sector.SessionId;
                            int lapNumber = sector.LapNumber;

                            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
                            if (item?.XtraSectionTime != null)
                            {
                                item.XtraSectionTime.BestCarSectorArray = null;
                            }
                        }

                        carResult.BestXtraSections.Clear();
                    }
                }
                #endregion

                // Best Sectors
                else
                {
                    if (carResult == null)
                    {
                        carResult = new CarResultItem();
                        BestCarResults[e.CarId] = carResult;
                    }

                    // The per-car extra-section merge goes through SetBestCarXtraSection, with
                    // slots counted from XTRAFEED_I1.
                    foreach (KeyValuePair<LorroRix.StaticData.TimeType, InterTime> kvp in e.XtraSectionTimeResult.BestSectors)
                    {
                        if (carResult.BestXtraSections.TryGetValue(kvp.Key, out var bestXtraSection))
                        {
                            if (bestXtraSection.IntertimeId != kvp.Value.Id)
                            {
                                long carId = bestXtraSection.CarId;
                                long sessionId = bestXtraSection.SessionId;
                                int lapNumber = bestXtraSection.LapNumber;

                                // Null clears the previous holder's slot, and then the new
                                // holder's time is written.
                                SetBestCarXtraSection(laps, kvp.Key, carId, sessionId, lapNumber, null);
                                carId = kvp.Value.CarId;
                                sessionId = kvp.Value.SessionId;
                                lapNumber = kvp.Value.LapNumber;
                                SetBestCarXtraSection(laps, kvp.Key, carId, sessionId, lapNumber, kvp.Value.IntermediaryTime.DoubleMsToTimeSpan());

                                bestXtraSection.CarId = kvp.Value.CarId;
                                bestXtraSection.IntertimeId = kvp.Value.Id;
                                bestXtraSection.LapNumber = kvp.Value.LapNumber;
                                bestXtraSection.SectorType = kvp.Value.TimeType;
                                bestXtraSection.SessionId = kvp.Value.SessionId;
                            }
                        }
                        else
                        {
                            bestXtraSection = new BestIntertimeItem();
                            bestXtraSection.CarId = kvp.Value.CarId;
                            bestXtraSection.IntertimeId = kvp.Value.Id;
                            bestXtraSection.LapNumber = kvp.Value.LapNumber;
                            bestXtraSection.SectorType = kvp.Value.TimeType;
                            bestXtraSection.SessionId = kvp.Value.SessionId;
                            carResult.BestXtraSections.Add(kvp.Key, bestXtraSection);

                            long bestCarId = bestXtraSection.CarId;
                            long bestSessionId = bestXtraSection.SessionId;
                            int bestLapNumber = bestXtraSection.LapNumber;
                            SetBestCarXtraSection(laps, kvp.Key, bestCarId, bestSessionId, bestLapNumber, kvp.Value.IntermediaryTime.DoubleMsToTimeSpan());
                        }
                    }
                }
                #endregion

                #region laptime

                // The lap-time step always ensures an entry. Every per-car result that gets this
                // far leaves the car in BestCarResults, even one with nothing to store.
                if (carResult == null)
                {
                    carResult = new CarResultItem();
                    BestCarResults[e.CarId] = carResult;
                }

                #region special case reset
                // Same rule as for the field-wide lap time: a missing result, or a time of zero or
                // less, clears the car's best-lap row and resets its holder.
                if (e.LaptimeResult is null || e.LaptimeResult.BestLaptime <= 0)
                {
                    if (carResult.BestLaptime.LaptimeId > 0)
                    {
                        long carId = carResult.BestLaptime.CarId;
                        long sessionId = carResult.BestLaptime.SessionId;
                        int lapNumber = carResult.BestLaptime.LapNumber;

                        LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
                        if (item != null && item.BestCarLaptime.HasValue)
                        {
                            item.BestCarLaptime = null;
                            // The power mode shown with the lap is reset to Not_Defined together
                            // with the time.
                            item.BestLaptimePowerMode = LorroRix.StaticData.TimeType.Not_Defined;
                        }
                    }
                    carResult.BestLaptime = new BestLaptimeItem();
                }
                #endregion

                #region update
                else
                {
                    // Equal ids leave the row, its power mode and the holder untouched.
                    if (carResult.BestLaptime.LaptimeId != e.LaptimeResult.BestLaptimeId)
                    {
                        if (carResult.BestLaptime.LaptimeId > 0)
                        {
                            long carId = carResult.BestLaptime.CarId;
                            long sessionId = carResult.BestLaptime.SessionId;
                            int lapNumber = carResult.BestLaptime.LapNumber;

                            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
                            if (item != null)
                            {
                                item.BestCarLaptime = null;
                                item.BestLaptimePowerMode = LorroRix.StaticData.TimeType.Not_Defined;
                            }
                        }

                        // The lap is loaded by id, as in the field-wide path. The power mode,
                        // however, comes from the result itself and not from the loaded lap.
                        LapTime bestLap = _LapTimeManager.GetValue(e.LaptimeResult.BestLaptimeId);
                        if (bestLap != null)
                        {
                            long carId = bestLap.CarId;
                            long sessionId = bestLap.SessionId;
                            int lapNumber = bestLap.LapNumber;

                            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
                            if (item != null)
                            {
                                item.BestCarLaptime = bestLap.Laptime.DoubleMsToTimeSpan();
                                item.BestLaptimePowerMode = e.LaptimeResult.BestLaptimePowerMode;
                                item.IsImprovedCarLapTime = true;
                            }

                            // Recorded even when the row is not in the list, so the next change
                            // clears against these coordinates.
                            carResult.BestLaptime.CarId = carId;
                            carResult.BestLaptime.LapNumber = lapNumber;
                            carResult.BestLaptime.LaptimeId = bestLap.Id;
                            carResult.BestLaptime.SessionId = sessionId;
                        }
                    }
                }
                #endregion
                #endregion
            }
            catch (Exception ex)
            {
                // A separate message from the field-wide path, so the log shows which path failed.
                _Logger.Warn(string.Concat(GetType().Name, ": could not visualize best car lap data, reason: ", ex.Message));
            }
        }

        /// <summary>
        /// Sets or clears one field-wide sector flag on a lap row. The slot is the offset of
        /// timeType from I1. For example, I1 + 2 goes to slot 2. Time
        /// types outside the ten slots match nothing and are ignored.
        /// </summary>
        private void SetBestOverallSectorFlag(ChunkBindingList<long, LaptimeViewModel> laps, LorroRix.StaticData.TimeType timeType, long carId, long sessionId, int lapNumber, bool value)
        {
            // Get lap
            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
            // No row for this car, session and lap in the list, so there is nothing to flag.
            if (item == null)
                return;

            // Init results array
            if (item.InterTime?.IsBestOverallSectorArray is null)
            {
                // The array is created on first use with ten slots, one for each sector type from
                // I1 upward.
                item.InterTime.IsBestOverallSectorArray = new bool[10];
            }

            // Set bool
            LorroRix.StaticData.TimeType baseType = LorroRix.StaticData.TimeType.I1;
            // Scans offsets 0 to 9 from I1 to find the slot. For a type equal to I1 + 10, no
            // offset matches and the loop ends without writing.
            for (int i = 0; i < 10; i++)
            {
                if (timeType == baseType + i)
                {
                    // An existing array shorter than the slot is left unchanged rather than grown.
                    // For example, an array of length 3 is not written for slot 5.
                    if (item.InterTime.IsBestOverallSectorArray.Length < i + 1)
                        break;

                    item.InterTime.IsBestOverallSectorArray[i] = value;
                    item.InterTime.OnPropertyChanged(nameof(item.InterTime.IsBestOverallSectorArray));
                    // The improved marker for the slot becomes true whether the flag is being set
                    // or cleared.
                    item.InterTime.IsImprovedOverallSectorArray[i] = true;
                    item.InterTime.OnPropertyChanged(nameof(item.InterTime.IsImprovedOverallSectorArray));
                    break;
                }
            }
        }

        /// <summary>
        /// Writes one per-car sector time into the row's BestCarSectorArray. The slot is the offset
        /// from I1 over ten slots, and a null value clears it. Unlike the flag writers, this method
        /// does not create the array.
        /// </summary>
        private void SetBestCarSectorTime(ChunkBindingList<long, LaptimeViewModel> laps, LorroRix.StaticData.TimeType timeType, long carId, long sessionId, int lapNumber, TimeSpan? value)
        {
            // Get lap
            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
            // A missing row, or a row without an InterTime part, is skipped.
            if (item?.InterTime == null)
                return;

            // Get results array
            TimeSpan?[] bestResults = item.InterTime.BestCarSectorArray;

            // Set value
            LorroRix.StaticData.TimeType baseType = LorroRix.StaticData.TimeType.I1;
            // For example, I1 + 3 writes slot 3, and a type with no offset from 0 to 9 writes
            // nothing.
            for (int i = 0; i < 10; i++)
            {
                if (timeType == baseType + i)
                {
                    if (bestResults.Length < i + 1)
                        break;

                    // The array is changed in place and then assigned back to the property, so the
                    // setter runs for the same instance.
                    bestResults[i] = value;
                    item.InterTime.BestCarSectorArray = bestResults;
                    // The improved marker is set for both writes and clears, followed by its own
                    // change notification.
                    item.InterTime.IsImprovedCarSectorArray[i] = true;
                    item.InterTime.OnPropertyChanged(nameof(item.InterTime.IsImprovedCarSectorArray));
                    break;
                }
            }
        }

        /// <summary>
        /// Sets or clears one extra-section overall flag. The slots are offsets from
        /// XTRAFEED_I1, with ten of them.
        /// </summary>
        private void SetBestOverallXtraSectionFlag(ChunkBindingList<long, LaptimeViewModel> laps, LorroRix.StaticData.TimeType timeType, long carId, long sessionId, int lapNumber, bool value)
        {
            // Get lap
            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
            // A missing row means there is nothing to flag.
            if (item == null)
                return;

            // Init results array
            if (item.XtraSectionTime?.IsBestOverallSectorArray is null)
            {
                // Ten slots, created on first use in the same way as the sector flags.
                item.XtraSectionTime.IsBestOverallSectorArray = new bool[10];
            }

            // Set bool
            LorroRix.StaticData.TimeType baseType = LorroRix.StaticData.TimeType.XTRAFEED_I1;
            // Offsets 0 to 9 from XTRAFEED_I1. Any other type leaves the row untouched.
            for (int i = 0; i < 10; i++)
            {
                if (timeType == baseType + i)
                {
                    if (item.XtraSectionTime.IsBestOverallSectorArray.Length < i + 1)
                        break;

                    item.XtraSectionTime.IsBestOverallSectorArray[i] = value;
                    item.XtraSectionTime.OnPropertyChanged(nameof(item.XtraSectionTime.IsBestOverallSectorArray));
                    item.XtraSectionTime.IsImprovedOverallSectorArray[i] = true;
                    item.XtraSectionTime.OnPropertyChanged(nameof(item.XtraSectionTime.IsImprovedOverallSectorArray));
                    break;
                }
            }
        }

        /// <summary>
        /// Writes one per-car extra-section time. The slots are offsets from XTRAFEED_I1,
        /// and null clears a slot.
        /// </summary>
        private void SetBestCarXtraSection(ChunkBindingList<long, LaptimeViewModel> laps, LorroRix.StaticData.TimeType timeType, long carId, long sessionId, int lapNumber, TimeSpan? value)
        {
            // Get lap
            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
            // A missing row, or a row without an XtraSectionTime part, is skipped.
            if (item?.XtraSectionTime == null)
                return;

            // Get results array
            TimeSpan?[] bestResults = item.XtraSectionTime.BestCarSectorArray;

            // Set value
            LorroRix.StaticData.TimeType baseType = LorroRix.StaticData.TimeType.XTRAFEED_I1;
            for (int i = 0; i < 10; i++)
            {
                if (timeType == baseType + i)
                {
                    if (bestResults.Length < i + 1)
                        break;

                    bestResults[i] = value;
                    // Assigned back so the property setter sees the changed array, as in the
                    // sector version.
                    item.XtraSectionTime.BestCarSectorArray = bestResults;
                    item.XtraSectionTime.IsImprovedCarSectorArray[i] = true;
                    item.XtraSectionTime.OnPropertyChanged(nameof(item.XtraSectionTime.IsImprovedCarSectorArray));
                    break;
                }
            }
        }

        /// <summary>
        /// Sets or clears one field-wide loop flag. There are 49 slots, which are offsets from
        /// L1. For example, L1 + 5 goes to slot 5.
        /// </summary>
        private void SetBestOverallLoopFlag(ChunkBindingList<long, LaptimeViewModel> laps, LorroRix.StaticData.TimeType timeType, long carId, long sessionId, int lapNumber, bool value)
        {
            // Get lap
            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
            // A missing row means there is nothing to flag.
            if (item == null)
                return;

            // Init results array
            if (item.LoopTime?.IsBestOverallLoopArray is null)
            {
                // Created on first use with 49 slots, one for each offset from L1.
                item.LoopTime.IsBestOverallLoopArray = new bool[49];
            }

            // Set bool
            LorroRix.StaticData.TimeType baseType = LorroRix.StaticData.TimeType.L1;
            // For example, L1 + 48 maps to slot 48, the last one. L1 + 49 lies past the scan and
            // is ignored.
            for (int i = 0; i < 49; i++)
            {
                if (timeType == baseType + i)
                {
                    if (item.LoopTime.IsBestOverallLoopArray.Length < i + 1)
                        break;

                    item.LoopTime.IsBestOverallLoopArray[i] = value;
                    item.LoopTime.OnPropertyChanged(nameof(item.LoopTime.IsBestOverallLoopArray));
                    // The improved marker for the loop slot becomes true on both set and clear.
                    item.LoopTime.IsImprovedOverallLoopArray[i] = true;
                    item.LoopTime.OnPropertyChanged(nameof(item.LoopTime.IsImprovedOverallLoopArray));
                    break;
                }
            }
        }

        /// <summary>
        /// Writes one per-car loop time into its slot, using offsets from L1 over 49
        /// slots. Null clears the slot.
        /// </summary>
        private void SetBestCarLoopTime(ChunkBindingList<long, LaptimeViewModel> laps, LorroRix.StaticData.TimeType timeType, long carId, long sessionId, int lapNumber, TimeSpan? value)
        {
            // Get lap
            LaptimeViewModel item = GetLaptime(laps, carId, sessionId, lapNumber);
            // A missing row, or a row without a LoopTime part, is skipped.
            if (item?.LoopTime == null)
                return;

            // Get results array
            TimeSpan?[] bestResults = item.LoopTime.BestCarLoopArray;

            // Set value
            LorroRix.StaticData.TimeType baseType = LorroRix.StaticData.TimeType.L1;
            for (int i = 0; i < 49; i++)
            {
                if (timeType == baseType + i)
                {
                    // An array shorter than the slot is not grown; the write is skipped.
                    if (bestResults.Length < i + 1)
                        break;

                    bestResults[i] = value;
                    // Assigned back after the in-place change so the property setter runs, as in
                    // the sector version.
                    item.LoopTime.BestCarLoopArray = bestResults;
                    item.LoopTime.IsImprovedCarLoopArray[i] = true;
                    item.LoopTime.OnPropertyChanged(nameof(item.LoopTime.IsImprovedCarLoopArray));
                    break;
                }
            }
        }

        /// <summary>
        /// Finds the lap row for a car, session and lap number. Rows are grouped by car id in the
        /// list. The first row of that car with a matching lap number and session id is returned,
        /// or null when the car has no rows or no row matches.
        /// </summary>
        private LaptimeViewModel GetLaptime(ChunkBindingList<long, LaptimeViewModel> laps, long carId, long sessionId, int lapNumber)
        {
            if (laps is null)
                return null;
            // A car key with no rows is treated like a missing one.
            if (laps.TryGetValue(carId, out var lapsOfCar) && !lapsOfCar.IsNullOrEmpty())
            {
                // Both lap number and session id must match. If several rows match, the first in
                // the car's collection wins.
                return lapsOfCar.FirstOrDefault(x => x.LapNumber == lapNumber && x.SessionId == sessionId);
            }
            return null;
        }

        #endregion Private-Methods
    }
}
