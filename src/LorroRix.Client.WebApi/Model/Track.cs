/*
 * Track describes a circuit: its identity, length, reference laptime, sections, pit-lane geometry
 * and timing values, and extra feed section names. As ISeTrack, it exposes its identity, length
 * and laptime under shorter names and converts the pit-lane speed. The remaining values are only
 * serialized.
 */
using System.Runtime.Serialization;

using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class Track : ISeTrack
{
    [DataMember(Order = 1)]
    public Int64 TrackId { get; set; }
    Int64 ISeTrack.Id => TrackId;
    [DataMember(Order = 2)]
    public String? TrackName { get; set; }
    /// <summary>
    /// TrackName is nullable, but the interface returns a non-nullable String, so a missing name
    /// reaches the engine as null.
    /// </summary>
    String ISeTrack.Name => TrackName;
    [DataMember(Order = 3)]
    public Int32 TrackLength { get; set; }
    Int32 ISeTrack.Length => TrackLength;
    [DataMember(Order = 4)]
    public Double TrackLaptime { get; set; }
    Double ISeTrack.Laptime => TrackLaptime;
    [DataMember(Order = 5)]
    public TrackSection[]? TrackSections { get; set; }
    [DataMember(Order = 6)]
    public Double TrackWidth { get; set; }
    [DataMember(Order = 7)]
    public Double DriveThroughLostTime { get; set; }
    [DataMember(Order = 8)]
    public Int32 DistanceIn { get; set; }
    [DataMember(Order = 9)]
    public Int32 DistanceOut { get; set; }
    [DataMember(Order = 10)]
    public Double RatioIN {  get; set; }
    [DataMember(Order = 11)]
    public Double RatioOUT { get; set; }
    [DataMember(Order = 12)]
    public Int32 PitlaneSpeed { get; set; }
    /// <summary>
    /// Dividing the Int32 by the double 3.6 gives a floating result, not an integer one. For
    /// example, 60 becomes about 16.67.
    /// </summary>
    Double ISeTrack.PitlaneSpeed => PitlaneSpeed/3.6;
    [DataMember(Order = 13)]
    public Boolean IsFLoutsideINOUT { get; set; }
    [DataMember(Order = 14)]
    public Double TimePitlane { get; set; }
    [DataMember(Order = 15)]
    public Double TimeInPitlane { get; set; }
    [DataMember(Order = 16)]
    public Double TimeOutPitlane { get; set; }
    [DataMember(Order = 17)]
    public Double TimeTrackInRefCircuit { get; set; }
    [DataMember(Order = 18)]
    public Double TimeTrackOutRefCircuit { get; set; }
    [DataMember(Order = 19)]
    public String[] ExtraFeedSectionNames { get; set; }
}
