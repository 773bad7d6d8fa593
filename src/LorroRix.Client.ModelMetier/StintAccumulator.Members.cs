using LorroRix.Client.ObjectData.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class StintAccumulator
{
    public int GetStintNumber() => _stintNumber;
    public void SetStintNumber(int value) => _stintNumber = value;

    public double GetStintStartTime() => _stintStartTime;
    /// <summary>A missing pit time leaves the start at 0.</summary>
    public void SetStintStartTime(double? value) => _stintStartTime = value ?? 0;

    public Int64 GetStintStartPassingtime() => _stintStartPassingtime;
    public void SetStintStartPassingTime(Int64 value) => _stintStartPassingtime = value;

    public double GetDuration() => _duration;
    public void SetDuration(double value) => _duration = value;
    public void AddDuration(double? value) => _duration += value ?? 0;

    public long? GetDrvId() => _drvId;
    public void SetDrvId(long? value) => _drvId = value;

    public bool IsCurrentStint() => _isCurrentStint;
    public void SetIsCurrentStint(bool value) => _isCurrentStint = value;

    public bool IsExtrapolated() => _isExtrapolated;
    public void SetIsExtrapolated(bool value) => _isExtrapolated = value;

    public List<LapInfo> GetLaptimes() => _laptimes;
    public void SetLaptimes(List<LapInfo> value) => _laptimes = value;

    public List<double> GetLaptimesList() => _laptimeValues;
    public void SetLaptimesList(List<double> value) => _laptimeValues = value;

    /// <summary>Race time at which the stint ends: its start plus its duration.</summary>
    public double GetExtrapolatedEndtime() => _stintStartTime + _duration;

    /// <summary>
    /// Statistics of the kept lap times (all 0 when there are none); the deviation is the
    /// population one and the median of an even count the mean of the two middle times.
    /// </summary>
    public (double Average, int ValidCount, double StdDev, double Median, double Max, double Min) ComputeMetrics()
    {
        if (_laptimeValues.Count == 0)
        {
            return (0, 0, 0, 0, 0, 0);
        }
        var sorted = _laptimeValues.OrderBy(t => t).ToArray();
        double average = sorted.Average();
        int middle = sorted.Length / 2;
        double median = sorted.Length % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2;
        double stdDev = Math.Sqrt(sorted.Sum(t => (t - average) * (t - average)) / sorted.Length);
        return (average, sorted.Length, stdDev, median, sorted[^1], sorted[0]);
    }
}
