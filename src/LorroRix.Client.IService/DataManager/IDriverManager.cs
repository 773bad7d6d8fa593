namespace LorroRix.Client.IService.DataManager;

/// <summary>
/// Declares Driver storage by long id with per-car and multi-car listing, per-car deletion, a
/// colour lookup and Clear.
/// </summary>
public interface IDriverManager
{
    void Clear();
    void DeleteDriver(long id);
    void DeleteDriverByCar(long carId);
    IEnumerable<Driver> GetAllDriversByCar(long carId);
    IEnumerable<Driver> GetAllDriversByCars(IEnumerable<long> carIds);
    Driver GetDriver(long id);
    string GetDriverColor(long id);
    Driver GetValue(long id);
    void SetDriver(Driver item);
}
