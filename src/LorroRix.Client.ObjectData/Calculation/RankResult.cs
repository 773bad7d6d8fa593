/*
 * Holds one car's ranking entry: its rank, car and driver ids, gaps in time and in laps to the
 * first, front and following cars, two flags, and an optional GapCalculationDetails. Each of the
 * twelve setters throws the exception from GetNoEditableException while IsReadOnly is set, and
 * calls OnPropertyChanged only when the stored value changes. Clone builds a new instance of the
 * runtime type and copies the backing fields, deep-copying the details. Equals and GetHashCode
 * cover the same twelve fields.
 */
using Atom.Mvp;
using System.Diagnostics.CodeAnalysis;


namespace LorroRix.Client.ObjectData.Calculation;


public class RankResult : ReadOnlyViewModelBase
{
    /// <summary>
    /// Clone, Equals and GetHashCode read and write these backing fields directly instead of going
    /// through the setters, so a new field must be added to all three.
    /// </summary>
    private int _rank;
    private long _carId;
    private long _drvId;
    private double _gapWithFirstCar;
    private bool _isValidGapWithFirstCar;
    private double _gapWithFrontCar;
    private double _gapWithFollowingCar;
    private int _gapWithFirstCarLaps;
    private int _gapWithFrontCarLaps;
    private int _gapWithFollowingCarLaps;
    private bool _isExtrapolated;
    /// <summary>
    /// Null means no details; Equals and GetHashCode each handle the null case separately from a
    /// present value.
    /// </summary>
    private GapCalculationDetails? _gapCalculationDetails;

    public RankResult()
    {
        // This flag is inherited, not declared here, and is set to false for every new instance,
        // including the copies Clone creates through Activator.CreateInstance.
        _usePropertyChanged = false;
    }

    public int Rank
    {
        get { return _rank; }
        set
        {
            // The read-only check runs before the change test, so even assigning the current value
            // throws while the instance is read-only; every setter below follows this same order.
            if (IsReadOnly)
                throw GetNoEditableException();

            // Assigning the value already held raises no notification.
            if (_rank != value)
            {
                _rank = value;
                OnPropertyChanged(nameof(Rank));
            }
        }
    }

    public long CarId
    {
        get { return _carId; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_carId != value)
            {
                _carId = value;
                OnPropertyChanged(nameof(CarId));
            }
        }
    }

    public long DrvId
    {
        get { return _drvId; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_drvId != value)
            {
                _drvId = value;
                OnPropertyChanged(nameof(DrvId));
            }
        }
    }

    public double GapWithFirstCar
    {
        get { return _gapWithFirstCar; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            // For doubles, != is true when both sides are NaN, so assigning NaN over NaN still
            // raises a notification.
            if (_gapWithFirstCar != value)
            {
                _gapWithFirstCar = value;
                OnPropertyChanged(nameof(GapWithFirstCar));
            }
        }
    }

    /// <summary>
    /// Some dataProvider like LiveTiming and Session file dont interpre the GapWithFirstCar correctly
    /// This property is used to indicate if the GapWithFirstCar property is valid or not
    /// </summary>
    public bool IsValidGapWithFirstCar
    {
        // Stored independently of GapWithFirstCar; setting either one leaves the other unchanged.
        get { return _isValidGapWithFirstCar; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_isValidGapWithFirstCar != value)
            {
                _isValidGapWithFirstCar = value;
                OnPropertyChanged(nameof(IsValidGapWithFirstCar));
            }
        }
    }

    public double GapWithFrontCar
    {
        get { return _gapWithFrontCar; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_gapWithFrontCar != value)
            {
                _gapWithFrontCar = value;
                OnPropertyChanged(nameof(GapWithFrontCar));
            }
        }
    }

    public double GapWithFollowingCar
    {
        get { return _gapWithFollowingCar; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_gapWithFollowingCar != value)
            {
                _gapWithFollowingCar = value;
                OnPropertyChanged(nameof(GapWithFollowingCar));
            }
        }
    }

    public int GapWithFirstCarLaps
    {
        get { return _gapWithFirstCarLaps; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_gapWithFirstCarLaps != value)
            {
                _gapWithFirstCarLaps = value;
                OnPropertyChanged(nameof(GapWithFirstCarLaps));
            }
        }
    }

    public int GapWithFrontCarLaps
    {
        get { return _gapWithFrontCarLaps; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_gapWithFrontCarLaps != value)
            {
                _gapWithFrontCarLaps = value;
                OnPropertyChanged(nameof(GapWithFrontCarLaps));
            }
        }
    }

    public int GapWithFollowingCarLaps
    {
        get { return _gapWithFollowingCarLaps; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_gapWithFollowingCarLaps != value)
            {
                _gapWithFollowingCarLaps = value;
                OnPropertyChanged(nameof(GapWithFollowingCarLaps));
            }
        }
    }

    /// <summary>
    /// Indicates if the rank is cleary exceded by extrapolation (we calculate X lap is breaking the limit)
    /// Set to true only if the gap was extrapolated
    /// </summary>
    public bool IsExtrapolated
    {
        get { return _isExtrapolated; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            if (_isExtrapolated != value)
            {
                _isExtrapolated = value;
                OnPropertyChanged(nameof(IsExtrapolated));
            }
        }
    }

    /// <summary>
    /// Some gap calculation details
    /// </summary>
    public GapCalculationDetails? GapCalculationDetails
    {
        get { return _gapCalculationDetails; }
        set
        {
            if (IsReadOnly)
                throw GetNoEditableException();

            // The test is by reference, not by GapCalculationDetails.Equals: assigning a new
            // instance with identical values still raises a notification, while assigning null
            // over null does not.
            if (!ReferenceEquals(_gapCalculationDetails, value))
            {
                _gapCalculationDetails = value;
                OnPropertyChanged(nameof(GapCalculationDetails));
            }
        }
    }



    #region Object Overriding methods

    /// <summary>
    /// Copies the backing fields directly, which skips the read-only check and change
    /// notifications. The details are deep-copied, so the copy never shares them with this
    /// instance. The copy has the type of this instance, so a lap rank copies as a lap rank.
    /// </summary>
    public override object Clone()
    {
        // CreateInstance calls the public parameterless constructor, so a derived type without one
        // makes Clone throw.
        var result = (RankResult)Activator.CreateInstance(GetType())!;
        result._rank = this._rank;
        result._carId = this._carId;
        result._drvId = this._drvId;
        result._gapWithFirstCar = this._gapWithFirstCar;
        result._isValidGapWithFirstCar = this._isValidGapWithFirstCar;
        result._isExtrapolated = this._isExtrapolated;
        result._gapWithFollowingCar = this._gapWithFollowingCar;
        result._gapWithFrontCar = this._gapWithFrontCar;
        // Clone returns object, hence the as-cast; a null details field stays null through the ?.
        // operator.
        result._gapCalculationDetails = this._gapCalculationDetails?.Clone() as GapCalculationDetails;
        result._gapWithFirstCarLaps = this._gapWithFirstCarLaps;
        result._gapWithFollowingCarLaps = this._gapWithFollowingCarLaps;
        result._gapWithFrontCarLaps = this._gapWithFrontCarLaps;
        return result;

    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        // Requiring the exact runtime type means a RankLapResult is never equal to a RankResult
        // holding the same values.
        if (obj.GetType() != GetType())
            return false;

        return Equals((RankResult)obj);
    }

    public override int GetHashCode()
    {
        // Starts from the rank hash and folds in each field in turn as hash * 397 ^ next.
        var hashCode = _rank.GetHashCode();
        hashCode = (hashCode * 397) ^ _carId.GetHashCode();
        hashCode = (hashCode * 397) ^ _drvId.GetHashCode();
        hashCode = (hashCode * 397) ^ _gapWithFirstCar.GetHashCode();
        hashCode = (hashCode * 397) ^ _isValidGapWithFirstCar.GetHashCode();
        hashCode = (hashCode * 397) ^ _gapWithFrontCar.GetHashCode();
        hashCode = (hashCode * 397) ^ _gapWithFollowingCar.GetHashCode();
        hashCode = (hashCode * 397) ^ _gapWithFirstCarLaps.GetHashCode();
        hashCode = (hashCode * 397) ^ _gapWithFrontCarLaps.GetHashCode();
        hashCode = (hashCode * 397) ^ _gapWithFollowingCarLaps.GetHashCode();
        hashCode = (hashCode * 397) ^ _isExtrapolated.GetHashCode();
        // A null details field adds nothing, leaving the hash as it stood after _isExtrapolated.
        // Because the setters change these fields, the hash changes after any edit, so an instance
        // must not be edited while it is a key in a hash-based collection.
        if (_gapCalculationDetails != null)
            hashCode = (hashCode * 397) ^ _gapCalculationDetails.GetHashCode();

        return hashCode;
    }

    /// <summary>
    /// The gap fields are compared with double.Equals, which treats two NaN values as equal, so
    /// results whose matching gaps are both NaN can still be equal.
    /// </summary>
    protected bool Equals(RankResult other)
    {
        // The details count as equal only when both are null, or when both are present and
        // GapCalculationDetails.Equals accepts them; one null and one present makes the results
        // unequal, and unlike the setter this compares by value.
        return _rank == other._rank
            && _carId == other._carId
            && _drvId == other._drvId
            && _gapWithFirstCar.Equals(other._gapWithFirstCar)
            && _isValidGapWithFirstCar.Equals(other._isValidGapWithFirstCar)
            && _gapWithFrontCar.Equals(other._gapWithFrontCar)
            && _gapWithFollowingCar.Equals(other._gapWithFollowingCar)
            && _gapWithFirstCarLaps.Equals(other._gapWithFirstCarLaps)
            && _gapWithFrontCarLaps.Equals(other._gapWithFrontCarLaps)
            && _gapWithFollowingCarLaps.Equals(other._gapWithFollowingCarLaps)
            && _isExtrapolated.Equals(other._isExtrapolated)
            && ((_gapCalculationDetails == null && other._gapCalculationDetails == null)
            || (_gapCalculationDetails != null && other._gapCalculationDetails != null && _gapCalculationDetails.Equals(other._gapCalculationDetails)));
    }
    #endregion
}
