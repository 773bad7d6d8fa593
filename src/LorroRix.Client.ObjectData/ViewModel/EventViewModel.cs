/*
 * Wraps an Event for editing with an extra TrackId, copying the date, time offset, description,
 * id, name and video streams from the given event. ConvertToEvent builds a plain Event from those
 * same fields and leaves TrackId out.
 */
using Atom.Core.Editors;
using LorroRix.ObjectData;
using System.ComponentModel;

namespace LorroRix.Client.ObjectData.ViewModel;

public class EventViewModel : Event
{
    public EventViewModel(Event? ev, long? trackId)
    {
        // A null event leaves every property at its default, TrackId included; a missing track id
        // becomes 0.
        if (ev is null)
            return;

        if (trackId.HasValue)
            TrackId = trackId.Value;
        else
            TrackId = 0;

        DateEvent = ev.DateEvent;
        LocalTimeOffset = ev.LocalTimeOffset;
        Description = ev.Description;
        Id = ev.Id;
        Name = ev.Name;
        // Null video streams are not copied, so the property keeps whatever the base constructor
        // set.
        if(ev.VideoStreams != null)
            VideoStreams = ev.VideoStreams;
    }

    #region Properties

    private long _trackId;

    [DisplayName("Event Track")]
    [Description("The track associated to the event.")]
    [Category("Misc")]
    [PropertyOrder(4)]
    [Browsable(true)]
    public long TrackId
    {
        get { return _trackId; }
        set
        {
            // A read-only instance rejects the change by throwing before anything is stored.
            if (IsReadOnly)
                throw GetNoEditableException();

            _trackId = value;
            OnPropertyChanged(nameof(TrackId));
        }
    }

    public Event ConvertToEvent()
    {
        return new Event()
        {
            DateEvent = DateEvent,
            LocalTimeOffset = LocalTimeOffset,
            Description = Description,
            Id = Id,
            Name = Name,
            VideoStreams = VideoStreams
        };
    }

      #endregion //Properties
}
