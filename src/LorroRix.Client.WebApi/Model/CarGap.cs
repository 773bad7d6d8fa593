/*
 * Data contract for one car's position figures on a given lap of a session, keyed by car, driver
 * and lap number, with members serialized in DataMember order. Rank, Diff and Gap are nullable, so
 * a row can name the car and driver without carrying any timing values.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class CarGap
{
    [Required]
    [DataMember(Order = 1)]
    public int LapNumber { get; set; }

    [Required]
    [DataMember(Order = 2)]
    public long CarId { get; set; }

    [DataMember(Order = 3)]
    public string CarNumber { get; set; }

    [Required]
    [DataMember(Order = 4)]
    public long DriverId { get; set; }

    [DataMember(Order = 5)]
    public string DriverName { get; set; }

    [DataMember(Order = 6)]
    public string TeamName { get; set; }

    [DataMember(Order = 7)]
    public string Category { get; set; }

    [DataMember(Order = 8)]
    public int? Rank { get; set; }

    [DataMember(Order = 9)]
    public double? Diff { get; set; }

    [DataMember(Order = 10)]
    public double? Gap { get; set; }

    [DataMember(Order = 11)]
    public long SessionId { get; set; }
}
