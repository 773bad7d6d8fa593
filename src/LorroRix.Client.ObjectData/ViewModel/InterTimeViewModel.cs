/*
 * Holds one car's intermediate times for one lap, across up to ten sectors, as a bindable view
 * model. It also holds that car's best time per sector and the session-wide best per sector. Raw
 * times arrive one at a time through SetInterTime, which routes each standard or extra-feed time
 * type to its sector slot, and GetInterTime reads them back by the same mapping. Best values
 * arrive as whole arrays, through SetInterTimeCalculationResult or the BestOverallSectorArray
 * setter, and each assignment compares them with the lap's current sector times to set per-sector
 * flags. Those flags are computed only at assignment time, so the sector times must be in place
 * first for the flags to match them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel;
public class InterTimeViewModel : ViewModelBase
{
    /// <summary>
    /// Leaves every field at its default: lap 0, car 0, no times, and the standard
    /// intermediate-time result selected rather than the extra-section one.
    /// </summary>
    public InterTimeViewModel() { }

    /// <summary>
    /// Only selects which part of a CalculationResult SetInterTimeCalculationResult reads; the
    /// session, car and lap stay at zero.
    /// </summary>
    public InterTimeViewModel(bool isXtraSectionData)
    {
        _isXtraSectionInterTimes = isXtraSectionData;
    }

    public InterTimeViewModel(long sessionId, long carId, int lapNumber)
        : base()
    {
        // The fields are written directly rather than through the properties, so none of the
        // per-property change notifications fire for these initial values; the writes sit between
        // the base class's BeginUpdate and EndUpdate calls.
        BeginUpdate();
        _sessionId = sessionId;
        _carId = carId;
        _lapNumber = lapNumber;
        EndUpdate();
    }

    /// <summary>
    /// Chains to the three-argument constructor first, so the identifiers are set before the
    /// extra-section flag is stored.
    /// </summary>
    public InterTimeViewModel(long sessionId, long carId, int lapNumber, bool isXtraSectionData)
        : this(sessionId, carId, lapNumber)
    {
        _isXtraSectionInterTimes = isXtraSectionData;
    }

    #region Fields
    private long _sessionId;
    private int _lapNumber;
    private long _carId;
    /// <summary>
    /// The current lap's time in each sector; null means no time has been received for that sector.
    /// </summary>
    private TimeSpan? _i1;
    private TimeSpan? _i2;
    private TimeSpan? _i3;
    private TimeSpan? _i4;
    private TimeSpan? _i5;
    private TimeSpan? _i6;
    private TimeSpan? _i7;
    private TimeSpan? _i8;
    private TimeSpan? _i9;
    private TimeSpan? _i10;

    /// <summary>
    /// Session-wide best per sector, where index 0 is sector 1. BestOverallSectorArray hands out
    /// this same instance rather than a copy.
    /// </summary>
    private TimeSpan?[] _bestOverallSectorArray = new TimeSpan?[10];
    /// <summary>
    /// Each flag is true when the matching best equals this lap's time in that sector. The two
    /// Improved arrays are not computed here; their setters replace them wholesale.
    /// </summary>
    private bool[] _isBestOverallSectorArray = new bool[10];
    private bool[] _isBestCarSectorArray = new bool[10];
    private bool[] _isImprovedCarSectorArray = new bool[10];
    private bool[] _isImprovedOverallSectorArray = new bool[10];

    /// <summary>
    /// This car's best per sector, filled through BestCarSectorArray and read back from it in
    /// sector order.
    /// </summary>
    private TimeSpan? _bestI1;
    private TimeSpan? _bestI2;
    private TimeSpan? _bestI3;
    private TimeSpan? _bestI4;
    private TimeSpan? _bestI5;
    private TimeSpan? _bestI6;
    private TimeSpan? _bestI7;
    private TimeSpan? _bestI8;
    private TimeSpan? _bestI9;
    private TimeSpan? _bestI10;

    /// <summary>
    /// When true, SetInterTimeCalculationResult reads the extra-section result instead of the
    /// intermediate-time result; SetInterTime and GetInterTime ignore it.
    /// </summary>
    private bool _isXtraSectionInterTimes = false;
    #endregion

    #region Props
    [Display(ShortName = "Lap Number", Description = "Lap number")]
    public int LapNumber
    {
        get { return _lapNumber; }
        set
        {
            // SetInterTime writes _lapNumber directly, so a lap number changed there raises no
            // notification through this setter.
            if (_lapNumber != value)
            {
                _lapNumber = value;
                OnPropertyChanged(nameof(LapNumber));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public long CarId
    {
        get { return _carId; }
        set
        {
            if (_carId != value)
            {
                _carId = value;
                OnPropertyChanged(nameof(CarId));
            }
        }
    }

    [Display(ShortName = "I1", Description = "Intermediate time in sector 1")]
    public TimeSpan? I1
    {
        get { return _i1; }
        set
        {
            // Also notifies I1Seconds, because that value is derived from I1; the setters for
            // sectors 2 to 10 follow the same pattern.
            if (_i1 != value)
            {
                _i1 = value;
                OnPropertyChanged(nameof(I1));
                OnPropertyChanged(nameof(I1Seconds));
            }
        }
    }

    [Display(ShortName = "I2", Description = "Intermediate time in sector 2")]
    public TimeSpan? I2
    {
        get { return _i2; }
        set
        {
            if (_i2 != value)
            {
                _i2 = value;
                OnPropertyChanged(nameof(I2));
                OnPropertyChanged(nameof(I2Seconds));
            }
        }
    }

    [Display(ShortName = "I3", Description = "Intermediate time in sector 3")]
    public TimeSpan? I3
    {
        get { return _i3; }
        set
        {
            if (_i3 != value)
            {
                _i3 = value;
                OnPropertyChanged(nameof(I3));
                OnPropertyChanged(nameof(I3Seconds));
            }
        }
    }

    [Display(ShortName = "I4", Description = "Intermediate time in sector 4")]
    public TimeSpan? I4
    {
        get { return _i4; }
        set
        {
            if (_i4 != value)
            {
                _i4 = value;
                OnPropertyChanged(nameof(I4));
                OnPropertyChanged(nameof(I4Seconds));
            }
        }
    }

    [Display(ShortName = "I5", Description = "Intermediate time in sector 5")]
    public TimeSpan? I5
    {
        get { return _i5; }
        set
        {
            if (_i5 != value)
            {
                _i5 = value;
                OnPropertyChanged(nameof(I5));
                OnPropertyChanged(nameof(I5Seconds));
            }
        }
    }

    [Display(ShortName = "I6", Description = "Intermediate time in sector 6")]
    public TimeSpan? I6
    {
        get { return _i6; }
        set
        {
            if (_i6 != value)
            {
                _i6 = value;
                OnPropertyChanged(nameof(I6));
                OnPropertyChanged(nameof(I6Seconds));
            }
        }
    }

    [Display(ShortName = "I7", Description = "Intermediate time in sector 7")]
    public TimeSpan? I7
    {
        get { return _i7; }
        set
        {
            if (_i7 != value)
            {
                _i7 = value;
                OnPropertyChanged(nameof(I7));
                OnPropertyChanged(nameof(I7Seconds));
            }
        }
    }

    [Display(ShortName = "I8", Description = "Intermediate time in sector 8")]
    public TimeSpan? I8
    {
        get { return _i8; }
        set
        {
            if (_i8 != value)
            {
                _i8 = value;
                OnPropertyChanged(nameof(I8));
                OnPropertyChanged(nameof(I8Seconds));
            }
        }
    }

    [Display(ShortName = "I9", Description = "Intermediate time in sector 9")]
    public TimeSpan? I9
    {
        get { return _i9; }
        set
        {
            if (_i9 != value)
            {
                _i9 = value;
                OnPropertyChanged(nameof(I9));
                OnPropertyChanged(nameof(I9Seconds));
            }
        }
    }

    [Display(ShortName = "I10", Description = "Intermediate time in sector 10")]
    public TimeSpan? I10
    {
        get { return _i10; }
        set
        {
            if (_i10 != value)
            {
                _i10 = value;
                OnPropertyChanged(nameof(I10));
                OnPropertyChanged(nameof(I10Seconds));
            }
        }
    }

    [Display(ShortName = "BestI1", Description = "Best intermediate time in sector 1")]
    public TimeSpan? BestI1
    {
        get { return _bestI1; }
        set
        {
            // A change here does not refresh IsBestCarSectorArray; only the BestCarSectorArray
            // setter recomputes those flags.
            if (_bestI1 != value)
            {
                _bestI1 = value;
                OnPropertyChanged(nameof(BestI1));
            }
        }
    }

    [Display(ShortName = "BestI2", Description = "Best intermediate time in sector 2")]
    public TimeSpan? BestI2
    {
        get { return _bestI2; }
        set
        {
            if (_bestI2 != value)
            {
                _bestI2 = value;
                OnPropertyChanged(nameof(BestI2));
            }
        }
    }

    [Display(ShortName = "BestI3", Description = "Best intermediate time in sector 3")]
    public TimeSpan? BestI3
    {
        get { return _bestI3; }
        set
        {
            if (_bestI3 != value)
            {
                _bestI3 = value;
                OnPropertyChanged(nameof(BestI3));
            }
        }
    }

    [Display(ShortName = "BestI4", Description = "Best intermediate time in sector 4")]
    public TimeSpan? BestI4
    {
        get { return _bestI4; }
        set
        {
            if (_bestI4 != value)
            {
                _bestI4 = value;
                OnPropertyChanged(nameof(BestI4));
            }
        }
    }

    [Display(ShortName = "BestI5", Description = "Best intermediate time in sector 5")]
    public TimeSpan? BestI5
    {
        get { return _bestI5; }
        set
        {
            if (_bestI5 != value)
            {
                _bestI5 = value;
                OnPropertyChanged(nameof(BestI5));
            }
        }
    }

    [Display(ShortName = "BestI6", Description = "Best intermediate time in sector 6")]
    public TimeSpan? BestI6
    {
        get { return _bestI6; }
        set
        {
            if (_bestI6 != value)
            {
                _bestI6 = value;
                OnPropertyChanged(nameof(BestI6));
            }
        }
    }

    [Display(ShortName = "BestI7", Description = "Best intermediate time in sector 7")]
    public TimeSpan? BestI7
    {
        get { return _bestI7; }
        set
        {
            if (_bestI7 != value)
            {
                _bestI7 = value;
                OnPropertyChanged(nameof(BestI7));
            }
        }
    }

    [Display(ShortName = "BestI8", Description = "Best intermediate time in sector 8")]
    public TimeSpan? BestI8
    {
        get { return _bestI8; }
        set
        {
            if (_bestI8 != value)
            {
                _bestI8 = value;
                OnPropertyChanged(nameof(BestI8));
            }
        }
    }

    [Display(ShortName = "BestI9", Description = "Best intermediate time in sector 9")]
    public TimeSpan? BestI9
    {
        get { return _bestI9; }
        set
        {
            if (_bestI9 != value)
            {
                _bestI9 = value;
                OnPropertyChanged(nameof(BestI9));
            }
        }
    }

    [Display(ShortName = "BestI10", Description = "Best intermediate time in sector 10")]
    public TimeSpan? BestI10
    {
        get { return _bestI10; }
        set
        {
            if (_bestI10 != value)
            {
                _bestI10 = value;
                OnPropertyChanged(nameof(BestI10));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public TimeSpan?[] BestCarSectorArray
    {
        // Builds a fresh ten-entry array on each read, so changing the returned array never
        // changes the stored bests.
        get => new TimeSpan?[]
        {
            _bestI1, _bestI2, _bestI3, _bestI4, _bestI5,
            _bestI6, _bestI7, _bestI8, _bestI9, _bestI10
        };
        set
        {
            // A non-null value must hold at least ten entries, because indexes 0 to 9 are read
            // with no length check. A shorter array throws partway, after the earlier sectors have
            // been updated and before IsBestCarSectorArray is notified.
            if (value != null)
            {
                bool newValue = false;
                bool changed = false;

                int i = 0;
                // Assigning through the property raises BestI1's own notification if it changed.
                // The flag then compares the new best with this lap's time: a best of 30.5 s with
                // I1 at 30.5 s gives true, and I1 at 31.0 s gives false. Lifted equality treats
                // two nulls as equal, so a sector with neither a best nor a time is flagged true.
                // The other nine sectors repeat these steps at their own index.
                BestI1 = value[i];
                newValue = _bestI1 == _i1;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI2 = value[i];
                newValue = _bestI2 == _i2;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI3 = value[i];
                newValue = _bestI3 == _i3;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI4 = value[i];
                newValue = _bestI4 == _i4;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI5 = value[i];
                newValue = _bestI5 == _i5;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI6 = value[i];
                newValue = _bestI6 == _i6;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI7 = value[i];
                newValue = _bestI7 == _i7;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI8 = value[i];
                newValue = _bestI8 == _i8;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI9 = value[i];
                newValue = _bestI9 == _i9;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                i++;
                BestI10 = value[i];
                newValue = _bestI10 == _i10;
                if (_isBestCarSectorArray[i] != newValue)
                {
                    _isBestCarSectorArray[i] = newValue;
                    changed = true;
                }

                // One notification covers all ten flags and is sent only when at least one of them
                // flipped; the array instance itself stays the same.
                if (changed)
                {
                    OnPropertyChanged(nameof(IsBestCarSectorArray));
                }
            }
            else
            {
                // A null value clears every best and flag and always notifies the flag array, even
                // when it was already all false.
                BestI1 = null;
                BestI2 = null;
                BestI3 = null;
                BestI4 = null;
                BestI5 = null;
                BestI6 = null;
                BestI7 = null;
                BestI8 = null;
                BestI9 = null;
                BestI10 = null;
                for (int x = 0; x < _isBestCarSectorArray.Length; x++)
                {
                    _isBestCarSectorArray[x] = false;
                }
                OnPropertyChanged(nameof(IsBestCarSectorArray));
            }
        }
    }

    /// <summary>
    /// Returns the live flag array rather than a copy, so whoever holds it sees the
    /// BestCarSectorArray setter's in-place writes.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool[] IsBestCarSectorArray => _isBestCarSectorArray;

    [Display(AutoGenerateField = false)]
    public TimeSpan?[] BestOverallSectorArray
    {
        // Returns the stored array itself; writing into it directly bypasses the comparison and
        // the notifications of the setter.
        get { return _bestOverallSectorArray; }
        set
        {
            // Indexes 5 to 9 of value are read only when value holds them, so a non-null value
            // needs at least five entries.
            if (value != null)
            {
                bool newValue = false;
                bool changed = false;

                int i = 0;
                // Each flag compares the overall best with this lap's time for the same sector,
                // for example 31.2 s against 31.2 s gives true. The flag is recomputed only when
                // that overall entry changes.
                if (_bestOverallSectorArray[i] != value[i])
                {
                    _bestOverallSectorArray[i] = value[i];
                    changed = true;
                    newValue = _bestOverallSectorArray[i] == _i1;
                    if (_isBestOverallSectorArray[i] != newValue)
                    {
                        _isBestOverallSectorArray[i] = newValue;
                    }
                }

                i++;
                if (_bestOverallSectorArray[i] != value[i])
                {
                    _bestOverallSectorArray[i] = value[i];
                    changed = true;
                    newValue = _bestOverallSectorArray[i] == _i2;
                    if (_isBestOverallSectorArray[i] != newValue)
                    {
                        _isBestOverallSectorArray[i] = newValue;
                    }
                }

                i++;
                if (_bestOverallSectorArray[i] != value[i])
                {
                    _bestOverallSectorArray[i] = value[i];
                    changed = true;
                    newValue = _bestOverallSectorArray[i] == _i3;
                    if (_isBestOverallSectorArray[i] != newValue)
                    {
                        _isBestOverallSectorArray[i] = newValue;
                    }
                }

                i++;
                if (_bestOverallSectorArray[i] != value[i])
                {
                    _bestOverallSectorArray[i] = value[i];
                    changed = true;
                    newValue = _bestOverallSectorArray[i] == _i4;
                    if (_isBestOverallSectorArray[i] != newValue)
                    {
                        _isBestOverallSectorArray[i] = newValue;
                    }
                }

                i++;
                if (_bestOverallSectorArray[i] != value[i])
                {
                    _bestOverallSectorArray[i] = value[i];
                    changed = true;
                    newValue = _bestOverallSectorArray[i] == _i5;
                    if (_isBestOverallSectorArray[i] != newValue)
                    {
                        _isBestOverallSectorArray[i] = newValue;
                    }
                }

                // Sectors 6 to 10, the same way, for the entries value holds.
                TimeSpan?[] laterSectors = [_i6, _i7, _i8, _i9, _i10];
                // i enters the loop at 5, so laterSectors[i - 5] maps index 5 to I6 and index 9 to
                // I10. For a value of length 7, only sectors 6 and 7 are compared, and sectors 8
                // to 10 keep their previous overall bests and flags.
                for (i++; i < value.Length && i < _bestOverallSectorArray.Length; i++)
                {
                    if (_bestOverallSectorArray[i] != value[i])
                    {
                        _bestOverallSectorArray[i] = value[i];
                        changed = true;
                        newValue = _bestOverallSectorArray[i] == laterSectors[i - 5];
                        if (_isBestOverallSectorArray[i] != newValue)
                        {
                            _isBestOverallSectorArray[i] = newValue;
                        }
                    }
                }
                //If there is a change trigger OnPropertyChanged
                if (changed)
                {
                    // Both names are raised because the flag array and the best array are the same
                    // instances as before, changed in place.
                    OnPropertyChanged(nameof(IsBestOverallSectorArray));
                    OnPropertyChanged(nameof(BestOverallSectorArray));
                }
            }
            else
            {
                // Null clears all ten entries and flags, then notifies whether or not anything was
                // set before.
                for (int x = 0; x < _bestOverallSectorArray.Length; x++)
                {
                    _bestOverallSectorArray[x] = null;
                    _isBestOverallSectorArray[x] = false;
                }
                OnPropertyChanged(nameof(IsBestOverallSectorArray));
                OnPropertyChanged(nameof(BestOverallSectorArray));
            }
        }
    }

    /// <summary>
    /// The setter swaps in the given array without raising a notification. The
    /// BestOverallSectorArray setter then writes flags into that array by index, up to index 9, so
    /// the new array needs at least ten entries.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool[] IsBestOverallSectorArray { get => _isBestOverallSectorArray; set => _isBestOverallSectorArray = value; }

    [Display(AutoGenerateField = false)]
    public bool[] IsImprovedCarSectorArray
    {
        get { return _isImprovedCarSectorArray; }
        set
        {
            // When ArraysEqual reports a difference, the passed array is kept by reference rather
            // than copied, and one notification is raised. IsImprovedOverallSectorArray below
            // follows the same rule.
            if (!_isImprovedCarSectorArray.ArraysEqual<bool>(value))
            {
                _isImprovedCarSectorArray = value;
                OnPropertyChanged(nameof(IsImprovedCarSectorArray));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public bool[] IsImprovedOverallSectorArray
    {
        get { return _isImprovedOverallSectorArray; }
        set
        {
            if (!_isImprovedOverallSectorArray.ArraysEqual<bool>(value))
            {
                _isImprovedOverallSectorArray = value;
                OnPropertyChanged(nameof(IsImprovedOverallSectorArray));
            }
        }
    }

    /// <summary>
    /// Looks only at sectors 1 to 3, and none of the sector setters raises a notification for this
    /// property.
    /// </summary>
    [Display(AutoGenerateField = false)]
    public bool HasIntertimeValue => _i1 != null || _i2 != null || _i3 != null;

    /// <summary>
    /// Converts with TotalSeconds, so a time of 1 minute 2.5 seconds gives 62.5; a missing time
    /// stays null.
    /// </summary>
    [Display(ShortName = "I1", Description = "Intermediate time in sector 1")]
    public double? I1Seconds => I1?.TotalSeconds;

    [Display(ShortName = "I2", Description = "Intermediate time in sector 2")]
    public double? I2Seconds => I2?.TotalSeconds;

    [Display(ShortName = "I3", Description = "Intermediate time in sector 3")]
    public double? I3Seconds => I3?.TotalSeconds;

    [Display(ShortName = "I4", Description = "Intermediate time in sector 4")]
    public double? I4Seconds => I4?.TotalSeconds;

    [Display(ShortName = "I5", Description = "Intermediate time in sector 5")]
    public double? I5Seconds => I5?.TotalSeconds;

    [Display(ShortName = "I6", Description = "Intermediate time in sector 6")]
    public double? I6Seconds => I6?.TotalSeconds;

    [Display(ShortName = "I7", Description = "Intermediate time in sector 7")]
    public double? I7Seconds => I7?.TotalSeconds;

    [Display(ShortName = "I8", Description = "Intermediate time in sector 8")]
    public double? I8Seconds => I8?.TotalSeconds;

    [Display(ShortName = "I9", Description = "Intermediate time in sector 9")]
    public double? I9Seconds => I9?.TotalSeconds;

    [Display(ShortName = "I10", Description = "Intermediate time in sector 10")]
    public double? I10Seconds => I10?.TotalSeconds;
    #endregion

    #region Methods
    /// <summary>
    /// Only allow to modify VM itself
    /// </summary>
    public void NotifyPropertyChanged(string propName)
    {
        // Null or empty names are ignored rather than passed on to the base notification.
        if (!string.IsNullOrEmpty(propName))
        {
            OnPropertyChanged(propName);
        }
    }

    /// <summary>
    /// Clears the ten sector times through their setters, so each sector that held a value raises
    /// its own notification and its Seconds notification. The bests and all flag arrays are left as
    /// they were, and the flags are not recomputed against the cleared times.
    /// </summary>
    public void ResetInter()
    {
        I1 = null;
        I2 = null;
        I3 = null;
        I4 = null;
        I5 = null;
        I6 = null;
        I7 = null;
        I8 = null;
        I9 = null;
        I10 = null;
    }

    public void SetInterTime(InterTime inter)
    {
        // A null entry is ignored, and the lap number is not touched.
        if (inter == null)
        {
            return;
        }

        // Any exception from the time conversion or a setter is swallowed; by then the lap number
        // may already have been overwritten.
        try
        {
            // Written to the field without a notification, and updated even when the time type
            // matches no sector.
            _lapNumber = inter.LapNumber;
            var time = inter.IntermediaryTime.DoubleMsToTimeSpan();
            // Standard and extra-feed types share one slot per sector, so whichever arrives last
            // for a sector is the one kept. Any other type falls to default and stores nothing.
            switch (inter.TimeType)
            {
                case TimeType.I1:                               //Sector times now all stored as intermediate times
                case TimeType.XTRAFEED_I1:
                    I1 = time;
                    break;
                case TimeType.I2:
                case TimeType.XTRAFEED_I2:
                    I2 = time;
                    break;
                case TimeType.I3:
                case TimeType.XTRAFEED_I3:
                    I3 = time;
                    break;
                case TimeType.I4:
                case TimeType.XTRAFEED_I4:
                    I4 = time;
                    break;
                case TimeType.I5:
                case TimeType.XTRAFEED_I5:
                    I5 = time;
                    break;
                case TimeType.I6:
                case TimeType.XTRAFEED_I6:
                    I6 = time;
                    break;
                case TimeType.I7:
                case TimeType.XTRAFEED_I7:
                    I7 = time;
                    break;
                case TimeType.I8:
                case TimeType.XTRAFEED_I8:
                    I8 = time;
                    break;
                case TimeType.I9:
                case TimeType.XTRAFEED_I9:
                    I9 = time;
                    break;
                case TimeType.I10:
                case TimeType.XTRAFEED_I10:
                    I10 = time;
                    break;
                default:
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reverses the SetInterTime mapping: both type families for a sector return the same stored
    /// time, and an unmatched type or an empty sector yields null.
    /// </summary>
    public TimeSpan? GetInterTime(TimeType timeType)
    {
        try
        {
            switch (timeType)
            {
                case TimeType.I1:                               //Sector times now all stored as intermediate times
                case TimeType.XTRAFEED_I1:
                    return I1;
                case TimeType.I2:
                case TimeType.XTRAFEED_I2:
                    return I2;
                case TimeType.I3:
                case TimeType.XTRAFEED_I3:
                    return I3;
                case TimeType.I4:
                case TimeType.XTRAFEED_I4:
                    return I4;
                case TimeType.I5:
                case TimeType.XTRAFEED_I5:
                    return I5;
                case TimeType.I6:
                case TimeType.XTRAFEED_I6:
                    return I6;
                case TimeType.I7:
                case TimeType.XTRAFEED_I7:
                    return I7;
                case TimeType.I8:
                case TimeType.XTRAFEED_I8:
                    return I8;
                case TimeType.I9:
                case TimeType.XTRAFEED_I9:
                    return I9;
                case TimeType.I10:
                case TimeType.XTRAFEED_I10:
                    return I10;
                default:
                    break;
            }
        }
        catch (Exception)
        {
        }

        return null;
    }

    public void SetInterTimeCalculationResult(CalculationResult result)
    {
        // Exceptions are swallowed, so a best array shorter than ten entries leaves the partial
        // update described on the BestCarSectorArray setter.
        try
        {
            // The flag set at construction picks the source; a null result or a missing part ends
            // in a null array, and nothing is assigned.
            var calc = _isXtraSectionInterTimes ? result?.XtraSectionTimeResult : result?.InterTimeResult;
            var bestCarSectorArray = calc?.GetBestSectorArrayAsTimeSpan(true);
            // A null array leaves the existing bests and flags untouched; clearing them takes an
            // explicit null assignment to BestCarSectorArray.
            if (bestCarSectorArray != null)
            {
                // The flags compare against the sector times present at this moment, so this call
                // has to come after the lap's times are set through SetInterTime for the flags to
                // reflect them.
                BestCarSectorArray = bestCarSectorArray;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Car 12 on lap 3, for example, gives "Car 12 : Lap 3".
    /// </summary>
    public override string ToString()
    {
        return $"Car {CarId} : Lap {LapNumber}";
    }
    #endregion
}
