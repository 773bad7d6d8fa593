/*
 * Builds one lap row view model for a car in a session from the car, its lap time record and the
 * car's current calculation result. CreateLapTimeViewModel first picks the driver, either from the
 * lap record or from the car's first listed driver. It then picks a display color and converts
 * best, average, ideal, rank and gap values into TimeSpan fields before constructing the
 * LaptimeViewModel. Between BeginUpdate and EndUpdate it adds the tyre lap count and in/out times,
 * plus the lap's inter, loop, speed, speed-acc loop and extra section data as the flags allow.
 * When the lap record has no driver, the first positive driver id found in section data can
 * replace the car-level driver.
 */
#region using

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


using Atom.Core;
using Atom.Mvp;

using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;


using ObjCar = LorroRix.ObjectData.Car;
using ObjCalculationResult = LorroRix.Client.ObjectData.Calculation.CalculationResult;
using ObjDriver = LorroRix.ObjectData.Driver;
using ObjInterTime = LorroRix.ObjectData.InterTime;
using ObjLapCompleted = LorroRix.ObjectData.Calculation.LapCompleted;
using ObjLapTime = LorroRix.ObjectData.LapTime;
using ObjSpeedAc = LorroRix.ObjectData.SpeedAc;
using LorroRix.StaticData;

#endregion

namespace LorroRix.Client.ModelMetier.Service
{
    #region class ServiceTimes

    public partial class ServiceTimes : ServiceWithCustomColumnBase<LaptimeViewModel>, IServiceTimes
    {
        #region Private methods
        /// <summary>
        /// Returns null for an unknown car id, a null lap time or a safety car, so callers must
        /// handle a missing row. withSectionTimes gates four section sources (inter, loop,
        /// speed-acc loop, extra); withSpeeds gates only speed data. isUsed and isRetired go
        /// straight into the constructor.
        /// </summary>
        private LaptimeViewModel CreateLapTimeViewModel(long sessionId, long carId, ObjLapTime lapTime, bool isUsed, bool isRetired, bool withSectionTimes, bool withSpeeds)

        {
        ObjCar car;
            car = base.Mdl.CarManager.GetValue(carId);
            if (car == null || lapTime == null || car.IsSafetyCar)
            {
            return null;
            }

        
        int lapNumber=lapTime.LapNumber;
            long driverId = 0L;
        var driverName =  string.Empty;
            ObjDriver driver;
            var driverShortName = string.Empty;
            bool useSectionDriver;
            // Stays true only when the lap record carries no driver id; while true, section data
            // may later supply the driver for this row.
            useSectionDriver = true;
        
         string localColor;
            TimeType bestLaptimePowerMode;
            int rank, categoryRank;
            IEnumerable<ObjDriver> carDrivers;
            ObjCalculationResult calculationResult;


            ObjLapCompleted lapCompleted;
            IEnumerable<ObjInterTime> interTimes;
            IEnumerable<ObjSpeedAc> speedAcs;
            IEnumerable<ObjInterTime> loopTimes, speedAccLoopTimes, xtraSectionTimes;
            string displayColor;
        int nbPitStop;
        InOutInfo inOutInfo;
            long? lapDriverId; TimeSpan? laptime, bestLaptime, movingAverageLaptime, idealLaptime, gapWithFrontCar, categoryGapWithFirstCar, gapWithFollowingCar, gapWithFirstCar, categoryGapWithFrontCar, categoryGapWithFollowingCar; 

        
            // The driver id comes from the lap record even when DrvManager returns no driver; in
            // that case name and short name stay empty.
            if (lapTime != null && lapTime.DriverId.HasValue)
            {
                useSectionDriver = false;
                lapDriverId = lapTime.DriverId;
                driverId = lapDriverId.Value;
                driver = base.Mdl.DrvManager.GetDriver(driverId);
                if (driver != null)
                {
                    driverName = driver.Name;
                    driverShortName = driver.ShortName;
                }
            }
            else
            {
                // Fallback when the lap has no driver: the first driver listed for the car is
                // used, and the short name stays empty in this branch. An empty or null list
                // leaves driverId at 0.
                carDrivers = base.Mdl.SrvCarDriver.GetAllDrivers(car.Id);
                if (!carDrivers.IsNullOrEmpty<ObjDriver>())
                {
                    var firstDriver =  carDrivers.FirstOrDefault();
                    driverId = firstDriver.Id;
                    driverName = firstDriver.Name;
                }
            }
            // A non-empty local color registered for the car number takes precedence over
            // car.Color; GetDisplayCarColor then derives the shown color from that choice and the
            // category.
            localColor = base.Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber);
            var carColor = !string.IsNullOrEmpty(localColor) ? localColor : car.Color;
            displayColor =  base.Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, carColor, car.Category);
            // The pit stop count is always 0 here.
            nbPitStop = 0;
            // Only the first entry's value is kept; a null result from GetInOutInfosLapByLap
            // leaves inOutInfo null, which is still passed to SetInOutTime.
            inOutInfo = this.GetInOutInfosLapByLap(car.Id, sessionId, lapNumber, true, false, false)?.FirstOrDefault().Value;
            laptime = default(TimeSpan?);
            double? raceTime; raceTime =default(double?);
            long? passingTime; passingTime = default(long?);
            if (lapTime != null)
            {
                laptime = lapTime.Laptime.DoubleMsToTimeSpan();
                raceTime = lapTime.RaceTime;
                passingTime = lapTime.PassingTime;
            }

            bestLaptime = default(TimeSpan?); bestLaptimePowerMode = default(TimeType);
            movingAverageLaptime = default(TimeSpan?);
            idealLaptime =  default(TimeSpan?);
            rank = 0; gapWithFrontCar =  default(TimeSpan?); categoryGapWithFirstCar = default(TimeSpan?);
            gapWithFollowingCar = default(TimeSpan?);
            categoryRank=0;
            gapWithFirstCar = default(TimeSpan?);
            categoryGapWithFrontCar = default(TimeSpan?);
            categoryGapWithFollowingCar = default(TimeSpan?);
            int? tyreLapCount; tyreLapCount =default(int?);
            // Fetched by car id alone, so best, average and ideal laptimes, ranks and gaps are the
            // same for every lap row of this car. Only the tyre lap count below is looked up for
            // this specific lap.
            calculationResult = base.Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(car.Id);
        

            if (calculationResult != null)
            {
                if (calculationResult.LaptimeResult != null)
                {
                    bestLaptime = calculationResult.LaptimeResult.BestLaptime.DoubleMsToTimeSpan();
                    bestLaptimePowerMode = calculationResult.LaptimeResult.BestLaptimePowerMode;
                    movingAverageLaptime = calculationResult.LaptimeResult.MovingAverageLaptime.DoubleMsToTimeSpan();
                    idealLaptime = calculationResult.LaptimeResult.IdealLaptime.DoubleMsToTimeSpan();
                }

                if (calculationResult.RankResult != null)
                {
                    rank = calculationResult.RankResult.Rank;
                    TimeSpan? gap;
                    // A NaN or zero gap becomes null rather than a zero TimeSpan, so the row shows
                    // no value. Any other value, for example 1500, is converted with
                    // DoubleMsToTimeSpan. The following and first-car gaps use the same rule.
                    if (Double.IsNaN(calculationResult.RankResult.GapWithFrontCar) || calculationResult.RankResult.GapWithFrontCar == 0)
                    {
                        gap = default(TimeSpan?);
                    }
                    else
                    {
                        gap = calculationResult.RankResult.GapWithFrontCar.DoubleMsToTimeSpan();
                    }

                    gapWithFrontCar = gap;
                gap = default(TimeSpan?);
                if (Double.IsNaN(calculationResult.RankResult.GapWithFollowingCar) || calculationResult.RankResult.GapWithFollowingCar == 0)
                    {
                        gap = default(TimeSpan?);
                    }
                    else
                    {
                        gap =  calculationResult.RankResult.GapWithFollowingCar.DoubleMsToTimeSpan();
                    }

                    gapWithFollowingCar = gap;

                gap = default(TimeSpan?);
                if (Double.IsNaN(calculationResult.RankResult.GapWithFirstCar) || calculationResult.RankResult.GapWithFirstCar == 0)
                    {
                        gap = default(TimeSpan?);
                    }
                    else
                    {
                        gap =  calculationResult.RankResult.GapWithFirstCar.DoubleMsToTimeSpan();
                    }

                    gapWithFirstCar = gap;
                }
                if (calculationResult.RankCategoryResult != null)
                {
                    // Category rank and category gaps follow the same NaN-or-zero-to-null rule as
                    // the overall ones; a null RankCategoryResult leaves categoryRank at 0 and all
                    // category gaps null.
                    categoryRank = calculationResult.RankCategoryResult.Rank;
                    TimeSpan? gap;
                    if (Double.IsNaN(calculationResult.RankCategoryResult.GapWithFrontCar) ||
                        calculationResult.RankCategoryResult.GapWithFrontCar == 0)
                    {
                        gap = default(TimeSpan?);
                    }
                    else
                    {
                        gap = calculationResult.RankCategoryResult.GapWithFrontCar.DoubleMsToTimeSpan();
                    }

                    categoryGapWithFrontCar = gap;
                    gap = default(TimeSpan?);
                if (Double.IsNaN(calculationResult.RankCategoryResult.GapWithFollowingCar) ||
                        calculationResult.RankCategoryResult.GapWithFollowingCar == 0)
                    {
                        gap = default(TimeSpan?);
                    }
                    else
                    {
                        gap = calculationResult.RankCategoryResult.GapWithFollowingCar.DoubleMsToTimeSpan();
                    }

                    categoryGapWithFollowingCar = gap;

                    gap = default(TimeSpan?);
                if (Double.IsNaN(calculationResult.RankCategoryResult.GapWithFirstCar) ||
                        calculationResult.RankCategoryResult.GapWithFirstCar == 0)
                    {
                        gap = default(TimeSpan?);
                    }
                    else
                    {
                        gap = calculationResult.RankCategoryResult.GapWithFirstCar.DoubleMsToTimeSpan();
                    }

                    categoryGapWithFirstCar = gap;
                }

                if (!calculationResult.LapsCompleted.IsNullOrEmpty<ObjLapCompleted>())
                {
                    // Takes the first completed-lap entry whose number matches this lap; no match
                    // leaves tyreLapCount null.
                    lapCompleted = calculationResult.LapsCompleted.FirstOrDefault(x => x.LapNumber == lapNumber);
                    if (lapCompleted != null)
                    {
                        tyreLapCount = lapCompleted.TyreLapCount;
                    }
                }
            }

            // Arguments are positional, so their order must match the constructor exactly;
            // swapping two TimeSpan? gaps would compile and silently show wrong values.
            var laptimeViewModel = new LaptimeViewModel(sessionId, car.Id, car.CarNumber, car.PitPosition,
                isUsed, isRetired, car.TeamName, lapNumber, car.Category, car.TyreManufacturer, driverId, driverName, driverShortName, laptime, nbPitStop, bestLaptime, bestLaptimePowerMode,
                rank, gapWithFrontCar, gapWithFollowingCar, gapWithFirstCar,
                displayColor, raceTime, passingTime, movingAverageLaptime, idealLaptime, car.IsInMyTeam, car.IsEnemyToFollow, categoryRank, categoryGapWithFrontCar, categoryGapWithFollowingCar, categoryGapWithFirstCar,
                lapTime?.Comment);
        
            // Every setter call from here to EndUpdate runs inside this update bracket, and the
            // single return below comes after EndUpdate.
            laptimeViewModel.BeginUpdate();
            
            laptimeViewModel.TyreLapCount = tyreLapCount;
            laptimeViewModel.SetInOutTime(inOutInfo);
            long sectionDriverId = 0L;
            

            if (withSectionTimes)
            {
                // Inter times are fetched for the whole car and session, then filtered to this lap
                // number; a null source skips both the per-item setters and the calculation-result
                // call.
                interTimes = GetAllInterTimesByCarAndSession(car.Id, sessionId, true)?.Where(x => x.LapNumber == lapNumber);
                if (interTimes is not null)
                {
                    foreach (var interTime in interTimes)
                    {
                        // The first positive driver id wins across inter times, then loop times,
                        // then extra section times; later sources cannot overwrite it once
                        // sectionDriverId is non-zero.
                        if (useSectionDriver && sectionDriverId == 0 && interTime.DriverId > 0)
                        {
                            sectionDriverId = interTime.DriverId;
                        }

                        laptimeViewModel.InterTime.SetInterTime(interTime);
                    }
                    laptimeViewModel.InterTime.SetInterTimeCalculationResult(calculationResult);
                }
            }


            {
                // The nested braces only scope the blocks; the order inter, loop, speeds,
                // speed-acc loop, extra must be kept because it decides which source supplies
                // sectionDriverId.
                if (withSectionTimes)
                {
                    loopTimes = GetAllLoopTimesByCarAndSession(car.Id, sessionId, true)?.Where(x => x.LapNumber == lapNumber);
                   

                    if (loopTimes is not null)
                    {
                        foreach (var loopTime in loopTimes)
                        {
                            if (useSectionDriver && sectionDriverId == 0 && loopTime.DriverId > 0)
                            {
                                sectionDriverId = loopTime.DriverId;
                            }

                            laptimeViewModel.LoopTime.SetLoopTime(loopTime);
                        }

                        laptimeViewModel.LoopTime.SetLoopTimeCalculationResult(calculationResult);
                    }
                }

                {
                    if (withSpeeds)
                    {
                        // Speed data never supplies a section driver; it only fills the Speeds
                        // part of the row.
                        speedAcs = GetAllSpeedAcsByCarAndSession(car.Id, sessionId, true)?.Where(x => x.LapNumber == lapNumber);

                        if (speedAcs is not null)
                        {
                            foreach (var speedAc in speedAcs)
                            {
                                laptimeViewModel.Speeds.SetSpeedAc(speedAc);
                            }

                            laptimeViewModel.Speeds.SetSpeedAcCalculationResult(calculationResult);
                        }
                    }

                    {
                        if (withSectionTimes)
                        {
                            // Speed-acc loop times are set item by item with no calculation-result
                            // call and no driver pick, unlike the other loop and section sources.
                            speedAccLoopTimes = GetAllSpeedAccLoopTimesByCarAndSession(car.Id, sessionId, true)?.Where(x => x.LapNumber == lapNumber);


                            if (speedAccLoopTimes is not null)
                            {
                                foreach (var speedAccLoopTime in speedAccLoopTimes)
                                {
                                    laptimeViewModel.SpeedAccLoopTimes.SetLoopTime(speedAccLoopTime);
                                }
                            }
                        }

                        {
                            if (withSectionTimes)
                            {
                                // Extra section times reuse the inter-time setters on the
                                // XtraSectionTime part, and are the last source that can supply a
                                // section driver.
                                xtraSectionTimes = GetAllXtraSectionTimesByCarAndSession(car.Id, sessionId, true)?.Where(x => x.LapNumber == lapNumber);


                                if (xtraSectionTimes is not null)
                                {
                                    foreach (var xtraSectionTime in xtraSectionTimes)
                                    {
                                        if (useSectionDriver && sectionDriverId == 0 && xtraSectionTime.DriverId > 0)
                                        {
                                            sectionDriverId = xtraSectionTime.DriverId;
                                        }

                                        laptimeViewModel.XtraSectionTime.SetInterTime(xtraSectionTime);
                                    }

                                    laptimeViewModel.XtraSectionTime.SetInterTimeCalculationResult(calculationResult);
                                }
                            }

                            // The row's driver is replaced only when the lap record had no driver
                            // and a section driver differs from the current one. For example, a
                            // car-level fallback driver 12 and a first inter time with DriverId 17
                            // leads to SetDriver with 17. A section id of 12, or no positive
                            // section id, leaves the driver unchanged.
                            if (useSectionDriver && sectionDriverId > 0 && sectionDriverId != laptimeViewModel.DriverId)
                            {
                                SetDriver(laptimeViewModel, sectionDriverId);
                            }

                            // Track status is updated after every field and section has been
                            // filled, just before the update bracket closes.
                            UpdateTrackStatus(laptimeViewModel);
                            laptimeViewModel.EndUpdate();
                        return laptimeViewModel;
                        }
                    }

                }
            }

        
        }
        #endregion
    }

    #endregion
}
