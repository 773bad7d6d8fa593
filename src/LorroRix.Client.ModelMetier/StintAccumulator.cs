/*
 * Holds the running figures of one stint: its number, start race time and passing time, duration,
 * driver, flags and laps. The constructor starts both lap lists empty, so callers can add to them
 * straight away.
 */
using LorroRix.Client.ObjectData.Entities;
using LorroRix.ObjectData.Calculation;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;

internal sealed partial class StintAccumulator
{
    private int _stintNumber;
    private double _stintStartTime;
    private Int64 _stintStartPassingtime;
    private double _duration;
    private long? _drvId;
    private bool _isCurrentStint;
    private bool _isExtrapolated;
    private List<LapInfo> _laptimes;
    private List<double> _laptimeValues;

    public StintAccumulator()
    {
        SetLaptimes(new List<LapInfo>());
        SetLaptimesList(new List<double>());
    }
}
