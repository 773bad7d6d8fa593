using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

/// <summary>
/// One sector or section time of a car's lap, TimeType being its number (1 for the first sector or section).
/// </summary>
[DataContract]
public class SectorTime
{
    [DataMember(Order = 1)]
    public Int64 Id { get; set; }
    [DataMember(Order = 2), Required]
    public Int64 CarId { get; set; }
    [DataMember(Order = 3), Required]
    public Int32 TimeType { get; set; }
    [DataMember(Order = 4)]
    public Int32 LapNumber { get; set; }
    [DataMember(Order = 5), Required]
    public Double Time { get; set; }
    [DataMember(Order = 6)]
    public Int64 PassingTime { get; set; }
    [DataMember(Order = 7), Required]
    public Double RaceTime { get; set; }
}
