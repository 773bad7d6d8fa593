/*
 * Stint summarizes one stint of one car in a session: its lap counts, laptime statistics (average,
 * median, deviation, minimum and maximum), start time, start passing time and duration, and its
 * driver. It has no logic, so every value is only as filled in by whoever builds the object.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class Stint
{
    [DataMember(Order = 1)]
    public Double AverageLaptime { get; set; }
    [DataMember(Order = 2)]
    public Int32 ValidLapCount { get; set; }
    [DataMember(Order = 3)]
    public Int32 LapCount { get; set; }
    [DataMember(Order = 4)]
    public Double MedianLaptime { get; set; }
    [DataMember(Order = 5)]
    public Double DeviationLaptime { get; set; }
    [DataMember(Order = 6)]
    public Double MinLaptime { get; set; }
    [DataMember(Order = 7)]
    public Double MaxLaptime { get; set; }
    [DataMember(Order = 8)]
    public Int32 StintNumber { get; set; }
    [DataMember(Order = 9)]
    public Double StintStartTime { get; set; }
    [DataMember(Order = 10)]
    public Int64 StintStartPassingtime { get; set; }
    [DataMember(Order = 11)]
    public Double StintDuration { get; set; }
    /// <summary>
    /// Both driver fields are nullable, so a stint can be sent with no driver attached.
    /// </summary>
    [DataMember(Order = 12)]
    public Int64? DriverId { get; set; }
    [DataMember(Order = 13)]
    public Int32? DriverStintCount { get; set; }
    /// <summary>
    /// Flags whether this is the car's current stint. Consumers can use it to pick the latest stint
    /// without comparing numbers.
    /// </summary>
    [DataMember(Order = 14)]
    public Boolean IsCurrentStint { get; set; }

    [DataMember(Order = 15)]
    public Boolean IsExtrapolatedStint { get; set; }
    [DataMember(Order = 16)]
    public Int64 CarId { get; set; }
    [DataMember(Order = 17)]
    public Int64 SessionId { get; set; }
    /// <summary>
    /// These are plain strings with no checks. CarNumber and the driver names may arrive null.
    /// </summary>
    [DataMember(Order = 18)]
    public String CarNumber { get; set; }
    [DataMember(Order = 19)]
    public String DriverName { get; set; }
    [DataMember(Order = 20)]
    public String DriverShortName { get; set; }
}
