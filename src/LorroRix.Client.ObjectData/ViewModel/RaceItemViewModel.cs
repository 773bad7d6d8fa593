/*
 * Holds one race item for binding and editing: identifiers, name, type, passing and received
 * timestamps, race time, sector, stop time and an optional value. Each timestamp is stored once as
 * a long field and shown again as a local long, a UTC DateTime and a local DateTime. Because those
 * views are computed from the raw field, each raw setter raises change notifications for every
 * property derived from it. Writes to a derived DateTime flow back through the raw setter, which
 * is the only place the timestamp is stored and notified. IsReadOnly makes editability depend on
 * the item type, and Clone copies the backing fields into a new instance.
 */
using System;
using System.ComponentModel;
using LorroRix.StaticData;
using Atom.Mvp;
using System.ComponentModel.DataAnnotations;
using Atom.Core;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class RaceItemViewModel : ReadOnlyViewModelBase
    {
        #region Properties       
                
        /// <summary>
        /// Only the constructors and Clone write these fields directly; elsewhere they change
        /// through the setters, which raise PropertyChanged.
        /// </summary>
        private long _id;
        private long _sessionId;
        private string _name;
        private ItemType _itemType;
        /// <summary>
        /// The DateTime getters divide the raw timestamps by 1000 using integer division before
        /// converting them, so any remainder is lost: 1500 and 1999 both become 1.
        /// </summary>
        private long _passingTime;
        private double _raceTime;
        private long _receivedTime;
        private string _sectorId;
        private double _totalStoppedTime;
        private double? _valueDouble;

        #endregion

        #region Constructor
        public RaceItemViewModel() { }
        /// <summary>
        /// Sets the two identity fields directly, so no PropertyChanged is raised; every other
        /// field keeps its default.
        /// </summary>
        public RaceItemViewModel(long id, long sessionId)
        {
            _id = id;
            _sessionId = sessionId;
        }

        #endregion

        #region publics

        [Display(AutoGenerateField = false)]
        public long Id
        {
            get { return _id; }
            set
            {
                // Each setter compares first, so writing the same value again raises nothing and
                // bound views are not refreshed for no-op writes.
                if (_id != value)
                {                    
                        _id = value;
                        OnPropertyChanged("Id");                    
                }
            }
        }

        [Display(AutoGenerateField = false)]
        public long SessionId
        {
            get { return _sessionId; }
            set
            {
                if (_sessionId != value)
                {
                        _sessionId = value;
                        OnPropertyChanged("SessionId");                    
                }
            }
        }

        [Display(ShortName = "Name", Description = "Item name")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        [Display(ShortName = "Type", Description = "Item type")]
        public ItemType ItemType
        {
            get { return _itemType; }
            set
            {
                if (_itemType != value)
                {
                    _itemType = value;
                    OnPropertyChanged("ItemType");
                    // IsReadOnly is computed from _itemType, so it is re-announced whenever the
                    // type changes; otherwise bound editors would keep a stale lock state.
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        [Display(ShortName = "PassingTime (UTC)", Description = "Passing time (UTC)")]
        public long PassingTime
        {
            get { return _passingTime; }
            set
            {
                if (_passingTime != value)
                {                    
                        _passingTime = value;
                        // Three other properties are computed from _passingTime, so each one is
                        // notified here; a new derived property needs its name added to this list.
                        OnPropertyChanged("PassingTime");
                        OnPropertyChanged("PassingTimeDateTime");
                        OnPropertyChanged("LocalTimeDateTime");
                        OnPropertyChanged("PassingTimeLocal");                    
                }
            }
        }

        [Display(ShortName = "PassingTime (local)", Description = "Passing time as local time")]
        public long PassingTimeLocal
        {
            get { return _passingTime.UtcToLocal(); }
        }

        [Display(ShortName = "Passing time (UTC)", Description = "Passing time as UTC")]
        public DateTime PassingTimeDateTime
        {
            get { return (_passingTime / 1000).UnixTimeStampToDateTime(); }
            // Converts the value back to the raw long through the PassingTime setter, which raises
            // all four passing-time notifications.
            set { PassingTime = value.ConvertDateTimeToLongUnixEpochMilliseconde(); }
        }

        [Display(ShortName = "Passing time (local)", Description = "Passing time as local time")]
        public DateTime LocalTimeDateTime
        {
            get
            {
                // Reads through PassingTimeDateTime, so the same divide-by-1000 truncation applies
                // here.
                return PassingTimeDateTime.UtcToLocal();
            }
            set
            {
                // The chain runs local to UTC, then the PassingTimeDateTime setter, then the
                // PassingTime setter; only that last step stores a value and raises notifications.
                PassingTimeDateTime = value.LocalToUtc();
            }
        }

        [Display(ShortName = "Racetime", Description = "Race time")]
        public double RaceTime
        {
            get { return _raceTime; }
            set
            {
                if (_raceTime != value)
                {
                    _raceTime = value;
                    OnPropertyChanged("RaceTime");
                    // RaceTimeString is formatted from _raceTime on every read, so it is notified
                    // together with RaceTime.
                    OnPropertyChanged("RaceTimeString");
                }
            }
        }

        [Display(ShortName = "Racetime", Description = "Race time")]
        public string RaceTimeString
        {
            get { return _raceTime.DoubleToFormatedTimespan(); }
        }

        [Display(ShortName = "ReceivedTime (UTC)", Description = "Received time (UTC)")]
        public long ReceivedTime
        {
            get { return _receivedTime; }
            set
            {
                if (_receivedTime != value)
                {                    
                        _receivedTime = value;
                        // Follows the same pattern as PassingTime: every property computed from
                        // _receivedTime is notified here.
                        OnPropertyChanged("ReceivedTime");
                        OnPropertyChanged("ReceivedTimeDateTime");
                        OnPropertyChanged("LocalReceivedTimeDateTime");
                        OnPropertyChanged("ReceivedTimeLocal");                    
                }
            }
        }

        [Display(ShortName = "ReceivedTime (local)", Description = "Received time as local time")]
        public long ReceivedTimeLocal
        {
            get { return _receivedTime.UtcToLocal(); }
        }

        [Display(ShortName = "Received time (UTC)", Description = "Received time as UTC")]
        public DateTime ReceivedTimeDateTime
        {
            get { return (_receivedTime / 1000).UnixTimeStampToDateTime(); }
            set { ReceivedTime = value.ConvertDateTimeToLongUnixEpochMilliseconde(); }
        }

        [Display(ShortName = "Received time (local)", Description = "Received time as local time")]
        public DateTime LocalReceivedTimeDateTime
        {
            get
            {
                return ReceivedTimeDateTime.UtcToLocal();
            }
            set
            {
                ReceivedTimeDateTime = value.LocalToUtc();
            }
        }

        [Display(ShortName = "Value", Description = "Value (0-100)")]
        public double? ValueDouble
        {
            get { return _valueDouble; }
            set
            {
                // The comparison on double? is lifted: two nulls count as equal and raise nothing,
                // while null versus any number counts as a change.
                if (_valueDouble != value)
                {
                    _valueDouble = value;
                    OnPropertyChanged("ValueDouble");
                }
            }
        }

        [Display(ShortName = "Sector", Description = "Item sector")]
        public string SectorId
        {
            get { return _sectorId; }
            set
            {
                if (_sectorId != value)
                {
                    _sectorId = value;
                    OnPropertyChanged("SectorId");
                }
            }
        }

        [Display(ShortName = "Total stop time", Description = "Total stop time")]
        public double TotalStoppedTime
        {
            get { return _totalStoppedTime; }
            set
            {
                if (_totalStoppedTime != value)
                {
                    _totalStoppedTime = value;
                    OnPropertyChanged("TotalStoppedTime");
                }
            }
        }

        /// <summary>
        /// Only RelativeTime and Gap items can be edited, and only while the base class is not
        /// read-only; any other item type makes this true.
        /// </summary>
        [Browsable(false)]
        public bool IsReadOnly { get { return base.IsReadOnly || (_itemType != ItemType.RelativeTime && _itemType != ItemType.Gap); } }
        #endregion

        /// <summary>
        /// Sets the backing fields through the object initializer, so the new instance raises no
        /// notifications; ViewDispatcher is not copied and stays null on the clone.
        /// </summary>
        public override object Clone()
        {
            return new RaceItemViewModel(_id, _sessionId)
            {
                _receivedTime = _receivedTime,
                _itemType = _itemType,
                _name = _name,
                _passingTime = _passingTime,
                _raceTime = _raceTime,
                _sectorId = _sectorId,
                _totalStoppedTime = _totalStoppedTime,
                _valueDouble = _valueDouble
            };
        }

        /// <summary>
        /// Lets outside code raise a change for any property name, for example after updating state
        /// that the setters do not cover; null or empty names are ignored and not passed on.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (!string.IsNullOrEmpty(propName))
                OnPropertyChanged(propName);
        }

        /// <summary>Dispatcher of the view showing the item.</summary>
        public System.Windows.Threading.Dispatcher ViewDispatcher { get; set; }
    }
}
