/*
 * Lap carries one lap of one car as a serializable data contract and also hands it to the strategy
 * engine through explicitly implemented ISeLap members. Through the interface, Laptime, RaceTime
 * and the pit and power-mode durations are divided by 1000 on read and multiplied by 1000 on
 * write. Pit and power-mode values live on the optional InOuts object, and track flags live on
 * TrackStatus. When either object is null, getters return false or 0 and most setters silently do
 * nothing.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class Lap : ISeLap
{
    [DataMember(Order = 1)]
    public Int32 LapNumber { get; set; }
    [DataMember(Order = 2), Required]
    public Int64 CarId { get; set; }
    [DataMember(Order = 3)]
    public String? CarNumber { get; set; }
    [DataMember(Order = 4), Required]
    public Double Laptime { get; set; }
    [DataMember(Order = 5)]
    public Int64 PassingTime { get; set; }
    [DataMember(Order = 6)]
    public Double RaceTime { get; set; }
    [DataMember(Order = 7), Required]
    public Int64 DriverId { get; set; }
    [DataMember(Order = 8)]
    public String DriverName { get; set; }
    /// <summary>
    /// Kept out of serialization, so Order 9 is unused. The interface's IsSpecialLap reads InOuts
    /// rather than this property.
    /// </summary>
    [IgnoreDataMember]
    public Boolean IsSpecialLap { get; set; }
    [DataMember(Order = 10)]
    public Int32 NbPitstop { get; set; }
    [DataMember(Order = 11)]
    public Boolean IsCurrentRunningLap { get; set; }
    [DataMember(Order = 12)] 
    public SectorTime[] Sectors { get; set; }
    [DataMember(Order = 13)]
    public Speed[] Speeds { get; set; }
    [DataMember(Order = 14)]
    public PitInfo? InOuts { get; set; }
    [DataMember(Order = 15)]
    public Boolean IsUsed { get; set; }
    [DataMember(Order = 16)]
    public TrackStatus TrackStatus { get; set; }
    [DataMember(Order = 17)]
    public Boolean IsRetired { get; set; }
    [DataMember(Order = 18)]
    public Int32 IsRetiredLapNumber { get; set; }
    [DataMember(Order = 19)]
    public Int32 TyreLapCount { get; set; }
    [DataMember(Order = 20)]
    public Int64 LapId { get; set; }
    [DataMember(Order = 21)]
    public Int64 SessionId { get; set; }
    [DataMember(Order = 22)]
    public Int32 Stint { get; set; }
    [DataMember(Order = 23)]
    public Int32 RelativeLapNumber { get; set; }
    [DataMember(Order = 24)]
    public String Comment { get; set; }
    [DataMember(Order = 25)]
    public Double? TrackTime { get; set; }
    [DataMember(Order = 26)]
    public Double? PitlaneTime { get; set; }
    [DataMember(Order = 27)]
    public SectorTime[] Sections { get; set; }
    #region interface ISeLap
    /// <summary>
    /// Setting CarId through the interface also copies it to InOuts, so the two stay equal.
    /// Assigning the public CarId directly does not update InOuts.
    /// </summary>
    Int64 ISeLap.CarId
    {
        get => CarId;
        set
        {
            CarId = value;
            if (InOuts is not null)
                InOuts.CarId = value;
        }
    }
    /// <summary>
    /// Example: a stored Laptime of 83500 reads as 83.5 through the interface, and writing 83.5
    /// stores 83500 again.
    /// </summary>
    Double ISeLap.Laptime
    {
        get => Laptime / 1000;
        set => Laptime = (value * 1000);
    }
    /// <summary>
    /// No scaling here: the stored value passes straight through, and only the member name differs.
    /// </summary>
    Int64 ISeLap.PassingTimeMs
    {
        get => PassingTime;
        set => PassingTime = value;
    }
    Double ISeLap.RaceTime
    {
        get => RaceTime / 1000;
        set => RaceTime = (value * 1000);
    }
    /// <summary>
    /// This reads InOuts, not the local IsSpecialLap property, so the local flag never reaches the
    /// engine through this member.
    /// </summary>
    Boolean ISeLap.IsSpecialLap => InOuts?.IsSpecialLap ?? false;

    Boolean ISeLap.IsRunning => InOuts?.IsRunning ?? false;

    /// <summary>
    /// If InOuts or its PitInRacetime is null, the lifted division gives null and the getter
    /// returns 0. For example, 3600000 reads as 3600. A write while InOuts is null is dropped.
    /// </summary>
    Double ISeLap.PitInRacetime
    {
        get => (InOuts?.PitInRacetime / 1000) ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PitInRacetime = value * 1000;
        }
    }

    Double ISeLap.PitOutRacetime
    {
        get => (InOuts?.PitOutRacetime / 1000) ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PitOutRacetime = value * 1000;
        }
    }

    /// <summary>
    /// The getter reads InOuts and, with no InOuts, this lap's NbPitstop, which the setter also
    /// stores.
    /// </summary>
    Int32 ISeLap.NbPitStop
    {
        get => InOuts?.NbPitStop ?? NbPitstop;
        // Writing both places means a later read returns the same value whether or not InOuts
        // exists.
        set
        {
            NbPitstop = value;
            if (InOuts is not null)
                InOuts.NbPitStop = value;
        }
    }

    /// <summary>
    /// With no InOuts the flag reads false, and setting it has no effect.
    /// </summary>
    Boolean ISeLap.PowerModeAttackOn
    {
        get => InOuts?.PowerModeAttackOn ?? false;
        set
        {
            if (InOuts is not null)
                InOuts.PowerModeAttackOn = value;
        }
    }

    /// <summary>
    /// This uses the same 1000 scaling as the pit times. For example, a stored 12000 reads as 12.
    /// </summary>
    Double ISeLap.PowerModeAttackDuration
    {
        get => (InOuts?.PowerModeAttackDuration / 1000) ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PowerModeAttackDuration = (value * 1000);
        }
    }

    Boolean ISeLap.PowerModeFanboostOn
    {
        get => InOuts?.PowerModeFanboostOn ?? false;
        set
        {
            if (InOuts is not null)
                InOuts.PowerModeFanboostOn = value;
        }
    }

    Double ISeLap.PowerModeFanboostDuration
    {
        get => (InOuts?.PowerModeFanboostDuration / 1000) ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PowerModeFanboostDuration = (value * 1000);
        }
    }

    /// <summary>
    /// If PitTime is null or InOuts is absent, the getter reports 0. For example, 25400 stored
    /// reads as 25.4.
    /// </summary>
    Double ISeLap.PitTime
    {
        get => (InOuts?.PitTime / 1000) ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PitTime = (value * 1000);
        }
    }

    /// <summary>
    /// Unlike the durations, the percentages pass through unscaled in both directions.
    /// </summary>
    Double ISeLap.PowerModeAttackPercentage
    {
        get => InOuts?.PowerModeAttackPercentage ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PowerModeAttackPercentage = value;
        }
    }

    Double ISeLap.PowerModeFanboostPercentage
    {
        get => InOuts?.PowerModeFanboostPercentage ?? 0;
        set
        {
            if (InOuts is not null)
                InOuts.PowerModeFanboostPercentage = value;
        }
    }

    /// <summary>
    /// These members are read-only views of TrackStatus. A lap without TrackStatus reports every
    /// flag as false and every percentage as 0.
    /// </summary>
    Boolean ISeLap.IsGreen => TrackStatus?.IsGreen ?? false;
    Boolean ISeLap.IsYellow => TrackStatus?.IsYellow ?? false;
    Double ISeLap.PercentageYellow => TrackStatus?.PercentageYellow ?? 0;
    Boolean ISeLap.IsFCY => TrackStatus?.IsFCY ?? false;
    Double ISeLap.PercentageFCY => TrackStatus?.PercentageFCY ?? 0;
    Boolean ISeLap.IsSlowZone => TrackStatus?.IsSlowZone ?? false;
    Double ISeLap.PercentageSlowZone => TrackStatus?.PercentageSlowZone ?? 0;
    Boolean ISeLap.IsSafetyCar => TrackStatus?.IsSafetyCar ?? false;
    Double ISeLap.PercentageSafetyCar => TrackStatus?.PercentageSafetyCar ?? 0;
    Boolean ISeLap.IsRed => TrackStatus?.IsRed ?? false;
    #endregion
}
