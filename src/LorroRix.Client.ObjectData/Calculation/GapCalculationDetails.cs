/*
 * Stores the intermediate values of a gap calculation between one car and a reference car. Only
 * the constructor assigns the properties, and their setters are private, so an instance does not
 * change once built. IsValid accepts an instance only when none of the six double values is NaN
 * and the lap delta is zero or more, and CreateInvalidGapCalculationDetails builds an instance
 * that fails it for a given car id. Clone, Equals and GetHashCode all work over the same eight
 * values, which lets RankResult deep-copy and compare the details it holds.
 */
namespace LorroRix.Client.ObjectData.Calculation;

using System;

/// <summary>
/// Represents the available field of the <see cref="LorroRix.Client.ObjectData.Calculation.RankResult"/> class,
/// Used to have the details of the gap calculation as a child class to the RankResult class.
/// </summary>
public class GapCalculationDetails : ICloneable
{
    /// <summary>
    /// Arguments are positional and six of them share the double type, so a swapped pair still
    /// compiles; Clone and CreateInvalidGapCalculationDetails both depend on this order, in which
    /// the gap total comes before the lap-time delta.
    /// </summary>
    public GapCalculationDetails(long carId, double distanceNormalized
        , double currentCarCommonLastLoopRacetimeWithRefCar
        , double refCarCommonLastLoopRacetimeWithRefCar
        , double gapCommonLastLoopWithRefCar
        , double gapTotalWithRefCar
        , double deltaLaptimeWithRefCar
        , int deltaNormalizedLapWithRefCar)
    {
        CarId = carId;
        DistanceNormalized = distanceNormalized;
        CurrentCarCommonLastLoopRacetimeWithRefCar = currentCarCommonLastLoopRacetimeWithRefCar;
        RefCarCommonLastLoopRacetimeWithRef = refCarCommonLastLoopRacetimeWithRefCar;
        GapCommonLastLoopWithRefCar = gapCommonLastLoopWithRefCar;
        DeltaLaptimeWithRefCar = deltaLaptimeWithRefCar;
        GapTotalWithRefCar = gapTotalWithRefCar;
        DeltaNormalizedLapWithRefCar = deltaNormalizedLapWithRefCar;
    }


    public long CarId { get; private set; }
    public double DistanceNormalized { get; private set; }
    public double CurrentCarCommonLastLoopRacetimeWithRefCar { get; private set; }
    public double RefCarCommonLastLoopRacetimeWithRef { get; private set; }
    public double GapCommonLastLoopWithRefCar { get; private set; }
    public double GapTotalWithRefCar { get; private set; }
    public double DeltaLaptimeWithRefCar { get; private set; }
    public int DeltaNormalizedLapWithRefCar { get; private set; }
    /// <summary>
    /// Only NaN is tested, so infinite values pass; any negative lap delta fails while zero is
    /// accepted, which is how the -1 from CreateInvalidGapCalculationDetails is caught.
    /// </summary>
    public bool IsValid
    {
        get
        {
            return !double.IsNaN(DistanceNormalized)
                && !double.IsNaN(CurrentCarCommonLastLoopRacetimeWithRefCar)
                && !double.IsNaN(RefCarCommonLastLoopRacetimeWithRef)
                && !double.IsNaN(GapCommonLastLoopWithRefCar)
                && !double.IsNaN(GapTotalWithRefCar)
                && !double.IsNaN(DeltaLaptimeWithRefCar)
                && DeltaNormalizedLapWithRefCar >= 0;
        }
    }

    
    /// <summary>
    /// Example: CreateInvalidGapCalculationDetails(12) keeps car id 12 while IsValid returns false,
    /// both because DistanceNormalized is NaN and because the lap delta is -1.
    /// </summary>
    public static GapCalculationDetails CreateInvalidGapCalculationDetails(long carId)
    {
        return new GapCalculationDetails(carId, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, -1);
    }

    #region Object Overriding methods

    /// <summary>
    /// Because the properties never change after construction, a new instance built from the same
    /// eight values is a full copy.
    /// </summary>
    public object Clone()
    {
        return new GapCalculationDetails(CarId, DistanceNormalized
            , CurrentCarCommonLastLoopRacetimeWithRefCar
            , RefCarCommonLastLoopRacetimeWithRef
            , GapCommonLastLoopWithRefCar
            , GapTotalWithRefCar
            , DeltaLaptimeWithRefCar
            , DeltaNormalizedLapWithRefCar);
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (ReferenceEquals(this, obj))
            return true;

        // Requiring the exact runtime type means an instance of a derived type never equals a base
        // instance with the same values.
        if (obj.GetType() != GetType())
            return false;

        return Equals((GapCalculationDetails)obj);
    }

    public override int GetHashCode()
    {
        // 0 * 397 is 0, so the first XOR leaves the CarId hash; each later step multiplies the
        // running value by 397 and XORs in the next property, and unchecked lets the
        // multiplication wrap on overflow instead of throwing.
        return unchecked((((((((0 * 397
            ^ CarId.GetHashCode()) * 397
            ^ DistanceNormalized.GetHashCode()) * 397
            ^ CurrentCarCommonLastLoopRacetimeWithRefCar.GetHashCode()) * 397
            ^ RefCarCommonLastLoopRacetimeWithRef.GetHashCode()) * 397
            ^ GapCommonLastLoopWithRefCar.GetHashCode()) * 397
            ^ GapTotalWithRefCar.GetHashCode()) * 397
            ^ DeltaLaptimeWithRefCar.GetHashCode()) * 397
            ^ DeltaNormalizedLapWithRefCar.GetHashCode()
            );
    }

    /// <summary>
    /// The null test comes first, so this protected overload returns false rather than throwing
    /// when called directly with null.
    /// </summary>
    protected bool Equals(GapCalculationDetails other)
    {
        return other is not null
            && CarId == other.CarId
            && CurrentCarCommonLastLoopRacetimeWithRefCar == other.CurrentCarCommonLastLoopRacetimeWithRefCar
            && RefCarCommonLastLoopRacetimeWithRef == other.RefCarCommonLastLoopRacetimeWithRef
            && DeltaLaptimeWithRefCar == other.DeltaLaptimeWithRefCar
            && DistanceNormalized == other.DistanceNormalized
            && GapCommonLastLoopWithRefCar == other.GapCommonLastLoopWithRefCar
            && GapTotalWithRefCar == other.GapTotalWithRefCar
            && DeltaNormalizedLapWithRefCar == other.DeltaNormalizedLapWithRefCar;
    }

    #endregion
}
