/*
 * Holds one event with its date, name, description, optional local time offset and a collection of
 * video streams, as a data-contract entity with read-only-guarded setters. The constructor starts
 * the stream list empty, the VideoStreams setter replaces it with a copy of what it receives, and
 * Clone deep-copies it by cloning each stream. Two static helpers turn a stream list into JSON
 * text and back with DataContractJsonSerializer, returning null instead of throwing when input is
 * missing or processing fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using Atom.Mvp;
using System.Runtime.Serialization;
using Atom.Core.Editors;
using System.Collections.ObjectModel;
using LorroRix.ObjectData.Types;
using System.Runtime.Serialization.Json;
using System.IO;

namespace LorroRix.ObjectData
{
    /// <summary>
    /// Description of Event.
    /// </summary>
    [DataContract]
    public class Event : ReadOnlyViewModelBase, IEntity
    {
        #region Fields

        [DataMember(Order = 1)]
        private long _id;

        [DataMember(Order = 2)]
        private DateTime _dateEvent;

        [DataMember(Order = 3)]
        private string _name;

        [DataMember(Order = 4)]
        private string _description;

        [DataMember(Order = 5)]
        private ObservableCollection<VideoStream> _videoStreams;

        [DataMember(Order = 6)]
        private TimeSpan? _localTimeOffset;

        #endregion

        #region Constructor

        public Event()
        {
            // DataContractSerializer does not run constructors, so a deserialized Event gets its
            // list only from the data, which is why Clone checks for null.
            _videoStreams = new ObservableCollection<VideoStream>();
        }

        #endregion

        #region Properties

        [Browsable(false)]
        public long Id
        {
            get { return _id; }
            set 
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _id = value;  
                OnPropertyChanged( "Id" );
            }
        }

        [DisplayName("Event date (local)")]
        [global::System.ComponentModel.Description("Date when the event occurs as local time.")]
        [Category("Misc")]
        [PropertyOrder(2)]
        [Browsable(true)]
        public DateTime DateEvent
        {
            get { return _dateEvent; }
            set 
            {
                // The date is stored as given; this setter does no time zone conversion and leaves
                // DateTime.Kind unchanged.
                if (IsReadOnly) { throw GetNoEditableException(); }
                _dateEvent = value; 
                OnPropertyChanged( "DateEvent" );
            }
        }

        [DisplayName("Event name")]
        [global::System.ComponentModel.Description("Event name.")]
        [Category("Misc")]
        [PropertyOrder(1)]
        [Browsable(true)]
        [Required]
        public string Name
        {
            get { return _name; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _name = value;
                OnPropertyChanged( "Name" );
            }
        }

        [DisplayName("Event description")]
        [global::System.ComponentModel.Description("Event description.")]
        [Category("Misc")]
        [PropertyOrder(4)]
        [Browsable(true)]
        public string Description
        {
            get { return _description; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                _description = value;
                OnPropertyChanged( "Description" );
            }
        }

        [DisplayName("Media streams")]
        [global::System.ComponentModel.Description("Media streams for the event.")]
        [Category("Media")]
        [PropertyOrder(5)]
        [Browsable(true)]
        public ObservableCollection<VideoStream> VideoStreams
        {
            get { return _videoStreams; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // Copies the items into a new collection instead of keeping the caller's. Passing
                // null throws ArgumentNullException from the collection constructor, and handlers
                // on the old collection's CollectionChanged stop seeing edits.
                _videoStreams = new ObservableCollection<VideoStream >(value);
                OnPropertyChanged( "VideoStreams" );
            }
        }

        [DisplayName("Local time offset")]
        [global::System.ComponentModel.Description("Local time offset for the event (UTC-12:00 to UTC+14:00).")]
        [Category("Misc")]
        [PropertyOrder(6)]
        [Browsable(true)]
        [DefaultValue(null)]
        public TimeSpan? LocalTimeOffset
        {
            get { return _localTimeOffset; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                // Stored as given, with no range check in this setter.
                _localTimeOffset = value; 
                OnPropertyChanged( "LocalTimeOffset" );
            }
        }
        #endregion

        #region IObject implementation

        [Browsable(false)]
        [IgnoreDataMember]
        public object Key
        {
            get { return _id; }
            set
            {
                if (IsReadOnly) { throw GetNoEditableException(); }
                if (value == null) { return; }
                // Writes _id directly, so the notification is for Key rather than Id. A null value
                // is ignored, and any value that is not a boxed long throws InvalidCastException.
                _id = (long)value;
                OnPropertyChanged("Key");
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public bool IsNewEntity
        {
            // Ids of zero or below mark the event as new, which is the state of a freshly
            // constructed Event.
            get { return _id <= 0; }
        }

        #endregion

        #region Other

        public static string SerializeVideoStreamsToJSON(IEnumerable<VideoStream> videoStreams)
        {
            // Null input returns null; an empty sequence produces an empty JSON array.
            if (videoStreams == null) return null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Both helpers use the List<VideoStream> contract, so text written here is the
                    // shape DeSerializeVideoStreamsToJSON reads back.
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<VideoStream>));
                    serializer.WriteObject(ms, videoStreams);
                    byte[] jsonBytes = ms.ToArray();
                    return Encoding.UTF8.GetString(jsonBytes, 0, jsonBytes.Length);
                }
            }
            catch (Exception)
            {
                // Every failure becomes null, so a caller cannot tell a failed write from a null
                // input.
                return null;
            }
        }

        public static List<VideoStream> DeSerializeVideoStreamsToJSON(string videoStreams)
        {
            // Empty text is also turned into null here, before any parsing is attempted.
            if (string.IsNullOrEmpty(videoStreams)) return null;

            try
            {
                using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(videoStreams)))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(List<VideoStream>));
                    // Malformed JSON throws inside ReadObject and ends in the catch. The as cast
                    // yields null if the result is not a List<VideoStream>.
                    return serializer.ReadObject(ms) as List<VideoStream>;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region ICloneable implementation
        public override object Clone()
        {
            Event clone = new Event()
            {
                _id = _id,
                _dateEvent = _dateEvent,
                _name = _name,
                _description = _description,
                _localTimeOffset = _localTimeOffset
            };

            // The clone gets its own collection, so adding or removing streams on one event does
            // not affect the other.
            clone.VideoStreams = new ObservableCollection<VideoStream>();
            if (_videoStreams != null)
            {
                foreach( VideoStream v in _videoStreams)
                {
                    // Each stream is cloned, not shared. A null entry would throw
                    // NullReferenceException here, and a Clone that returns another type adds
                    // null.
                    clone._videoStreams.Add( v.Clone() as VideoStream );
                }
            }
            return clone;
        }

        #endregion
    }
}
