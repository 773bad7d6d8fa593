using System;
using Atom.Mvp;
using LorroRix.IService;
using LorroRix.StaticData;

namespace LorroRix.ModelMetier.Service
{
    /// <summary>
    /// Service gérant les positions gps de la voiture courante du pilote.
    /// </summary>
    public class ServiceGpsLivePosition : Service<LorroRixModel>, IServiceGpsLivePosition
    {
        /// <summary>
        /// Enregistre la position gps de la voiture du pilote courant courrant.
        /// </summary>       
        public void SaveGpsPosition(double latitude, double longitude)
        {
            try
            {
                // A zero in either coordinate is treated as no fix, and both shared reference
                // values are reset to 0 together.
                if(latitude != 0 && longitude != 0)
                {
                    GpsRefPointError.InstantRefLatitude = latitude;
                    GpsRefPointError.InstantRefLongitude = longitude;
                }
                else
                {
                    GpsRefPointError.InstantRefLatitude = 0;
                    GpsRefPointError.InstantRefLongitude = 0;
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Error("SaveGpsPosition error " + ex.Message);
            }
        }
    }
}
