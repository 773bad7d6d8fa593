/*
 * Derives each car's automatic pit and stint values from its recorded laps and writes them to the
 * car's Var. Net pit times within a fixed window are split by one-dimensional two-means clustering
 * into a lower refuel group and a higher tyre group. Stint lap counts turn refuel stops into a
 * refuel time per lap, which is subtracted from tyre stops to give the tyre change time. The
 * shortest tyre stop then cuts the laps into tyre stints, whose lap-time slopes are stored as
 * degradation.
 */
using NLog;
using LorroRix.StrategyEngine.Core;
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.Zenvetor;

internal static class StintAnalysor
{
    #region Constant

    /// <summary>
    /// Net pit times outside MinPitTime to MaxPitTime are ignored; the two quantiles place the
    /// starting cluster centres.
    /// </summary>
    private const double MaxPitTime = 70.0;
    private const double MinPitTime = 30.0;
    private const double FuelQuantile = 0.25;
    private const double TyresQuantile = 0.75;

    #endregion

    #region Public

    public static void Analyse(IEnumerable<ContextCar> carsCtx, ContextGlobal globalCtx)
    {
        foreach (var carCtx in carsCtx)
        {
            AnalyseStints(carCtx, globalCtx);
        }
    }

    #endregion

    #region Core

    private static void AnalyseStints(ContextCar carCtx, ContextGlobal globalCtx)
    {
        var pitTime = GetPitTime(carCtx, globalCtx);

        if (pitTime.Count() > 1)
        {
            var model = K_Means(pitTime);
            var lapStints = GetStintsLapsCount(carCtx);

            var fuelPitTime = model["PitFuel"];
            var tyresPitTime = model["PitTyres"];

            var tankTime = GetRefuelTime(lapStints, fuelPitTime);
            // A non-positive result, such as the -1 returned when no refuel stop matches a stint,
            // falls back to the reference fuel pit stop.
            carCtx.Var.RefuelTime = tankTime > 0 ? tankTime : carCtx.Param.FuelPitStopRef;
            carCtx.Var.TyresChangeTimeAuto = GetTyreChangeTime(carCtx, lapStints, tyresPitTime, carCtx.Var.RefuelTime);

            // The shortest stop in the tyre cluster becomes the threshold: any stop at least that
            // long counts as a tyre change.
            var tyresStints = GetStintsPerTyresStints(carCtx, globalCtx, tyresPitTime.Values.ToList().Min());


            carCtx.Var.FuelStintLapCountAuto = lapStints.Any() ? DriverAnalysor.GetMaxFreq(lapStints.Values.ToList()) : carCtx.Param.FuelStintLapCountRef;
            carCtx.Var.TyresStintsCountAuto = DriverAnalysor.GetMaxFreq(tyresStints.Values.ToList());
            // Example: 20 laps per stint at 2 per lap gives a fuel stop of 40; adding a tyre
            // change of 20 makes the tyre stop 60.
            carCtx.Var.FuelPitStopAuto = carCtx.Var.RefuelTime > 0 ? carCtx.Var.FuelStintLapCountAuto * carCtx.Var.RefuelTime : carCtx.Param.FuelPitStopRef;
            carCtx.Var.TyresPitStopAuto = carCtx.Var.RefuelTime > 0 && carCtx.Var.TyresChangeTimeAuto > 0 ? carCtx.Var.FuelStintLapCountAuto * carCtx.Var.RefuelTime + carCtx.Var.TyresChangeTimeAuto : carCtx.Var.TyresPitStopRef;
        }
        else
        {
            // With fewer than two usable pit times the refuel time is zeroed and every automatic
            // value reverts to its reference.
            carCtx.Var.RefuelTime = 0;
            carCtx.Var.TyresChangeTimeAuto = carCtx.Param.TyresChangeTimeRef;
            carCtx.Var.FuelStintLapCountAuto = carCtx.Param.FuelStintLapCountRef;
            carCtx.Var.TyresStintsCountAuto = carCtx.Param.TyresStintsCountRef;
            carCtx.Var.FuelPitStopAuto = carCtx.Param.FuelPitStopRef;
            carCtx.Var.TyresPitStopAuto = carCtx.Var.TyresPitStopRef;
        }
    }

    /// <summary>
    /// Net time is the lap's pit time minus the global pitlane time; keys are pit stop numbers, so
    /// a later lap with the same number overwrites an earlier one.
    /// </summary>
    private static Dictionary<int, double> GetPitTime(ContextCar carCtx, ContextGlobal globalCtx)
    {
        var carId = carCtx.CarObj.Id;
        var carLaps = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carId);

        var pitTime = new Dictionary<int, double>();

        if (carLaps is not null)
            foreach (var lap in carLaps)
            {
                if ((lap.PitTime - globalCtx.Param.PitlaneTime >= MinPitTime) && (lap.PitTime - globalCtx.Param.PitlaneTime <= MaxPitTime))
                    pitTime[lap.NbPitStop] = lap.PitTime - globalCtx.Param.PitlaneTime;
            }


        return pitTime;
    }

    /// <summary>
    /// Laps per fuel stint keyed by stint number, stint k ending at the k-th pit entry; key 0 holds
    /// the reference length so a pit time keyed 0 still finds a lap count.
    /// </summary>
    private static Dictionary<int, int> GetStintsLapsCount(ContextCar carCtx)
    {
        var carLaps = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carCtx.CarObj.Id);

        var stintsLap = new Dictionary<int, int>
        {
            [0] = carCtx.Param.FuelStintLapCountRef
        };

        var lastPitOut = 0;
        var nbStints = 0;

        foreach (var lap in carLaps)
        {
            if (lap.PitOutRacetime != 0)
                lastPitOut = lap.LapNumber;
            if (lap.PitInRacetime != 0)
            {
                var lapBeforePit = lap.LapNumber;
                // Example: out on lap 20, in on lap 45 gives 26; before any exit lastPitOut is 0,
                // so entry on lap 30 gives min(30, 31) = 30.
                var lapStints = Math.Min(lapBeforePit, lapBeforePit - lastPitOut + 1);
                nbStints++;
                stintsLap[nbStints] = lapStints;
                lapStints = 0;
            }
        }
        return stintsLap;
    }

    /// <summary>
    /// Cuts the laps into tyre stints, each closed by a stop at least minTime long, and returns how
    /// many stops each tyre stint holds, keyed by tyre stint number.
    /// </summary>
    private static Dictionary<int, int> GetStintsPerTyresStints(ContextCar carCtx, ContextGlobal globalCtx, double minTime)
    {
        var carId = carCtx.CarObj.Id;
        var carLaps = StrategyEngineZenvetor.Instance.MngLaps.GetValues(carId);

        Dictionary<int, int> lapPerStint = [];

        var stintLap = 0;
        var nbPitStop = 0;
        var nbStints = 0;
        var nbLapToPit = 0;

        var numberLap = 0;
        var lapNumber = new List<int>();
        var lapTime = new List<double>();

        if (carLaps is not null)
        {
            foreach (var lap in carLaps)
            {
                // nbLapToPit counts laps since the last stop including this one, so the first lap
                // after a stop carries one WeightEffect; numberLap is the regression x within the
                // tyre stint.
                nbLapToPit++;
                numberLap++;
                if (Analysor.FilterLaps(carCtx, globalCtx, lap))
                {
                    lapNumber.Add(numberLap);
                    lapTime.Add(lap.Laptime + (nbLapToPit * globalCtx.Param.WeightEffect));
                }
                if (lap.PitTime != 0)
                {
                    stintLap++;
                    nbPitStop++;
                    nbLapToPit = 0;
                }
                if ((lap.PitTime - globalCtx.Param.PitlaneTime) >= minTime)
                {
                    nbStints++;
                    lapPerStint[nbStints] = stintLap;
                    carCtx.Var.LastTyresPitStopStint = nbPitStop;

                    // The key is the first fuel stint of this tyre stint: stops 1 to 3 with 3 a
                    // tyre stop give 3 - 3 + 1 = 1, and stops 4 to 6 give 4; the value holds the
                    // tyre stint number and its slope.
                    carCtx.Var.TyresDegradationPerStint[nbPitStop - stintLap + 1] = [nbStints, ComputeLinearReg(lapNumber, lapTime)];
                    stintLap = 0;
                    lapNumber.Clear();
                    lapTime.Clear();
                    numberLap = 0;
                }
            }
        }

        // Stores the still-open tyre stint after the last tyre stop, numbered one past the closed
        // ones; if that stop was on the last lap its lists are empty and the slope is 0.
        carCtx.Var.TyresDegradationPerStint[nbPitStop - stintLap + 1] = [nbStints + 1, ComputeLinearReg(lapNumber, lapTime)];
        return lapPerStint;
    }

    #endregion

    #region Computes

    #region Pit Time

    /// <summary>
    /// Each refuel stop divided by the laps of the stint it ended gives time per lap, e.g. 40 after
    /// 20 laps is 2; returns their mean, or -1 with no match.
    /// </summary>
    private static double GetRefuelTime(Dictionary<int, int> StintsLapCount, Dictionary<int, double> FuelPitTime)
    {
        var refuelTimesPerLap = new List<double>();
        foreach (var key in FuelPitTime)
            if (StintsLapCount.ContainsKey(key.Key))
                refuelTimesPerLap.Add(key.Value / StintsLapCount[key.Key]);

        return refuelTimesPerLap.Count != 0 ? refuelTimesPerLap.Average() : -1;
    }

    /// <summary>
    /// Removes the fuel share from each tyre stop, e.g. 60 after 20 laps at 2 per lap leaves 20,
    /// then averages; a non-positive or empty result falls back to the reference tyre change time.
    /// </summary>
    private static double GetTyreChangeTime(ContextCar carCtx, Dictionary<int, int> StintsLapCount, Dictionary<int, double> TyresPitTime, double RefuelTime)
    {

        var decompTimeLapCount = new List<double>();
        foreach (var key in TyresPitTime)
            if (StintsLapCount.ContainsKey(key.Key))
                decompTimeLapCount.Add(key.Value - (StintsLapCount[key.Key] * RefuelTime));

        var res = decompTimeLapCount.Count != 0 ? decompTimeLapCount.Average() : 0;

        return res > 0 ? res : carCtx.Param.TyresChangeTimeRef;
    }

    #endregion

    #region Clustering

    /// <summary>
    /// Sorts the list in place and interpolates at position (n - 1) * centile: four values at 0.25
    /// give 0.25 of the first plus 0.75 of the second; a single value is returned directly.
    /// </summary>
    private static double GetPercentile(List<double> pitTime, double centile)
    {
        pitTime.Sort();
        double index = (pitTime.Count() - 1) * centile;
        return pitTime.Count() == 1 ? pitTime[0] : ((int)index + 1 - index) * pitTime[(int)index] + (index - (int)index) * pitTime[(int)index + 1];
    }

    private static Dictionary<string, Dictionary<int, double>> K_Means(Dictionary<int, double> pitTime)
    {
        var res = new Dictionary<string, Dictionary<int, double>>();
        double currFuelCenter = GetPercentile([.. pitTime.Values], FuelQuantile);
        double currTyresCenter = GetPercentile([.. pitTime.Values], TyresQuantile);

        Dictionary<int, double> fuelCluster = GetCloseValues(pitTime, currFuelCenter, currTyresCenter);
        Dictionary<int, double> tyresCluster = GetCloseValues(pitTime, currTyresCenter, currFuelCenter);

        double fuelNewCenter = fuelCluster.Values.Average(), tyresNewCenter = tyresCluster.Values.Average();

        // The loop ends once either centre moves by at most 1e-5, not only when both settle.
        while (Dist(currFuelCenter, fuelNewCenter) > Math.Pow(10, -5) && Dist(currTyresCenter, tyresNewCenter) > Math.Pow(10, -5))
        {
            currFuelCenter = fuelNewCenter;
            currTyresCenter = tyresNewCenter;


            fuelCluster = GetCloseValues(pitTime, currFuelCenter, currTyresCenter);
            tyresCluster = GetCloseValues(pitTime, currTyresCenter, currFuelCenter);
            fuelNewCenter = fuelCluster.Values.Average();
            tyresNewCenter = tyresCluster.Values.Average();
        }

        // The lower-centre cluster is labelled fuel and the higher one tyres, because a tyre stop
        // also includes refuelling.
        if (currFuelCenter < currTyresCenter)
        {
            res["PitFuel"] = fuelCluster;
            res["PitTyres"] = tyresCluster;
        }
        else
        {
            res["PitFuel"] = tyresCluster;
            res["PitTyres"] = fuelCluster;
        }

        return res;
    }

    /// <summary>
    /// With &lt;= in both calls, a value equidistant from the two centres lands in both clusters.
    /// </summary>
    private static Dictionary<int, double> GetCloseValues(Dictionary<int, double> pitTime, double center, double alter)
    {
        var res = new Dictionary<int, double>();
        foreach (var key in pitTime.Keys)
            if (Dist(pitTime[key], center) <= Dist(pitTime[key], alter))
                res[key] = pitTime[key];

        return res;
    }

    private static double Dist(double x, double y)
    {
        return Math.Abs(x - y);
    }

    #endregion

    #region Linear Regression

    /// <summary>
    /// Least-squares slope of y over x, or 0 with fewer than two points; laps 1, 2, 3 at 90, 90.5,
    /// 91 give 0.5. The callers' x values rise strictly, so the denominator is positive.
    /// </summary>
    private static double ComputeLinearReg(List<int> x_list, List<double> y_list)
    {
        double res = 0;
        if (x_list.Count() > 1 && y_list.Count() > 1)
        {
            double x_mean = x_list.Average(), y_mean = y_list.Average();
            double numerator = 0, denominator = 0;
            for (var i = 0; i < x_list.Count; i++)
            {
                numerator += (x_list[i] - x_mean) * (y_list[i] - y_mean);
                denominator += Math.Pow(x_list[i] - x_mean, 2);
            }
            res = numerator / denominator;
        }
        return res;
    }

    #endregion
    #endregion
}
