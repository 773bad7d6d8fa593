/*
 * RaceItem is one timed race entry, tagged with a LorroRix.StaticData ItemType at a RaceTime. Its
 * name, sector and total stopped time are optional extras.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class RaceItem
{
    [DataMember(Order = 1), Required]
    public LorroRix.StaticData.ItemType ItemType { get; set; }
    [DataMember(Order = 2), Required]
    public Double RaceTime { get; set; }
    [DataMember(Order = 3)]
    public String? Name { get; set; }
    [DataMember(Order = 4)]
    public String? SectorId { get; set; }
    [DataMember(Order = 5)]
    public Double TotalStoppedTime { get; set; }
}
