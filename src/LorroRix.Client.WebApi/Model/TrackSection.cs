/*
 * TrackSection is one named, typed and colored stretch of a track, bounded by TrackSectionStart
 * and TrackSectionEnd. Track carries them in its nullable TrackSections array.
 */
using System.Runtime.Serialization;

namespace LorroRix.Client.WebApi.Model;

[DataContract]
public class TrackSection
{
    [DataMember(Order = 1)]
    public String? TrackSectionName { get; set; }
    [DataMember(Order = 2)]
    public TrackSectionType TrackSectionType { get; set; }
    [DataMember(Order = 3)]
    public Double TrackSectionStart { get; set; }
    [DataMember(Order = 4)]
    public Double TrackSectionEnd { get; set; }
    [DataMember(Order = 5)]
    public String? TrackSectionColor { get; set; }
}
