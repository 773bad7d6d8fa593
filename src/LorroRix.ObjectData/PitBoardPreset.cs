using System.Runtime.Serialization;

namespace LorroRix.ObjectData;

/// <summary>
/// A pit-board layout: a custom view whose items are shown on the pit board. It is stored in its
/// own table, outside any event.
/// </summary>
[DataContract]
public class PitBoardPreset : CustomView
{
    /// <summary>
    /// Keeps the preset type, so a copy is still a PitBoardPreset.
    /// </summary>
    public override object Clone()
    {
        var ret = new PitBoardPreset { Id = Id, EventId = EventId, Name = Name, JsonItems = JsonItems };
        ret.DeserializeItemsFromJSON();
        return ret;
    }
}
