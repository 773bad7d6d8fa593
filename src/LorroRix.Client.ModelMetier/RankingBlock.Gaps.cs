using LorroRix.ObjectData;
using LorroRix.StaticData;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ModelMetier.CalculationEngine;

/// <summary>
/// One car's place in the ranking: LastLaptimeId holds its progress key (laps plus the fraction of
/// the current lap reached), the distance the gap details carry.
/// </summary>
internal sealed record TimingRecord(long CarId, double LastLaptimeId, double RaceTime, int LapCount, TimeType LastTimeType,
    long DriverId, string CarClass, double? LastInRaceTimeOrNull, double? LastOutRaceTime)
{
    public double LastInRaceTime => LastInRaceTimeOrNull ?? 0;

    /// <summary>In the box: its last pit entry is not followed by a pit exit.</summary>
    public bool IsInBox => LastInRaceTimeOrNull.HasValue && !(LastOutRaceTime > LastInRaceTimeOrNull);
}

/// <summary>
/// Gap calculation of the ranking blocs: gaps are measured at the last timing point two cars have
/// both passed in their current laps (the lap line first).
/// </summary>
internal sealed partial class RankingBlock
{
    /// <summary>
    /// The car's timing points of its running lap up to raceTime, by race time: the lap line that
    /// ended lap lapCount, then the intermediates and loops passed since.
    /// </summary>
    private KeyValuePair<double, TimeType>[] GetCorrectMinInterTimeArray(long sessionId, long carId, int lapCount, double raceTime)
    {
        var points = new List<KeyValuePair<double, TimeType>>();
        LapTime lapLine = lapCount > 0 ? Model.LapTimeManager.GetAllLapTimeByCarSessionLapNumber(carId, sessionId, lapCount) : null;
        if (lapLine != null)
        {
            points.Add(new(lapLine.RaceTime, TimeType.Not_Defined));
        }
        foreach (var inter in Model.InterManager.GetAllInterTimesByCarSessionAndLapNumber(carId, sessionId, lapCount + 1) ?? [])
        {
            if (inter.TimeType <= TimeType.L49 && inter.RaceTime <= raceTime && (lapLine == null || inter.RaceTime > lapLine.RaceTime))
            {
                points.Add(new(inter.RaceTime, inter.TimeType));
            }
        }
        return points.OrderBy(p => p.Key).ToArray();
    }

    /// <summary>
    /// Gap of car to refCar (ahead): (car's race time at the common point, refCar's race time there,
    /// gap at that point, gap brought back to the same lap with lapTime per lap of difference,
    /// full laps between the two). Example: ref 1 lap ahead passed I2 at 200000, car passed I2 at
    /// 195000 with a 90000 lap: gap 85000.
    /// </summary>
    private Result<(double firstCarTimeID, double calculatedTimeID, double cumulatedTime, double selectedCarTime, int lapDifference)> CalculateGap(
        double lapTime, TimingRecord refCar, KeyValuePair<double, TimeType>[] refPoints, TimingRecord car, KeyValuePair<double, TimeType>[] carPoints)
    {
        if (refCar == null || car == null || refPoints.IsNullOrEmpty() || carPoints.IsNullOrEmpty())
        {
            return Result.Fail<(double, double, double, double, int)>("No timing point");
        }

        for (int i = carPoints.Length - 1; i >= 0; i--)
        {
            foreach (var refPoint in refPoints)
            {
                if (refPoint.Value == carPoints[i].Value)
                {
                    double gapAtPoint = carPoints[i].Key - refPoint.Key;
                    int lapsInRace = refCar.LapCount - car.LapCount;
                    int fullLaps = (int)System.Math.Floor(refCar.LastLaptimeId - car.LastLaptimeId);
                    return Result.Ok((carPoints[i].Key, refPoint.Key, gapAtPoint, gapAtPoint + lapsInRace * lapTime, System.Math.Max(fullLaps, 0)));
                }
            }
        }
        return Result.Fail<(double, double, double, double, int)>("No common timing point");
    }

    /// <summary>
    /// Stores the overall rank results (with their gaps to the virtual reference car) in the
    /// per-car results.
    /// </summary>
    private void UpdateVirtualGapRec(CalculationContext context, Dictionary<long, (RankResult rankResult, bool isVirtualCenter)> rankResults,
        Dictionary<long, (RankResult rankResult, bool isVirtualCenter)> classRankResults)
    {
        foreach (var rank in rankResults)
        {
            Model.CalculByCarResultManager.UpdateRankResultProperty(rank.Key, rank.Value.rankResult);
        }
    }

    /// <summary>
    /// Stores the class rank results of the cars whose stored result was ranked.
    /// </summary>
    private void UpdateCarClassRanking(Dictionary<long, (RankResult rankResult, bool isVirtualCenter)> rankResults,
        Dictionary<long, (RankResult rankResult, bool isVirtualCenter)> classRankResults)
    {
        foreach (var rank in classRankResults.Where(r => r.Value.isVirtualCenter))
        {
            Model.CalculByCarResultManager.UpdateRankCategoryResultProperty(rank.Key, rank.Value.rankResult);
        }
    }

    /// <summary>
    /// In each class, a car whose gap to the class car ahead could not be measured gets it from
    /// their two gaps to the virtual reference car, when both are valid.
    /// </summary>
    private void UpdateVirtualGapAhead(CalculationContext context, Dictionary<long, (RankResult rankResult, bool isVirtualCenter)> rankResults,
        Dictionary<string, SortedList<int, TimingRecord>> classes)
    {
        foreach (var cls in classes.Values)
        {
            for (int i = 1; i < cls.Count; i++)
            {
                long carId = cls.Values[i].CarId;
                var ahead = rankResults.GetValueOrDefault(cls.Values[i - 1].CarId).rankResult?.GapCalculationDetails;
                var own = rankResults.GetValueOrDefault(carId).rankResult?.GapCalculationDetails;
                var classRank = Model.CalculByCarResultManager.GetCalculationResult(carId)?.CreateWritableRankCategoryResultCopy();
                if (classRank != null && double.IsNaN(classRank.GapWithFrontCar) && ahead is { IsValid: true } && own is { IsValid: true })
                {
                    classRank.GapWithFrontCar = own.GapTotalWithRefCar - ahead.GapTotalWithRefCar;
                    Model.CalculByCarResultManager.UpdateRankCategoryResultProperty(carId, classRank);
                }
            }
        }
    }
}
