/*
 * Keeps drivers by id under their car and answers lookups by one id, by one car or by several
 * cars. A null driver is ignored on set, and a car with no drivers yields an empty sequence.
 */
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <summary>
/// Drivers stored by id under their car id.
/// </summary>
public sealed class DriverDataManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, Driver>, IDriverManager
{
    public IEnumerable<Driver> GetAllDriversByCar(long carId) => GetValueByParent(carId) ?? [];

    /// <summary>
    /// A null list of car ids gives an empty result. Otherwise each car's drivers are flattened
    /// into one array, a snapshot that later changes to the store do not alter.
    /// </summary>
    public IEnumerable<Driver> GetAllDriversByCars(IEnumerable<long> carIds) => carIds?.SelectMany(GetAllDriversByCar).ToArray() ?? [];

    public Driver GetDriver(long id) => GetValue(id);

    /// <summary>
    /// Null when no driver is found for the id, as well as when the driver has no colour.
    /// </summary>
    public string GetDriverColor(long id) => GetValue(id)?.Color;

    public void SetDriver(Driver item)
    {
        if (item == null) return;
        AddValue(item.Id, item);
    }

    public void DeleteDriver(long id) => DeleteValue(id);

    public void DeleteDriverByCar(long carId) => DeleteByParent(carId);
}
