/*
 * Wraps one RankLapResult for binding: its four values are copied into fields, each exposed
 * through a property that raises change notifications, and equality compares all four values.
 */
using System;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;

namespace LorroRix.Client.ObjectData.ViewModel;

public class RankLapResultViewModel : ViewModelBase
{
    private int _rank;
    private long _carId;
    private double _gapWithFirstCar;
    private bool _isExtrapolated;

    /// <summary>
    /// Copies the four values once, so later changes to r are not reflected, and no notifications
    /// are raised here.
    /// </summary>
    public RankLapResultViewModel(RankLapResult r)
    {
        _rank = r.Rank;
        _carId = r.CarId;
        _gapWithFirstCar = r.GapWithFirstCar;
        _isExtrapolated = r.IsExtrapolated;
    }

    #region Properties

    public int Rank
    {
        get => _rank;
        set
        {
            // Returns early on an equal value so bindings only see real changes.
            if (_rank == value) return;
            _rank = value;
            OnPropertyChanged(nameof(Rank));
        }
    }

    public long CarId
    {
        get => _carId;
        set
        {
            if (_carId == value) return;
            _carId = value;
            OnPropertyChanged(nameof(CarId));
        }
    }

    public double GapWithFirstCar
    {
        get => _gapWithFirstCar;
        set
        {
            // Uses ==, so a NaN gap never equals itself and assigning NaN again still notifies.
            if (_gapWithFirstCar == value) return;
            _gapWithFirstCar = value;
            OnPropertyChanged(nameof(GapWithFirstCar));
        }
    }

    public bool IsExtrapolated
    {
        get => _isExtrapolated;
        set
        {
            if (_isExtrapolated == value) return;
            _isExtrapolated = value;
            OnPropertyChanged(nameof(IsExtrapolated));
        }
    }

    #endregion

    public override bool Equals(object? obj)
    {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the exact runtime type, so a subclass instance never equals a base instance.
        if (obj.GetType() != GetType()) return false;
        return Equals((RankLapResultViewModel)obj);
    }
    
    /// <summary>
    /// Combines the same four fields Equals compares, so equal instances hash alike.
    /// </summary>
    public override int GetHashCode() => (((_rank * 397) ^ _carId.GetHashCode()) * 397 ^ _gapWithFirstCar.GetHashCode()) * 397 ^ _isExtrapolated.GetHashCode();

    /// <summary>
    /// Unlike the setter, double.Equals treats two NaN gaps as equal.
    /// </summary>
    protected bool Equals(RankLapResultViewModel other) => _rank == other._rank &&
                                                       _carId == other._carId &&
                                                       _gapWithFirstCar.Equals(other._gapWithFirstCar) &&
                                                       _isExtrapolated.Equals(other._isExtrapolated);
}
