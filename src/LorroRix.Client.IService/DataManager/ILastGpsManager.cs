/*
 * Declares per-car storage of one Gps value, with Clear.
 */
namespace LorroRix.Client.IService.DataManager;

public interface ILastGpsManager
{
    void Clear();
    Gps GetLastGps(long carId);
    void SetLastGps(Gps item);
}
