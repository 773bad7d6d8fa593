/*
 * PitInfo holds one car's pit and power-mode data for a lap. Lap exposes it to the strategy
 * engine, dividing the nullable times and durations by 1000 on read. Lap also copies CarId and
 * NbPitStop into it when those are set through ISeLap. Because the doubles are nullable, a missing
 * value can be sent, and Lap's interface reads it as 0.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class PitInfo
{
    [DataMember(Order = 1), Required]
    public Int64 CarId { get; set; }
    [DataMember(Order = 2)]
    public Int32 LapNumber { get; set; }
    [DataMember(Order = 3)]
    public Boolean IsRunning { get; set; }
    [DataMember(Order = 4)]
    public Double? PitInRacetime { get; set; }
    [DataMember(Order = 5)]
    public Double? PitOutRacetime { get; set; }
    [DataMember(Order = 6)]
    public Int32 NbPitStop { get; set; }
    [DataMember(Order = 7)]
    public Boolean IsSpecialLap { get; set; }
    [DataMember(Order = 8)]
    public Int32 NbSpecialLap { get; set; }
    [DataMember(Order = 9)]
    public Boolean PowerModeAttackOn { get; set; }
    [DataMember(Order = 10)]
    public Double? PowerModeAttackDuration { get; set; }
    [DataMember(Order = 11)]
    public Boolean PowerModeFanboostOn { get; set; }
    [DataMember(Order = 12)]
    public Double? PowerModeFanboostDuration { get; set; }

    [DataMember(Order = 14)] 
    public Double? PitTime { get; set; }

    /// <summary>
    /// The percentages are passed to the engine as stored, without the 1000 scaling applied to the
    /// durations.
    /// </summary>
    [DataMember(Order = 19)]
    public Double? PowerModeAttackPercentage { get; set; }

    [DataMember(Order = 20)]
    public Double? PowerModeFanboostPercentage{ get; set; }
}
