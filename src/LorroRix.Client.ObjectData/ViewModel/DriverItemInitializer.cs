using DevExpress.Mvvm.Native;
using LorroRix.ObjectData;
using System.Collections.Generic;

namespace LorroRix.Client.ObjectData.ViewModel;

/// <summary>
/// Supplies the "New Driver" entry for an editor and builds drivers that belong to the car given at
/// construction.
/// </summary>
public class DriverItemInitializer : IInstanceInitializer
{
    private CarViewModel _car;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="aCar">The car viewmodel the new drivers belong to.</param>
    public DriverItemInitializer( CarViewModel aCar )
    {
        _car = aCar;
    }

    /// <summary>
    /// The editable type.
    /// </summary>
    public IEnumerable<TypeInfo> Types => new List<TypeInfo>()
    {
        new TypeInfo( typeof(Driver), "New Driver")
    };

    /// <summary>
    /// Creates an instance of the driver class.
    /// </summary>
    /// <param name="type">The class type.</param>
    /// <returns>A driver class instance.</returns>
    public object? CreateInstance( TypeInfo type )
    {
        if (_car == null)
            return null;

        // New drivers get the next order after the highest existing one, so with orders 1, 2 and 5
        // the new driver gets 6; with no drivers it gets 1.
        int order = 0;
        if (_car.Drivers != null)
        {
            foreach (Driver? d in _car.Drivers)
            {
                if (d != null && d.Order > order)
                    order = d.Order;
            }
        }

        // Any type other than Driver yields a plain object rather than null, so callers always get
        // an instance once a car is set.
        if( type.Type == typeof(LorroRix.ObjectData.Driver) )
            return new Driver()
            {
                IsUsed = true,
                Order = ++order,
                CarId = _car.Id,
            };
        else
            return new object();
    }
}
