/*
 * Holds one car's speeds for one lap and shows which of them match a best speed. Ten sector speeds
 * and a maximum sit in nullable properties, filled one at a time from SpeedAc records by their
 * type. The two best-speed arrays, per car and overall, are compared slot by slot with V1 to V10
 * to build the IsBest flag arrays. The flags are rebuilt only in the best-array setters, so the
 * speeds should be set before the best arrays for the flags to match them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel;
#pragma warning disable CA1715

public class SpeedViewModel : ViewModelBase
{
    private int _lapNumber;
    private long _carId;
    private long _sessionId;
    private double? _v1;
    private double? _v2;
    private double? _v3;
    private double? _v4;
    private double? _v5;
    private double? _v6;
    private double? _v7;
    private double? _v8;
    private double? _v9;
    private double? _v10;
    private double? _vmax;
    /// <summary>
    /// Flag arrays are indexed like the best-speed arrays: index 0 is V1 and index 9 is V10. They
    /// stay null until a non-null best array has been set.
    /// </summary>
    private bool[] _isBestCarSpeedArray;
    private bool[] _isBestOverallSpeedArray;
    private float[] _bestCarSpeedArray;
    private float[] _bestOverallSpeedArray;

    public SpeedViewModel()
    {
    }

    /// <summary>
    /// Assigns the backing fields directly, so no change notification is raised for CarId or
    /// LapNumber here.
    /// </summary>
    public SpeedViewModel(long sessionId, long carId, int lapNumber)
    {
        BeginUpdate();
        _carId = carId;
        _lapNumber = lapNumber;
        _sessionId = sessionId;
        EndUpdate();
    }

    [Display(ShortName = "Lap Number", Description = "Lap number")]
    public int LapNumber
    {
        get => _lapNumber;
        set
        {
            // Notification is raised only when the value really changes; setting the same lap
            // number again is silent.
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
        get => _carId;
        set
        {
            if (_carId != value)
            {
                _carId = value;
                OnPropertyChanged(nameof(CarId));
            }
        }
    }

    [Display(ShortName = "S1", Description = "Speed at sector 1")]
    public double? V1
    {
        get => _v1;
        set
        {
            // Nullable comparison treats null and null as equal, so clearing an already empty slot
            // raises no event. The same pattern holds for V2 to V10 and Vmax.
            if (_v1 != value)
            {
                _v1 = value;
                OnPropertyChanged(nameof(V1));
            }
        }
    }

    [Display(ShortName = "S2", Description = "Speed at sector 2")]
    public double? V2
    {
        get => _v2;
        set
        {
            if (_v2 != value)
            {
                _v2 = value;
                OnPropertyChanged(nameof(V2));
            }
        }
    }

    [Display(ShortName = "S3", Description = "Speed at sector 3")]
    public double? V3
    {
        get => _v3;
        set
        {
            if (_v3 != value)
            {
                _v3 = value;
                OnPropertyChanged(nameof(V3));
            }
        }
    }

    [Display(ShortName = "S4", Description = "Speed at sector 4")]
    public double? V4
    {
        get => _v4;
        set
        {
            if (_v4 != value)
            {
                _v4 = value;
                OnPropertyChanged(nameof(V4));
            }
        }
    }

    [Display(ShortName = "S5", Description = "Speed at sector 5")]
    public double? V5
    {
        get => _v5;
        set
        {
            if (_v5 != value)
            {
                _v5 = value;
                OnPropertyChanged(nameof(V5));
            }
        }
    }

    [Display(ShortName = "S6", Description = "Speed at sector 6")]
    public double? V6
    {
        get => _v6;
        set
        {
            if (_v6 != value)
            {
                _v6 = value;
                OnPropertyChanged(nameof(V6));
            }
        }
    }

    [Display(ShortName = "S7", Description = "Speed at sector 7")]
    public double? V7
    {
        get => _v7;
        set
        {
            if (_v7 != value)
            {
                _v7 = value;
                OnPropertyChanged(nameof(V7));
            }
        }
    }

    [Display(ShortName = "S8", Description = "Speed at sector 8")]
    public double? V8
    {
        get => _v8;
        set
        {
            if (_v8 != value)
            {
                _v8 = value;
                OnPropertyChanged(nameof(V8));
            }
        }
    }

    [Display(ShortName = "S9", Description = "Speed at sector 9")]
    public double? V9
    {
        get => _v9;
        set
        {
            if (_v9 != value)
            {
                _v9 = value;
                OnPropertyChanged(nameof(V9));
            }
        }
    }

    [Display(ShortName = "S10", Description = "Speed at sector 10")]
    public double? V10
    {
        get => _v10;
        set
        {
            if (_v10 != value)
            {
                _v10 = value;
                OnPropertyChanged(nameof(V10));
            }
        }
    }

    [Display(ShortName = "VMax", Description = "Max Speed")]
    public double? Vmax
    {
        get => _vmax;
        set
        {
            if (_vmax != value)
            {
                _vmax = value;
                OnPropertyChanged(nameof(Vmax));
            }
        }
    }

    public float[] BestCarSpeedArray
    {
        get => _bestCarSpeedArray;
        set
        {
            // When ArraysEqual reports a match, no flags are rebuilt and no event is raised.
            if (!ArrayHelper.ArraysEqual(_bestCarSpeedArray, value))
            {
                _bestCarSpeedArray = value;
                // Rebuilds the overall flags as well, using the current BestOverallSpeedArray.
                // Only the car-side flag change is announced below.
                UpdadeIsbestOverallSpeed();
                UpdadeIsBestCarSpeed();
                OnPropertyChanged(nameof(BestCarSpeedArray));
                OnPropertyChanged(nameof(IsBestCarSpeedArray));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public bool[] IsBestCarSpeedArray => _isBestCarSpeedArray;

    public float[] BestOverallSpeedArray
    {
        get => _bestOverallSpeedArray;
        set
        {
            // Changing the overall best rebuilds only the overall flags; the car flags keep their
            // last values.
            if (!ArrayHelper.ArraysEqual(_bestOverallSpeedArray, value))
            {
                _bestOverallSpeedArray = value;
                UpdadeIsbestOverallSpeed();
                OnPropertyChanged(nameof(BestOverallSpeedArray));
                OnPropertyChanged(nameof(IsBestOverallSpeedArray));
            }
        }
    }

    [Display(AutoGenerateField = false)]
    public bool[] IsBestOverallSpeedArray => _isBestOverallSpeedArray;

    public void NotifyPropertyChanged(string propName)
    {
        // A null or empty name is ignored, so no event with an empty property name is raised.
        if (!string.IsNullOrEmpty(propName)) OnPropertyChanged(propName);
    }

    /// <summary>
    /// Each property setter raises its own notification, but only for slots that held a value. The
    /// IsBest flag arrays are not rebuilt here and keep their previous contents.
    /// </summary>
    public void ResetSpeed()
    {
        V1 = null;
        V2 = null;
        V3 = null;
        V4 = null;
        V5 = null;
        V6 = null;
        V7 = null;
        V8 = null;
        V9 = null;
        V10 = null;
        Vmax = null;
    }

    public void SetSpeedAc(SpeedAc speed)
    {
        // A null record is ignored and nothing changes.
        if (speed == null) return;
        try
        {
            // Writes the field directly, so LapNumber changes without a notification.
            _lapNumber = speed.LapNumber;
            // Only the slot named by SpeedAcType is written. A type without a matching case leaves
            // every slot unchanged.
            switch (speed.SpeedAcType)
            {
                case SpeedType.V1:
                    V1 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V2:
                    V2 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V3:
                    V3 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V4:
                    V4 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V5:
                    V5 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V6:
                    V6 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V7:
                    V7 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V8:
                    V8 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V9:
                    V9 = speed.SpeedAcInfo;
                    break;
                case SpeedType.V10:
                    V10 = speed.SpeedAcInfo;
                    break;
                case SpeedType.VMax:
                    Vmax = speed.SpeedAcInfo;
                    break;
            }
        }
        catch (Exception)
        {
        }
    }

    public void SetSpeedAcCalculationResult(CalculationResult result)
    {
        try
        {
            // A null result sets BestCarSpeedArray to null. CompareSpeeds then returns null for
            // the car flags, so the previous car flags are kept. The overall flags are still
            // rebuilt against BestOverallSpeedArray.
            BestCarSpeedArray = result?.GetBestCarSpeedArray();
        }
        catch (Exception)
        {
        }
    }

    public override string ToString()
    {
        return $"Car {CarId} : Lap {LapNumber}";
    }

    /// <summary>
    /// Replaces the car flags only when a comparison array was produced. A null BestCarSpeedArray
    /// leaves the old flags in place.
    /// </summary>
    private void UpdadeIsBestCarSpeed()
    {
        var valueForBoolArray = CompareSpeeds(BestCarSpeedArray);
        if (valueForBoolArray != null)
            _isBestCarSpeedArray = valueForBoolArray;
    }

    /// <summary>
    /// Same rule for the overall flags: a null BestOverallSpeedArray keeps the previous overall
    /// flags.
    /// </summary>
    private void UpdadeIsbestOverallSpeed()
    {
        var valueForBoolArray = CompareSpeeds(BestOverallSpeedArray);
        if (valueForBoolArray != null)
            _isBestOverallSpeedArray = valueForBoolArray;
    }

    /// <summary>
    /// Returns null for a null input and an empty array for an empty input. Otherwise it returns
    /// one flag per element. Each of the first ten elements is compared for exact equality with V1
    /// to V10, with the float widened to double. A null speed never matches. Elements past index 9
    /// stay false. Example: with bestSpeeds {250f, 260f, 270f}, V1 = 250, V2 = null and V3 = 271,
    /// the result is {true, false, false}.
    /// </summary>
    private bool[] CompareSpeeds(float[] bestSpeeds)
    {
        bool[] valueForBoolArray = null;
        if (bestSpeeds != null)
        {
            valueForBoolArray = new bool[bestSpeeds.Length];
            // Each length check guards its index, so arrays shorter than ten elements are compared
            // only as far as they reach.
            if (bestSpeeds.Length > 0)
                valueForBoolArray![0] = bestSpeeds[0] == V1;
            if (bestSpeeds.Length > 1)
                valueForBoolArray![1] = bestSpeeds[1] == V2;
            if (bestSpeeds.Length > 2)
                valueForBoolArray![2] = bestSpeeds[2] == V3;
            if (bestSpeeds.Length > 3)
                valueForBoolArray![3] = bestSpeeds[3] == V4;
            if (bestSpeeds.Length > 4)
                valueForBoolArray![4] = bestSpeeds[4] == V5;
            if (bestSpeeds.Length > 5)
                valueForBoolArray![5] = bestSpeeds[5] == V6;
            if (bestSpeeds.Length > 6)
                valueForBoolArray![6] = bestSpeeds[6] == V7;
            if (bestSpeeds.Length > 7)
                valueForBoolArray![7] = bestSpeeds[7] == V8;
            if (bestSpeeds.Length > 8)
                valueForBoolArray![8] = bestSpeeds[8] == V9;
            if (bestSpeeds.Length > 9)
                valueForBoolArray![9] = bestSpeeds[9] == V10;
        }

        // Null here tells both Updade methods to keep their existing flag arrays.
        return valueForBoolArray;
    }
}
