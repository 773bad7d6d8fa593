/*
 * Holds one session's editable data (name, UTC date, type, duration or lap distance, reference
 * point and the cars taking part) as a view model that data-contract serializers write and read
 * through its private fields. Most setters refuse changes while IsReadOnly is true and raise a
 * change notification, so a property grid can bind to the attributed properties. The car list is
 * kept apart from the browsable properties: it is set wholesale or merged through the methods, and
 * turned to and from JSON text by the two static helpers. Clone copies the fields straight across
 * and gives the copy its own car list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Atom.Core;
using Atom.Core.Editors;
using Atom.Mvp;
using LorroRix.ObjectData.Types;
using LorroRix.StaticData;

namespace LorroRix.ObjectData;

[DataContract]
public class Session : ReadOnlyViewModelBase, IEntity, IValuesProviderForTypeConverter<DurationType>
{
    #region Private fields

    /// <summary>
    /// The Order values fix the member order in the data contract; because fields carry the
    /// attributes, deserialization bypasses the setters, so their read-only checks, clamping and
    /// rounding do not run on loaded data.
    /// </summary>
    [DataMember(Order = 1)]
    private long _id;

    [DataMember(Order = 2)]
    private long _eventId;

    [DataMember(Order = 3)]
    private string _name;

    [DataMember(Order = 4)]
    private DateTime _dateSession;

    [DataMember(Order = 5)]
    private string _description;

    [DataMember(Order = 6)]
    private SessionType _sessionType;

    [DataMember(Order = 7)]
    private DurationType _durationType;

    [DataMember(Order = 8)]
    private int _sessionDistance;

    [DataMember(Order = 9)]
    private int _sessionDuration;

    [DataMember(Order = 10)]
    private long _sessionDbId;

    [DataMember(Order = 11)]
    [Category("Ref.Point")]
    private double _refPointLatitudeLive;

    [DataMember(Order = 12)]
    [Category("Ref.Point")]
    private double _refPointLongitudeLive;

    [DataMember(Order = 13)]
    private string _externalId;

    [DataMember(Order = 14)]
    private IEnumerable<long> _sessionCarList;

    #endregion

    public Session()
    {
    }

    #region Presentation 

    #region Session

    [Browsable(false)]
    public long Id
    {
        get => _id;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _id = value;
            OnPropertyChanged(nameof(Id));
        }
    }

    [Browsable(false)]
    public long EventId
    {
        get => _eventId;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _eventId = value;
            OnPropertyChanged(nameof(EventId));
        }
    }

    [Category("Divers")]
    [DisplayName("Name")]
    [Description("Session name.")]
    [PropertyOrder(1)]
    [Browsable(true)]
    [Required]
    public string Name
    {
        get => _name;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _name = value;
            OnPropertyChanged(nameof(Name));
        }
    }

    [Category("Divers")]
    [DisplayName("Session date (UTC)")]
    [Description("Session date as UTC.")]
    [PropertyOrder(2)]
    [Browsable(true)]
    public DateTime DateSession
    {
        get => _dateSession;
        set
        {
            // Every setter in this class that checks IsReadOnly throws whatever
            // GetNoEditableException returns, before any field changes.
            if (IsReadOnly) throw GetNoEditableException();
            _dateSession = value;
            OnPropertyChanged(nameof(DateSession));
            // DateSessionLocalTime is computed from this field, so its notification is raised too,
            // or a bound local-time view would go stale.
            OnPropertyChanged(nameof(DateSessionLocalTime));
        }
    }

    [Category("Divers")]
    [DisplayName("Session date (local)")]
    [Description("Session date as local time.")]
    [PropertyOrder(3)]
    [Browsable(true)]
    public DateTime DateSessionLocalTime
    {
        get => DateTimeHelper.UtcToLocal(DateSession);
        // The setter goes through DateSession, so a local-time edit gets the same read-only check
        // and both notifications.
        set => DateSession = DateTimeHelper.LocalToUtc(value);
    }

    [Category("Divers")]
    [DisplayName("Description")]
    [Description("Session description.")]
    [PropertyOrder(4)]
    [Browsable(true)]
    public string Description
    {
        get => _description;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _description = value;
            OnPropertyChanged(nameof(Description));
        }
    }

    [Category("Divers")]
    [DisplayName("Type")]
    [Description("Session type. For example : Practice, Qualif, Race")]
    [PropertyOrder(5)]
    [Browsable(true)]
    public SessionType SessionType
    {
        get => _sessionType;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _sessionType = value;
            OnPropertyChanged(nameof(SessionType));
        }
    }

    [Category("Divers")]
    [DisplayName("Duration type")]
    [Description("Session duration type. For example : Duration, Distance, or both")]
    [PropertyOrder(6)]
    [Browsable(true)]
    [RefreshProperties(RefreshProperties.All)]
    public DurationType DurationType
    {
        get => _durationType;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _durationType = value;
            OnPropertyChanged(nameof(DurationType));
        }
    }

    [Category("Divers")]
    [DisplayName("Distance (laps)")]
    [Description("Session distance in laps if the Duration type selected is Distance.")]
    [PropertyOrder(7)]
    [Browsable(true)]
    public int SessionDistance
    {
        get => _sessionDistance;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            // A negative value is dropped silently and the old one kept, yet the notification
            // below still fires; for example, setting -5 over 20 leaves 20.
            if (value >= 0)
                _sessionDistance = value;
            OnPropertyChanged(nameof(SessionDistance));
        }
    }

    [Category("Divers")]
    [DisplayName("Duration (minutes)")]
    [Description("Session duration (minutes) if the Duration type selected is Duration.")]
    [PropertyOrder(8)]
    [Browsable(true)]
    public int SessionDuration
    {
        get => _sessionDuration;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            // Same rule as SessionDistance: negatives keep the previous duration while still
            // notifying.
            if (value >= 0)
                _sessionDuration = value;
            OnPropertyChanged(nameof(SessionDuration));
        }
    }

    [Browsable(false)]
    public long SessionDbId
    {
        get => _sessionDbId;
        set
        {
            // This setter has no IsReadOnly check, so it changes even on a read-only instance.
            _sessionDbId = value;
            OnPropertyChanged(nameof(SessionDbId));
        }
    }

    [Category("Ref. Point")]
    [DisplayName("Latitude")]
    [Description("Latitude Reference point")]
    [PropertyOrder(9)]
    [Browsable(true)]
    public double RefPointLatitudeLive
    {
        get => _refPointLatitudeLive;
        set
        {
            // Rounds to six decimals with the default banker's rounding; 45.1234567 is stored as
            // 45.123457. This setter, like the longitude one, skips the read-only check.
            _refPointLatitudeLive = Math.Round(value, 6);
            OnPropertyChanged(nameof(RefPointLatitudeLive));
        }
    }

    [Category("Ref. Point")]
    [DisplayName("Longitude")]
    [Description("Longitude Reference point")]
    [PropertyOrder(10)]
    [Browsable(true)]
    public double RefPointLongitudeLive
    {
        get => _refPointLongitudeLive;
        set
        {
            _refPointLongitudeLive = Math.Round(value, 6);
            OnPropertyChanged(nameof(RefPointLongitudeLive));
        }
    }

    [Browsable(false)]
    public string ExternalId
    {
        get => _externalId;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            _externalId = value;
            OnPropertyChanged(nameof(ExternalId));
        }
    }

    [Browsable(false)]
    public IEnumerable<long> SessionCarList => _sessionCarList;

    #endregion

    #endregion

    [Browsable(false)]
    [IgnoreDataMember]
    public object Key
    {
        get => _id;
        set
        {
            if (IsReadOnly) throw GetNoEditableException();
            if (value is null) return;
            // An unboxing cast: a boxed int or any non-long value throws InvalidCastException,
            // while null was already ignored above.
            _id = (long)value;
            OnPropertyChanged(nameof(Key));
        }
    }

    [Browsable(false)]
    [IgnoreDataMember]
    public bool IsNewEntity => _id <= 0;

    #region Methods

    /// <summary>
    /// Writes the sequence as a JSON array of numbers, for example [3, 7] becomes "[3,7]"; null
    /// input and any serializer exception both give null.
    /// </summary>
    public static string SessionCarListToJSON(IEnumerable<long> sessionCarList)
    {
        if (sessionCarList is null) return null;
        try
        {
            using MemoryStream stream = new MemoryStream();
            new DataContractJsonSerializer(typeof(List<long>)).WriteObject(stream, sessionCarList);
            var json = stream.ToArray();
            return Encoding.UTF8.GetString(json, 0, json.Length);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Reverse of SessionCarListToJSON: "[3,7]" yields a List&lt;long&gt; of 3 and 7, while null,
    /// empty or unreadable text all give null, so callers cannot tell missing input from bad input.
    /// </summary>
    public static IEnumerable<long> DeserializeSessionCarList(string sessionCarList)
    {
        if (string.IsNullOrEmpty(sessionCarList)) return null;
        try
        {
            using MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(sessionCarList));
            return new DataContractJsonSerializer(typeof(List<long>)).ReadObject(stream) as List<long>;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public void SetSessionCarList(IEnumerable<long> sessionCarList)
    {
        // Keeps the caller's collection by reference, without a read-only check or change
        // notification, so later changes to that collection show through here.
        _sessionCarList = sessionCarList;
    }

    /// <summary>
    /// Merges cars and returns whether the stored list changed; an empty or null carList returns
    /// false at once.
    /// </summary>
    public bool AddCars(IEnumerable<long> carList)
    {
        if (carList.IsNullOrEmpty()) return false;
        bool modified = false;
        if (_sessionCarList.IsNullOrEmpty())
        {
            // With no current cars the given sequence is adopted by reference as is, duplicates
            // included, and counts as a change.
            _sessionCarList = carList;
            modified = true;
        }
        else
        {
            List<long> newSessionCarList = new List<long>(_sessionCarList);
            foreach (long car in carList)
            {
                // Contains also sees cars added in this loop, so repeats inside carList are
                // dropped; existing [1,2] plus [2,3,3] becomes [1,2,3] and returns true, while
                // adding [1] returns false and keeps the old list.
                if (!newSessionCarList.Contains(car))
                {
                    newSessionCarList.Add(car);
                    modified = true;
                }
            }

            // The copy replaces the stored list only when something was added, so an unchanged
            // call keeps the same reference.
            if (modified) _sessionCarList = newSessionCarList;
        }

        return modified;
    }

    #endregion

    public override object Clone()
    {
        // The initializer sets fields directly, bypassing setters and notifications; ToList gives
        // the clone its own car list, so AddCars on one does not touch the other.
        return new Session
        {
            _id = _id,
            _dateSession = _dateSession,
            _description = _description,
            _durationType = _durationType,
            _eventId = _eventId,
            _name = _name,
            _sessionDistance = _sessionDistance,
            _sessionDuration = _sessionDuration,
            _sessionType = _sessionType,
            _refPointLatitudeLive = _refPointLatitudeLive,
            _refPointLongitudeLive = _refPointLongitudeLive,
            _externalId = _externalId,
            _sessionCarList = _sessionCarList?.ToList()
        };
    }
}
