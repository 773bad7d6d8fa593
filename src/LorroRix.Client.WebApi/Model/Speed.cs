/*
 * Speed is one speed reading taken on a car's lap, and SpeedType says which measurement it is. A
 * Lap carries an array of these in Speeds, alongside its sector times.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class Speed
{
    [DataMember(Order = 1)]
    public Int64 Id { get; set; }

    [DataMember(Order = 2), Required]
    public Int64 CarId { get; set; }

    [DataMember(Order = 3), Required]
    public Int32 SpeedType { get; set; }

    [DataMember(Order = 4)]
    public Int32 LapNumber { get; set; }

    /// <summary>
    /// SpeedValue is Required together with CarId, SpeedType and RaceTime. Id, LapNumber and
    /// PassingTime are optional.
    /// </summary>
    [DataMember(Order = 5), Required]
    public Double SpeedValue { get; set; }

    [DataMember(Order = 6)]
    public Int64 PassingTime { get; set; }

    [DataMember(Order = 7), Required]
    public Double RaceTime { get; set; }
}
