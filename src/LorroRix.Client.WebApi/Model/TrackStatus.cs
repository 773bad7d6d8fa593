/*
 * TrackStatus holds the track-condition flags for a lap: green, yellow, FCY, slow zone, safety car
 * and red. Yellow, FCY, slow zone and safety car each also have a percentage. Lap forwards these
 * to the strategy engine and reports false or 0 when a lap has no TrackStatus.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class TrackStatus
{
    [DataMember(Order = 1)]
    public Boolean IsGreen { get; set; }
    [DataMember(Order = 2)]
    public Boolean IsYellow { get; set; }
    /// <summary>
    /// Each percentage is forwarded to the engine unchanged. Nothing ties it to its flag, so a
    /// percentage can be nonzero while its flag is false.
    /// </summary>
    [DataMember(Order = 3)]
    public Double PercentageYellow { get; set; }
    [DataMember(Order = 4)]
    public Boolean IsFCY { get; set; }
    [DataMember(Order = 5)]
    public Double PercentageFCY { get; set; }
    [DataMember(Order = 6)]
    public Boolean IsSlowZone { get; set; }
    [DataMember(Order = 7)]
    public Double PercentageSlowZone { get; set; }
    [DataMember(Order = 8)]
    public Boolean IsSafetyCar { get; set; }
    [DataMember(Order = 9)]
    public Double PercentageSafetyCar { get; set; }
    [DataMember(Order = 10)]
    public Boolean IsRed { get; set; }
}
