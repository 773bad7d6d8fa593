/*
 * Builds overall and per-class rankings with time gaps. CalculateIteration runs once per car and
 * files a TimingRecord under a progress key made of completed laps plus a fraction for the latest
 * intermediate or loop point passed. FinalizeCalculation orders those records by descending key
 * and then ascending race time, and assigns overall and class ranks. For each car it computes gaps
 * to the leader, to the car ahead and to a virtual reference car, written into writable RankResult
 * copies. Cars must be processed in rank order, because each gap needs the gap arrays of cars
 * already ranked ahead.
 */
using LorroRix.ObjectData;
using LorroRix.Client.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.CalculationEngine;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;

/// <summary>
/// Calculate ranking blocs
/// </summary>
internal sealed partial class RankingBlock : CalculationBlocBase
{
    /// <summary>
    /// Maps overall rank, starting at 1, to a record. It is filled in FinalizeCalculation, and
    /// since SortedList.Add rejects a key already present, it must be empty when that runs.
    /// </summary>
    private SortedList<int, TimingRecord> _rankProtoTable;
    /// <summary>
    /// Maps a progress key to the records sharing it. Cars share a list only when their keys are
    /// exactly equal doubles.
    /// </summary>
    private Dictionary<double, List<TimingRecord>> _dicAllResults;
    /// <summary>
    /// Gets one tuple per car with a positive best lap, but only in non-practice sessions.
    /// </summary>
    private List<(double BestLaptimeRacetime, double BestLaptime, long DrivedId, long CarId, string CarClass)> _lstOverAllBestLaptime;

    public RankingBlock(LorroRixClientModel model) : base(model) 
    {
        this._rankProtoTable = new SortedList<int, TimingRecord>();
        this._dicAllResults = new Dictionary<double, List<TimingRecord>>();
        this._lstOverAllBestLaptime = new List<(double BestLaptimeRacetime, double BestLaptime, long DrivedId, long CarId, string CarClass)>();
    }

    public override void CalculateIteration(CalculationContext context)
    {
        try
        {
            if (context == null)
            {
                return;
            }

            var carResult = context.CurrentOverAllResult;

            if (carResult != null)
            {
                // A missing or empty class falls back to the default class name, so the record is
                // built with a non-empty class string for grouping class rankings.
                string carClassStr = Model.CarManager.GetCarClass(carResult.CarId);
                if (string.IsNullOrEmpty(carClassStr))
                {
                    carClassStr = LorroRix.ObjectData.Class.DEFAULTCLASSNAME;
                }
                if (context.Session.SessionType != SessionType.Practice)
                {
                    if (carResult?.LaptimeResult != null && carResult.LaptimeResult.BestLaptime > 0)
                    {
                        _lstOverAllBestLaptime.Add((carResult.LaptimeResult.BestLaptimeRacetime, carResult.LaptimeResult.BestLaptime, carResult.LaptimeResult.CurrentDriverId, carResult.CarId, carClassStr));
                    }
                }

                // These zero defaults apply when there is no lap result. The car then sits at
                // progress 0 unless an intermediate or loop point below adds a fraction.
                double raceTime = 0;
                int laps = 0;
                long driverId = 0;
                if (carResult.LaptimeResult != null)
                {
                    raceTime = carResult.LaptimeResult.LastLapRaceTime;
                    laps = carResult.LaptimeResult.LapCount;
                    driverId = carResult.LaptimeResult.CurrentDriverId;
                }
                var signLaps = 0.0;
                var minIntertime = TimeType.Not_Defined;
                InterTime min = null;
                if (carResult.InterTimeResult != null)
                {
                    // The last intermediate counts only if it was passed after the last lap
                    // crossing. Its TimeType adds (value − 100) / 100 to the progress. Example: 12
                    // laps plus a later intermediate with enum value 103 give 12.03.
                    min = Model.SrvTimes.InterMng.GetValue(carResult.InterTimeResult.LastIntertimeId);
                    if (min != null && min.RaceTime > raceTime)
                    {
                        minIntertime = min.TimeType;
                        signLaps = ((int)min.TimeType - 100) / 100.0;
                        raceTime = min.RaceTime;
                    }
                }
                if (carResult.LoopTimeResult != null)
                {
                    // A loop point wins when its passing time is later than the intermediate's, or
                    // when there is no intermediate. It adds (value − 150) / 1000 on top of any
                    // intermediate fraction and takes over the race time and time type. The
                    // comparison uses min whenever one was found, even if its race time did not
                    // qualify above.
                    InterTime loop = (carResult.LoopTimeResult.LastLoopTimeId > 0) ? Model.SrvTimes.InterMng.GetValue(carResult.LoopTimeResult.LastLoopTimeId) : null;

                    if (loop != null)
                    {
                        if (min == null || loop.PassingTime > min.PassingTime)
                        {
                            minIntertime = loop.TimeType;
                            signLaps += ((int)loop.TimeType - 150) / 1000.0;
                            raceTime = loop.RaceTime;
                        }
                    }
                }

                // These are the last in and out race times. FinalizeCalculation uses the in time
                // to exclude a car from the virtual reference.
                double? raceTimeInOut = null;
                double? raceTimeOut = null;
                if (carResult.InOutResult != null)
                {
                    raceTimeInOut = carResult.InOutResult.LastIn?.RaceTime;
                    raceTimeOut = carResult.InOutResult.LastOut?.RaceTime;
                }

                // Example: cars at 12.03 and 12.0 put the first ahead. Two cars at 12.03 share a
                // bucket and are split by race time in FinalizeCalculation.
                var dChrono = laps + signLaps;
                var add = new TimingRecord(carResult.CarId, dChrono, raceTime, laps, minIntertime, driverId, carClassStr, raceTimeInOut, raceTimeOut);

                if (!_dicAllResults.ContainsKey(dChrono))
                {
                    _dicAllResults.Add(dChrono, new List<TimingRecord> { add });
                }
                else
                {
                    _dicAllResults[dChrono].Add(add);
                }
            }
        }
        catch (Exception ex)
        {
            // Only the message is logged; records added for earlier cars stay in place.
            Model.Logger.Error($"{this.GetType().Name}.CalculateIteration() : {ex.Message}");
        }
    }

    public override void FinalizeCalculation(CalculationContext context)
    {
        try
        {
            if (context == null || _rankProtoTable == null)
            {
                return;
            }

            // Maps a class name to that class's records, keyed by class rank from 1. It is filled
            // in overall order, so class order follows overall order.
            var dicLstBestLaptimeByCarClass = new Dictionary<string, SortedList<int, TimingRecord>>();
            var rank = 1;

            // Higher progress comes first, then earlier race time within equal progress. Example:
            // keys 12.03 with race times 900 and 905, and 12.0 with 880, give ranks 1, 2 and 3 in
            // that order.
            foreach (var t in _dicAllResults.OrderByDescending(t => t.Key))
            {
                foreach (var v in t.Value.OrderBy(v => v.RaceTime))
                {
                    _rankProtoTable.Add(rank++, v);
                    if (v.CarClass != null)
                    {
                        if (!dicLstBestLaptimeByCarClass.ContainsKey(v.CarClass)) dicLstBestLaptimeByCarClass.Add(v.CarClass, new SortedList<int, TimingRecord>());
                        // The class rank is the current count plus one, so the first car of a
                        // class met in overall order gets 1.
                        dicLstBestLaptimeByCarClass[v.CarClass].Add(dicLstBestLaptimeByCarClass[v.CarClass].Count + 1, v);
                    }
                }
            }

            // idCar holds the overall leader. idCarOAVirtual holds the car processed just before
            // the current one, and is used to set that car's gap to the following car.
            long idCar = -1;
            long idCarOAVirtual = -1;

            // Per class, this holds the last car of that class processed, for the same
            // following-car link in class rankings.
            var dicRefCarClassBestOAVirtual = new Dictionary<string, long>();
            // These three describe the virtual reference: the first car in rank order that is
            // neither in the box nor behind its last in time. A value of -1 means none has been
            // chosen yet.
            long idCarOA_V_Race = -1;

            var bestLapTimeRefCar = 0.0;
            var refCarOAVirtual = default(TimingRecord);

            var gapCoef = Model.ConfigMng.GapLapsCoef;

            // Gap arrays per car are filled in rank order, so every car ahead of the current one
            // already has its entry.
            var gapDetailingTmpDicArray = new Dictionary<long, KeyValuePair<double, TimeType>[]>();

            var refByCarLaptime = new Dictionary<long, double>();

            var dicRankResult = new Dictionary<long, (RankResult rankResult, bool isVirtualCenter)>();
            var dicRankCarClassResult = new Dictionary<long, (RankResult rankResult, bool isVirtualCenter)>();

            foreach (var rpt in _rankProtoTable)
            {
                var vCarId = rpt.Value.CarId;
                var driverId = rpt.Value.DriverId;

                RankResult rrCar = null;

                var isVirtualCenter = false;
                // A car with no stored calculation result gets a fresh one and is flagged
                // isVirtualCenter. Otherwise a writable copy of its rank result is edited, or a
                // new one if it had none.
                var currentResult = Model.CalculByCarResultManager.GetCalculationResult(vCarId);
                if (currentResult == null)
                {
                    isVirtualCenter = true;
                    currentResult = new CalculationResult { CarId = vCarId, RankResult = new RankResult { CarId = vCarId, DrvId = driverId } };
                    rrCar = currentResult.RankResult;
                }
                else
                {
                    rrCar = currentResult.CreateWritableRankResultCopy();
                    if (rrCar == null)
                    {
                        rrCar = new RankResult { CarId = vCarId, DrvId = driverId };
                    }
                }

                // The car's reference lap is its moving average when positive, else the configured
                // lap reference scaled by 1000.
                var bestLapTimeCarTmp = currentResult.LaptimeResult != null && currentResult.LaptimeResult.MovingAverageLaptime > 0? currentResult.LaptimeResult.MovingAverageLaptime : Model.SrvRaceParameters.CarLaptimeRef(vCarId) * 1000;
                refByCarLaptime[vCarId] = bestLapTimeCarTmp;

                // This array serves as the current car's own array and, for later cars, as the
                // array of a car ranked ahead.
                KeyValuePair<double, TimeType>[] gapDetailing = GetCorrectMinInterTimeArray(context.Session.Id, vCarId, rpt.Value.LapCount
                    , rpt.Value.RaceTime);

                gapDetailingTmpDicArray[vCarId] = gapDetailing;

                var gapWithFirstCar = default(Result<(double firstCarTimeID, double calculatedTimeID
                    , double cumulatedTime, double selectedCarTime, int lapDifference)>);
                var gapWithPreviousCar = default(Result<(double firstCarTimeID, double calculatedTimeID
                    , double cumulatedTime, double selectedCarTime, int lapDifference)>);
                // The leader's gaps are zero, with both time ids set to its own race time.
                if (rpt.Key == 1)
                {
                    idCar = vCarId;
                    gapWithFirstCar = gapWithPreviousCar
                         = Result.Ok((rpt.Value.RaceTime, rpt.Value.RaceTime, 0d, 0d, 0));
                }
                else
                {
                    // _rankProtoTable[1] indexes by rank key, so it is the leader's record.
                    gapWithFirstCar = CalculateGap(bestLapTimeCarTmp, this._rankProtoTable[1], gapDetailingTmpDicArray[idCar]
                        , rpt.Value, gapDetailing);

                    // This is the car one rank ahead. Its gap array exists because it was
                    // processed in the previous iteration.
                    var v_idCar = this._rankProtoTable[rpt.Key - 1];

                    // Calculate Gap With Front Car
                    gapWithPreviousCar = CalculateGap(bestLapTimeCarTmp, v_idCar, gapDetailingTmpDicArray[v_idCar.CarId]
                        , rpt.Value, gapDetailing);
                }

                // Gap with the virtual reference car
                var gapWithVirtualCar = default(Result<(double firstCarTimeID, double calculatedTimeID
                    , double cumulatedTime, double selectedCarTime, int lapDifference)>);
                // A car in the box, or whose race time is earlier than its last in time, gets a
                // failed virtual gap and cannot become the reference.
                if (rpt.Value.IsInBox || rpt.Value.RaceTime < rpt.Value.LastInRaceTime)
                {
                    gapWithVirtualCar = Result.Fail<(double, double, double, double, int)>("Car is not eligible for the virtual reference");
                }
                else if (idCarOA_V_Race < 0)
                {
                    idCarOA_V_Race = rpt.Value.CarId;
                    bestLapTimeRefCar = bestLapTimeCarTmp;
                    refCarOAVirtual = rpt.Value;
                    gapWithVirtualCar = Result.Ok((rpt.Value.RaceTime, rpt.Value.RaceTime, 0d, 0d, 0));
                }
                else
                {
                    gapWithVirtualCar = CalculateGap(bestLapTimeCarTmp, refCarOAVirtual, gapDetailingTmpDicArray[idCarOA_V_Race]
                        , rpt.Value, gapDetailing);
                }

                // The lap-reference difference relative to the virtual reference car. Example: ref
                // 90000 and this car 91800 give 0.02. It stays 0 while no reference has been
                // chosen.
                var vRt = bestLapTimeRefCar > 0 ? (bestLapTimeCarTmp - bestLapTimeRefCar) / bestLapTimeRefCar : 0.0;
                // The limit for a same-lap gap to the leader is the configured lap reference ×
                // 1000 × GapLapsCoef.
                var gapEntryLapMaxTimeTmp = Model.SrvRaceParameters.CarLaptimeRef(vCarId) * 1000 * gapCoef;

                rrCar.DrvId = driverId;
                rrCar.Rank = rpt.Key;
                // A same-lap gap above the limit is marked invalid and reported as NaN, and
                // failures also give NaN and a lap difference of 0. Example: a limit of 90000 ×
                // 1.5 = 135000 makes a same-lap gap of 140000 invalid.
                var isInvalidGap = gapWithFirstCar.Value.lapDifference == 0 && gapWithFirstCar.Value.selectedCarTime > gapEntryLapMaxTimeTmp;
                rrCar.IsValidGapWithFirstCar = gapWithFirstCar.IsFailure ? false : !isInvalidGap;
                rrCar.GapWithFirstCar = gapWithFirstCar.IsFailure || isInvalidGap ? Double.NaN : gapWithFirstCar.Value.selectedCarTime;
                rrCar.GapWithFrontCar = gapWithPreviousCar.IsFailure ? Double.NaN : gapWithPreviousCar.Value.selectedCarTime;
                // Overall gap details are taken from the virtual-reference gap, not from the
                // leader gap.
                rrCar.GapCalculationDetails = !gapWithVirtualCar.IsFailure
                    ? new GapCalculationDetails(vCarId, rpt.Value.LastLaptimeId
                        , gapWithVirtualCar.Value.firstCarTimeID, gapWithVirtualCar.Value.calculatedTimeID
                        , gapWithVirtualCar.Value.cumulatedTime, gapWithVirtualCar.Value.selectedCarTime, vRt
                        , gapWithVirtualCar.Value.lapDifference)
                    : GapCalculationDetails.CreateInvalidGapCalculationDetails(vCarId);
                rrCar.GapWithFirstCarLaps = gapWithFirstCar.IsFailure ? 0 : gapWithFirstCar.Value.lapDifference;
                rrCar.GapWithFrontCarLaps = gapWithPreviousCar.IsFailure ? 0 : gapWithPreviousCar.Value.lapDifference;

                // The previously processed car receives this car's front gap as its gap to the
                // following car. This is skipped for the leader, since the id is still -1.
                if (idCarOAVirtual > 0)
                {
                    dicRankResult[idCarOAVirtual].rankResult.GapWithFollowingCar = rrCar.GapWithFrontCar;
                    dicRankResult[idCarOAVirtual].rankResult.GapWithFollowingCarLaps = rrCar.GapWithFrontCarLaps;
                }
                dicRankResult[currentResult.CarId] = (rrCar, isVirtualCenter);

                // Car Class Ranking
                RankResult rrCarForCat = null;

                var gapWithFirstCarForCat = default(Result<(double firstCarTimeID, double calculatedTimeID
                    , double cumulatedTime, double selectedCarTime, int lapDifference)>);
                var gapWithPreviousCarForCat = default(Result<(double firstCarTimeID, double calculatedTimeID
                    , double cumulatedTime, double selectedCarTime, int lapDifference)>);

                var rankCatResultpos = 0;
                // Finds the class list holding this car. A null Key means none does, and class
                // ranking is skipped.
                var rankCat = dicLstBestLaptimeByCarClass.FirstOrDefault(v => v.Value.Values.Any(c => c.CarId == vCarId));
                if (rankCat.Key != null)
                {
                    long prevCarIdForacat = 0;
                    var firstCarForCat = default(TimingRecord);
                    var currentCarForCat = default(TimingRecord);
                    // Walks the class list in class-rank order, picking up the class leader at key
                    // 1 and stopping at this car. So prevCarIdForacat ends up holding the class
                    // leader, not the car ahead.
                    foreach (var c in rankCat.Value)
                    {
                        if (c.Key == 1)
                        {
                            prevCarIdForacat = c.Value.CarId;
                            firstCarForCat = c.Value;
                        }

                        if (c.Value.CarId == vCarId)
                        {
                            rankCatResultpos = c.Key;
                            currentCarForCat = c.Value;
                            break;
                        }
                    }

                    if (prevCarIdForacat == vCarId)
                    {
                        gapWithFirstCarForCat = gapWithPreviousCarForCat
                            = Result.Ok((rpt.Value.RaceTime, rpt.Value.RaceTime, 0d, 0d, 0));
                    }
                    else
                    {
                        // The class leader and the class car ahead both rank ahead overall, so
                        // their gap arrays already exist.
                        gapWithFirstCarForCat = CalculateGap(bestLapTimeCarTmp, firstCarForCat, gapDetailingTmpDicArray[prevCarIdForacat]
                            , currentCarForCat, gapDetailingTmpDicArray[vCarId]);

                        // This indexes by class-rank key, giving the class car immediately ahead.
                        var vIdCar = rankCat.Value[rankCatResultpos - 1];
                        gapWithPreviousCarForCat = CalculateGap(bestLapTimeCarTmp, vIdCar, gapDetailingTmpDicArray[vIdCar.CarId]
                            , currentCarForCat, gapDetailingTmpDicArray[vCarId]);
                    }

                    // A missing class result is created on the result after SetWritable; otherwise
                    // a writable copy is edited.
                    if (currentResult.RankCategoryResult == null)
                    {
                        currentResult.SetWritable(Model.CalculByCarResultManager);
                        currentResult.RankCategoryResult = new RankResult { CarId = vCarId, DrvId = driverId };
                        rrCarForCat = currentResult.RankCategoryResult;
                    }
                    else
                    {
                        rrCarForCat = currentResult.CreateWritableRankCategoryResultCopy();
                        if (rrCarForCat == null)
                        { 
                            rrCarForCat = new RankResult { CarId = vCarId, DrvId = driverId };
                        }
                    }

                    // The lap-reference difference relative to the class leader, using the same
                    // formula as vRt.
                    double refBestLapTimeCarEle = refByCarLaptime[prevCarIdForacat];
                    var vRtEl = refBestLapTimeCarEle > 0 ? ((refByCarLaptime[vCarId] - refBestLapTimeCarEle) / refBestLapTimeCarEle ) : 0.0;

                    rrCarForCat.DrvId = driverId;
                    rrCarForCat.Rank = rankCatResultpos;
                    // The same validity rule as overall, tested against this car's own limit.
                    var isInvalidGapForCat = gapWithFirstCarForCat.Value.lapDifference == 0 && gapWithFirstCarForCat.Value.selectedCarTime > gapEntryLapMaxTimeTmp;
                    rrCarForCat.IsValidGapWithFirstCar = gapWithFirstCarForCat.IsFailure ? false : !isInvalidGapForCat;
                    rrCarForCat.GapWithFirstCar = gapWithFirstCarForCat.IsFailure || isInvalidGapForCat ? Double.NaN : gapWithFirstCarForCat.Value.selectedCarTime;
                    rrCarForCat.GapWithFrontCar = gapWithPreviousCarForCat.IsFailure ? Double.NaN : gapWithPreviousCarForCat.Value.selectedCarTime;
                    // Class gap details are taken from the gap to the class leader.
                    rrCarForCat.GapCalculationDetails = !gapWithFirstCarForCat.IsFailure
                        ? new GapCalculationDetails(vCarId, rpt.Value.LastLaptimeId
                            , gapWithFirstCarForCat.Value.firstCarTimeID, gapWithFirstCarForCat.Value.calculatedTimeID
                            , gapWithFirstCarForCat.Value.cumulatedTime, gapWithFirstCarForCat.Value.selectedCarTime
                            , vRtEl, gapWithFirstCarForCat.Value.lapDifference)
                        : GapCalculationDetails.CreateInvalidGapCalculationDetails(vCarId);
                    rrCarForCat.GapWithFirstCarLaps = gapWithFirstCarForCat.IsFailure ? 0 : gapWithFirstCarForCat.Value.lapDifference;
                    rrCarForCat.GapWithFrontCarLaps = gapWithPreviousCarForCat.IsFailure ? 0 : gapWithPreviousCarForCat.Value.lapDifference;

                    // Gives the class car processed before this one this car's class front gap as
                    // its gap to the following car.
                    if (dicRefCarClassBestOAVirtual.ContainsKey(rankCat.Key))
                    {
                        var prevCarIdInClass = dicRefCarClassBestOAVirtual[rankCat.Key];
                        dicRankCarClassResult[prevCarIdInClass].rankResult.GapWithFollowingCar = rrCarForCat.GapWithFrontCar;
                        dicRankCarClassResult[prevCarIdInClass].rankResult.GapWithFollowingCarLaps = rrCarForCat.GapWithFrontCarLaps;
                    }

                    dicRankCarClassResult[currentResult.CarId] = (rrCarForCat, !isVirtualCenter);

                    // This car becomes the latest of its class for the next car of the same class.
                    dicRefCarClassBestOAVirtual[rankCat.Key] = vCarId;
                }

                // This car becomes the previous car for the next iteration.
                idCarOAVirtual = vCarId;
            }

            // At last, after all virtual refCar searches
            UpdateVirtualGapRec(context, dicRankResult, dicRankCarClassResult);
            UpdateCarClassRanking(dicRankResult, dicRankCarClassResult);
            UpdateVirtualGapAhead(context, dicRankResult, dicLstBestLaptimeByCarClass);
        }
        catch (Exception ex)
        {
            // Only the message is logged. An exception inside the rank loop leaves the later cars
            // unranked and skips the three update calls.
            Model.Logger.Error($"{this.GetType().Name}.FinalizeCalculation() : {ex.Message}");
        }
    }
}
