/*
 * Stores one live GPS position given as latitude and longitude.
 */
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceGpsLivePosition : Atom.Mvp.IService
    {
        void SaveGpsPosition(double latitude, double longitude);
    }
}
