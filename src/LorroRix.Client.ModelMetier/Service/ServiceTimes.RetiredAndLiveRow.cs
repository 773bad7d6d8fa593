/*
 * Marks or unmarks cars as retired in the current session and builds the per-car lap-time row for
 * the latest lap. SetCarRetired reads each car's laps, intermediates, speeds and in/out info to
 * find its last lap number. It clears any earlier retired flag, puts the flag on the latest lap
 * (or on a placeholder lap when the car has almost no laps) and sends the changed laps through
 * AskSetLapTimes. CreateLaptimeViewModel reads the same kinds of data plus loop and extra section
 * times, calculation results and driver data for one car, and fills a LaptimeViewModel from them.
 * Both use the session id that SrvContextSelector reports at the time of the call, and
 * AskAllInOutTimes only sends a request message for in/out times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Atom.Core;
using Atom.Mvp;
using NLog;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using MSG = LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service
{
    //------------------------------------------------------------------------
    public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
    {

        //--------------------------------------------------------------------
        public void SetCarRetired(bool value, IEnumerable<long> carIds)
        {
            // The try wraps the whole loop, so an exception for one car is logged as a warning and
            // the cars after it in carIds are not processed. Each car is handled on its own, and
            // AskSetLapTimes is called once for each car that has something to save.
            try
            {
                foreach (var carId in carIds)
                {
                    LapTime lapTimeDummy = null;
                    int lastLapNumber = 1;
                    long currentSessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
                    var laps = this.GetAllLapTimesByCarAndSession(carId, currentSessionId);
                    var inters = this.GetAllInterTimesByCarAndSession(carId, currentSessionId);
                    var speeds = this.GetAllSpeedAcsByCarAndSession(carId, currentSessionId);
                    var inoutInfosLapByLap = this.GetInOutInfosLapByLap(carId, currentSessionId);
                    // lastLapNumber is the highest lap number seen in any source, with a floor of
                    // 1. For example, intermediates up to lap 7, speeds up to lap 8, laps up to
                    // lap 6 and an in/out last key of 8 give 8. With no laps, intermediates or
                    // speeds at all it stays 1, even if in/out info exists.
                    if (laps.IsNullOrEmpty() && inters.IsNullOrEmpty() && speeds.IsNullOrEmpty())
                    {
                        lastLapNumber = 1;
                    }
                    else
                    {
                        var interDummy = inters?.OrderByDescending(x => x.LapNumber).FirstOrDefault();
                        var speedDummy = speeds?.OrderByDescending(x => x.LapNumber).FirstOrDefault();
                        var lapDummy = laps?.OrderByDescending(x => x.LapNumber).ToArray()?.FirstOrDefault();
                        var inoutDummy = inoutInfosLapByLap?.LastOrDefault();
                        lastLapNumber = Math.Max(Math.Max(Math.Max(interDummy?.LapNumber ?? 0, speedDummy?.LapNumber ?? 0), lapDummy?.LapNumber ?? 0), inoutDummy?.Key ?? 0);
                        if (lastLapNumber < 1)
                            lastLapNumber = 1;
                    }
                    var lapsByCar = this.GetAllLapTimesByCarAndSession(carId, currentSessionId);

                    // lapTimeDummy is only ever assigned inside the value branches, so when value
                    // is false it stays null and the call only clears existing retired flags.
                    if (value)
                    {
                        // In this case a placeholder lap at lastLapNumber, timed at the current
                        // race time filter, is built to carry the flag.
                        if (lapsByCar.IsNullOrEmpty() || (lapsByCar.Count() == 1 && lastLapNumber == 1))   //le premier tour ne correspond pas a 1,
                        {
                            var raceTime = this.Mdl.SrvRaceTime.CurrentRaceTimeFilter;
                            var passingTime = this.Mdl.SrvRaceTime.ConvertRaceTimeToPassingTime(currentSessionId, raceTime);
                            long id = 0;
                            var lapDummy = lapsByCar?.FirstOrDefault();
                            if (false == (lapDummy is null))
                            {
                                // A lone lap 1 with a zero lap time lends its Id to the
                                // placeholder, so the saved record refers to that lap; otherwise
                                // Id stays 0.
                                if (lapDummy.LapNumber == 1 && lapDummy.Laptime == 0)
                                {
                                    id = lapDummy.Id;
                                }
                            }
                            // Without a positive race time and passing time there is nothing to
                            // mark the car with, so this car is skipped and the remaining cars in
                            // carIds are still handled.
                            if(passingTime > 0 && raceTime > 0 )
                                lapTimeDummy = new LapTime() { Id = id, CarId = carId, SessionId = currentSessionId, LapNumber = lastLapNumber
                                                               , LapType = LapType.Normal, TimeType = TimeType.FL, IsUsed = false
                                                               , RaceTime = raceTime, PassingTime = passingTime, Laptime = 0, IsRetired = value };
                            else
                                continue;
                        }
                    }

                    // This list collects every lap record to send for this car: copies of
                    // previously retired laps with the flag and IsRetiredLapNumber cleared, plus
                    // the lap chosen to carry the new flag.
                    List<LapTime> lstLapTimesToSave = new List<LapTime>();
                    if (false == (lapsByCar is null))
                    {
                        foreach (LapTime lap in lapsByCar)
                        {
                            if (value)
                            {
                                // Any earlier retired mark is cleared, so the new mark is not
                                // added alongside an old one. The change is made on the object
                                // returned by CreateWritableCopy, not on lap.
                                if (lap.IsRetired)
                                {
                                    LapTime temp = lap.CreateWritableCopy<LapTime>();
                                    temp.IsRetired = false;
                                    temp.IsRetiredLapNumber = 0;
                                    lstLapTimesToSave.Add(temp);
                                }

                                // This keeps the lap with the highest LapNumber, and on equal
                                // numbers the one whose TimeType is at least the current pick's,
                                // so a later entry of equal TimeType wins. A placeholder built
                                // above is replaced by a real lap with a higher number, or with
                                // the same number and a TimeType not below FL.
                                if (lapTimeDummy is null || lapTimeDummy.LapNumber < lap.LapNumber || (lapTimeDummy.LapNumber == lap.LapNumber && lapTimeDummy.TimeType <= lap.TimeType))
                                {
                                    lapTimeDummy = lap;
                                }
                            }
                            else
                            {
                                if (lap.IsRetired)
                                {
                                    LapTime temp = lap.CreateWritableCopy<LapTime>();
                                    temp.IsRetired = false;
                                    temp.IsRetiredLapNumber = 0;
                                    lstLapTimesToSave.Add(temp);
                                }
                            }
                        }
                    }
                    // With nothing to flag and nothing to clear, the car is skipped without
                    // sending a request.
                    if (lapTimeDummy is null && lstLapTimesToSave.IsNullOrEmpty())
                    {
                        continue;
                    }

                    if (lapTimeDummy is not null)
                    {
                        // If the chosen lap was itself retired, its cleared copy is already in the
                        // list and matches on LapNumber and LapType. That same copy is flagged
                        // again instead of adding a second record for the lap.
                        var laptime = lstLapTimesToSave.FirstOrDefault(x => x.LapNumber == lapTimeDummy.LapNumber && x.LapType == lapTimeDummy.LapType);
                        if (laptime is not null)
                        {
                            laptime.IsRetired = value;
                            // IsRetiredLapNumber is one past the last lap seen, so a car whose
                            // last lap is 12 gets 13. CreateLaptimeViewModel treats the row as
                            // retired only when its computed lap number equals this value.
                            laptime.IsRetiredLapNumber = (value ? lastLapNumber + 1 : 0);
                        }
                        else
                        {
                            // The chosen lap has no copy in the list yet, so a copy carries the
                            // flag, and lapTimeDummy itself is not modified.
                            var laptime2 = lapTimeDummy.CreateWritableCopy<LapTime>();
                            laptime2.IsRetired = value;
                            laptime2.IsRetiredLapNumber = (value ? lastLapNumber + 1 : 0); ;
                            lstLapTimesToSave.Add(laptime2);
                        }
                    }


                    // One request per car carries all of that car's changed laps.
                    this.AskSetLapTimes(lstLapTimesToSave);
                }
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ".SetCarRetired: " + ex.Message);
            }
        }

        //--------------------------------------------------------------------
        public LaptimeViewModel CreateLaptimeViewModel(Car car, Dispatcher dispatcher = default(Dispatcher))
        {
            var currentSessionId = this.Mdl.SrvContextSelector.CurrentSessionId;
            var sessionType = this.Mdl.SessionManager?.GetValue(currentSessionId)?.SessionType ?? SessionType.Not_Defined;
            var lapTimes = this.GetAllLapTimesByCarAndSession(car.Id, currentSessionId, true);
            var inters = this.GetAllInterTimesByCarAndSession(car.Id, currentSessionId, true);
            var loops = this.GetAllLoopTimesByCarAndSession(car.Id, currentSessionId, true);
            var speeds = this.GetAllSpeedAcsByCarAndSession(car.Id, currentSessionId, true);
            var xtraInters = this.GetAllXtraSectionTimesByCarAndSession(car.Id, currentSessionId, true);

            var inoutInfosLapByLap = this.GetInOutInfosLapByLap(car.Id, currentSessionId, -1, true);

            // Only lap times, intermediates and speeds decide whether a row exists: loop, extra
            // section or in/out data alone still give null.
            if (lapTimes.IsNullOrEmpty() && inters.IsNullOrEmpty() && speeds.IsNullOrEmpty())
            {
                return null;
            }

            int lastLapInter = (inters.IsNullOrEmpty() ? 0 : inters.Max(x => x.LapNumber));
            int lastLapSpeed = (speeds.IsNullOrEmpty() ? 0 : speeds.Max(x => x.LapNumber));
            int lastLoopSpeed = (loops.IsNullOrEmpty() ? 0 : loops.Max(x => x.LapNumber));
            var lastLapTime = lapTimes?.OrderByDescending(x => x.LapNumber)?.ToArray()?.FirstOrDefault();
            var lastLap = inoutInfosLapByLap?.LastOrDefault();

            // The row's lap number is the highest lap seen in any source. For example,
            // intermediates up to 9, speeds up to 9, loops up to 10, a last lap time at 9 and an
            // in/out last key of 9 give 10, so lastLapTime may lag behind lapNumber.
            var lapNumberArray = new int[] { lastLapInter, lastLapSpeed, lastLoopSpeed, lastLapTime?.LapNumber ?? 0, lastLap?.Key ?? 0 };
            int lapNumber = lapNumberArray.Max();

            // This is true only when the latest lap time is marked retired and lapNumber equals
            // its IsRetiredLapNumber. A car retired after lap 12 stores 13, so the flag shows
            // while the highest lap seen is 13, not while it is still 12 and not once it passes
            // 13.
            bool isRetiredLapNumber = false;
            if (lastLapTime is not null)
            {
                if (lastLapTime.IsRetired)
                {
                    if (lastLapTime.IsRetiredLapNumber == lapNumber)
                    {
                        isRetiredLapNumber = true;
                    }
                }
            }
            // The comment is taken only from a Normal lap at the row's lap number; if another
            // source is ahead of the last lap time, the row has no comment.
            string comment = (lastLapTime?.LapNumber == lapNumber && lastLapTime?.LapType == LapType.Normal ? lastLapTime?.Comment : null);

            long driverId = 0;
            if (lastLapTime is not null)
            {
                if (lastLapTime.DriverId is not null)
                {
                    if (lastLapTime.DriverId > 0)
                        driverId = (long)lastLapTime.DriverId;
                }
            }
            
            // The driver is found in this order: a positive DriverId on the latest lap time, then
            // the I1 intermediate at the row's lap, then the L1 loop time at that lap. An I1
            // intermediate with DriverId 0 stops the search before loops, and the car's first
            // listed driver is used below instead.
            if (driverId <= 0)
            {
                var interDummy = GetInterTimesByCarSessionLapNumber(car.Id, currentSessionId, lapNumber)?.FirstOrDefault(x => x.TimeType == TimeType.I1);
                if(interDummy != null)
                {
                    driverId = interDummy.DriverId;
                }
                else
                {
                    var loopDummy = GetLoopTimesByCarSessionLapNumber(car.Id, currentSessionId, lapNumber)?.FirstOrDefault(x => x.TimeType == TimeType.L1);
                    if(loopDummy != null)
                    {
                        driverId = loopDummy.DriverId;
                    }
                }
            }



            string sDriverName = String.Empty;
            string sDriverShortName = String.Empty;
            if (driverId > 0)
            {
                var driver = this.Mdl.SrvCarDriver.DriverMng.GetDriver(driverId);
                if (false == (driver is null))
                {
                    sDriverName = driver.Name;
                    sDriverShortName = driver.ShortName;
                }
            }
            else
            {
                // When no driver id was found, the first entry of the car's driver list supplies
                // the id and names. If that list is empty, the names stay empty and driverId keeps
                // its non-positive value.
                var lstDrivers = this.Mdl.SrvCarDriver.GetAllDrivers(car.Id);
                if (false == lstDrivers.IsNullOrEmpty())
                {
                    var drv1 = lstDrivers.FirstOrDefault();
                    driverId = drv1.Id;
                    sDriverName = drv1.Name;
                    sDriverShortName = drv1.ShortName;
                }
            }
            string driverColor = this.Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);
            // A non-empty local colour for the car number takes the place of car.Color as input to
            // GetDisplayCarColor.
            string displayColor = this.Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, (false == string.IsNullOrEmpty(driverColor) ? driverColor : car.Color), car.Category);
            var inoutInfo = lastLap?.Value;

            TimeSpan? laptime = null;
            double? racetime = null;
            long? passingTime = null;
            bool isUsed = false;
            // Lap time, race time, passing time and IsUsed come from the latest lap time record
            // and stay null or false without one, even when lapNumber is higher than that record's
            // lap.
            if (lastLapTime is not null)
            {
                laptime = lastLapTime.Laptime.DoubleMsToTimeSpan();
                racetime = lastLapTime.RaceTime;
                passingTime = lastLapTime.PassingTime;
                isUsed = lastLapTime.IsUsed;
            }


            TimeSpan? bestLaptime = null;
            TimeType bestLappowerMode = TimeType.Not_Defined;
            TimeSpan? movinLaptime = null;
            TimeSpan? idealLaptime = null;

            int rank = 0;
            TimeSpan? diff = null;
            TimeSpan? diffFollowingCar = null;
            TimeSpan? gap = null;
            string formatedDiff = null;
            string formatedDiffFollowingCar = null;
            string formatedGap = null;

            int rankCat = 0;
            TimeSpan? diffCat = null;
            TimeSpan? diffFollowCatCar = null;
            TimeSpan? gapCat = null;
            string formatedDiffCat = null;
            string formatedDiffFollowCatCar = null;
            string formatedGapCat = null;

            // Without a calculation result, the best, moving-average and ideal times, ranks and
            // gaps stay null or 0, and the formatted gap strings stay null.
            var calculResult = this.Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(car.Id);
            if (calculResult is not null)
            {
                if (calculResult?.LaptimeResult is not null)
                {
                    bestLaptime = calculResult.LaptimeResult.BestLaptime.DoubleMsToTimeSpan();
                    bestLappowerMode = calculResult.LaptimeResult.BestLaptimePowerMode;
                    movinLaptime = calculResult.LaptimeResult.MovingAverageLaptime.DoubleMsToTimeSpan();
                    idealLaptime = calculResult.LaptimeResult.IdealLaptime.DoubleMsToTimeSpan();
                }

                // This reference lap time is passed to every FormatGap call, scaled by 1000 and by
                // the configured GapLapsCoef. It is computed even when no rank result exists.
                var laptimeRef = (this.Mdl.SrvRaceParameters.CarLaptimeRef(car.Id) * 1000 * this.Mdl.ConfigMng.GapLapsCoef);
                if (calculResult?.RankResult is not null)
                {
                    var rankRes = calculResult.RankResult;
                    rank = rankRes.Rank;
                    // A gap of NaN or exactly 0 becomes null instead of a zero TimeSpan, and
                    // FormatGap receives that null together with the gap in laps.
                    diff = (double.IsNaN(calculResult.RankResult.GapWithFrontCar) || calculResult.RankResult.GapWithFrontCar == 0 ? (TimeSpan?)null : calculResult.RankResult.GapWithFrontCar.DoubleMsToTimeSpan());
                    diffFollowingCar = (double.IsNaN(calculResult.RankResult.GapWithFollowingCar) || calculResult.RankResult.GapWithFollowingCar == 0 ? (TimeSpan?)null : calculResult.RankResult.GapWithFollowingCar.DoubleMsToTimeSpan());
                    gap = (double.IsNaN(calculResult.RankResult.GapWithFirstCar) || calculResult.RankResult.GapWithFirstCar == 0 ? (TimeSpan?)null : calculResult.RankResult.GapWithFirstCar.DoubleMsToTimeSpan());

                    formatedDiff = FormatGap(sessionType, diff, rankRes.GapWithFrontCarLaps, laptimeRef);
                    formatedDiffFollowingCar = FormatGap(sessionType, diffFollowingCar, rankRes.GapWithFollowingCarLaps, laptimeRef);
                    formatedGap = FormatGap(sessionType, gap, rankRes.GapWithFirstCarLaps, laptimeRef);


                }

                // The same conversion and formatting are applied here, against the car's category
                // instead of the whole field.
                if (calculResult.RankCategoryResult is not null)
                {
                    var rankCategoryRes = calculResult.RankCategoryResult;
                    rankCat = rankCategoryRes.Rank;
                    diffCat = (double.IsNaN(calculResult.RankCategoryResult.GapWithFrontCar) || calculResult.RankCategoryResult.GapWithFrontCar == 0 ? (TimeSpan?)null : calculResult.RankCategoryResult.GapWithFrontCar.DoubleMsToTimeSpan());
                    diffFollowCatCar = (double.IsNaN(calculResult.RankCategoryResult.GapWithFollowingCar) || calculResult.RankCategoryResult.GapWithFollowingCar == 0 ? (TimeSpan?)null : calculResult.RankCategoryResult.GapWithFollowingCar.DoubleMsToTimeSpan());
                    gapCat = (double.IsNaN(calculResult.RankCategoryResult.GapWithFirstCar) || calculResult.RankCategoryResult.GapWithFirstCar == 0 ? (TimeSpan?)null : calculResult.RankCategoryResult.GapWithFirstCar.DoubleMsToTimeSpan());

                    formatedDiffCat = FormatGap(sessionType, diffCat, rankCategoryRes.GapWithFrontCarLaps, laptimeRef);
                    formatedDiffFollowCatCar = FormatGap(sessionType, diffFollowCatCar, rankCategoryRes.GapWithFollowingCarLaps, laptimeRef);
                    formatedGapCat = FormatGap(sessionType, gapCat, rankCategoryRes.GapWithFirstCarLaps, laptimeRef);

                }
            }

            var laptimeViewModel = new LaptimeViewModel(currentSessionId, car.Id, car.CarNumber, car.PitPosition, isUsed, isRetiredLapNumber, car.TeamName, lapNumber, car.Category, car.TyreManufacturer, driverId, sDriverName, sDriverShortName
                                                       , laptime, inoutInfo?.NbPitStop??0, bestLaptime, bestLappowerMode, rank, diff, diffFollowingCar, gap, displayColor, racetime, passingTime
                                                       , movinLaptime, idealLaptime, car.IsInMyTeam, car.IsEnemyToFollow, rankCat, diffCat, diffFollowCatCar, gapCat, comment);
            // Async mode and the caller's dispatcher are set before BeginUpdate. Every assignment
            // that follows, including the formatted gaps that the constructor does not take, falls
            // between BeginUpdate and EndUpdate.
            laptimeViewModel.UseAsyncMode = true;
            laptimeViewModel.SyncContext = dispatcher;
            laptimeViewModel.BeginUpdate();

            laptimeViewModel.FormatedDiff = formatedDiff;
            laptimeViewModel.FormatedDiffFollowingCar = formatedDiffFollowingCar;
            laptimeViewModel.FormatedGap = formatedGap;

            laptimeViewModel.FormatedClassDiff = formatedDiffCat;
            laptimeViewModel.FormatedClassDiffFollowingCar = formatedDiffFollowCatCar;
            laptimeViewModel.FormatedClassGap = formatedGapCat;

            laptimeViewModel.SetInOutTime(inoutInfo);

            // Each Where is deferred and reads laptimeViewModel.LapNumber while it is being
            // enumerated, so when LapNumber rises inside a loop, later entries are filtered
            // against the new value. An entry from a higher lap moves the row to that lap and
            // calls ResetInterAndSpeedByLapNumber before it is applied.
            var lstInter = inters?.Where(x => x.LapNumber >= laptimeViewModel.LapNumber);
            if (false == (lstInter is null))
            {
                foreach (var inter in lstInter)
                {
                    if (inter.LapNumber > laptimeViewModel.LapNumber)
                    {
                        laptimeViewModel.LapNumber = inter.LapNumber;
                        laptimeViewModel.ResetInterAndSpeedByLapNumber();
                    }
                    laptimeViewModel.InterTime.SetInterTime(inter);
                }
            }

            var lstLoop = loops?.Where(x => x.LapNumber >= laptimeViewModel.LapNumber);
            if (false == (lstLoop is null))
            {
                foreach (var inter in lstLoop)
                {
                    if (inter.LapNumber > laptimeViewModel.LapNumber)
                    {
                        laptimeViewModel.LapNumber = inter.LapNumber;
                        laptimeViewModel.ResetInterAndSpeedByLapNumber();
                    }
                    laptimeViewModel.LoopTime?.SetLoopTime(inter);
                }
            }

            var lstSpeed = speeds?.Where(x => x.LapNumber >= laptimeViewModel.LapNumber);
            if (false == (lstSpeed is null))
            {
                foreach (var speed in lstSpeed)
                {
                    if (speed.LapNumber > laptimeViewModel.LapNumber)
                    {
                        laptimeViewModel.LapNumber = speed.LapNumber;
                        laptimeViewModel.ResetInterAndSpeedByLapNumber();
                    }
                    laptimeViewModel.Speeds.SetSpeedAc(speed);
                }
            }

            // Combined speed, acceleration and loop entries reset only their own block on a higher
            // lap and do not change LapNumber.
            var lstLap = this.GetAllSpeedAccLoopTimesByCarAndSession(car.Id, currentSessionId, true)?.Where(x => x.LapNumber >= laptimeViewModel.LapNumber);
            if (false == (lstLap is null))
            {
                foreach (var inter in lstLap)
                {
                    if (inter.LapNumber > laptimeViewModel.LapNumber)
                    {
                        laptimeViewModel.ResetSpeedAccLoopTime();
                    }
                    laptimeViewModel.SpeedAccLoopTimes.SetLoopTime(inter);
                }
            }

            // Extra section times were not part of the lapNumber maximum above, unlike
            // intermediates, loops and speeds.
            var lstXtraInter = xtraInters?.Where(x => x.LapNumber >= laptimeViewModel.LapNumber);
            if (false == (lstXtraInter is null))
            {
                foreach (var inter in lstXtraInter)
                {
                    if (inter.LapNumber > laptimeViewModel.LapNumber)
                    {
                        laptimeViewModel.LapNumber = inter.LapNumber;
                        laptimeViewModel.ResetInterAndSpeedByLapNumber();
                    }
                    laptimeViewModel.XtraSectionTime?.SetInterTime(inter);
                }
            }

            // Calculation results are applied after all per-lap entries, and calculResult may be
            // null at this point.
            laptimeViewModel.InterTime.SetInterTimeCalculationResult(calculResult);
            laptimeViewModel.LoopTime.SetLoopTimeCalculationResult(calculResult);
            laptimeViewModel.Speeds.SetSpeedAcCalculationResult(calculResult);
            laptimeViewModel.XtraSectionTime.SetInterTimeCalculationResult(calculResult);

            laptimeViewModel.EndUpdate();
            return laptimeViewModel;
        }

        //------------------------------------------------------------------------
        public void AskAllInOutTimes(long id, bool isSessionId)
        {
            try
            {
                // This only sends the request: id and isSessionId are passed as given, the method
                // returns nothing, and failures are logged as warnings rather than thrown.
                Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllInOutTimes(new WcfMsgGetAllInOutTimes.Arguments(id, isSessionId)));
            }
            catch (Exception ex)
            {
                ((MvpObject)Mdl).Logger.Warn(ex);
            }
        }

    }
}
