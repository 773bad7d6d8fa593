/*
 * Fetches GPS records for a list of lap ids through the GPS repository of an injected database
 * manager, logging any failure and returning null instead of throwing.
 */
using System;
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.IService;
using LorroRix.ObjectData;
using LorroRix.IDatabase;
using Atom.Core;
using LorroRix.StaticData;



namespace LorroRix.ModelMetier.Service
{
    /// <summary>
    /// Classe permettant d'accéder et de gérer les données GPS.
    /// </summary>
    public class ServiceGps : Service<LorroRixModel>, IServiceGps
    {
        /// <summary>
        /// Every query goes through this manager, which is set once at construction.
        /// </summary>
        private readonly IDbManager _db;

        public ServiceGps(IDbManager db)
        {
            _db = db;
        }

        public IEnumerable<GpsInfo> GetAllGpsInfos(List<long> lapIds)
        {
            try
            {
                if (lapIds.IsNullOrEmpty())
                    return null;

                return _db.GpsRepo.GetAllGpsInfos(lapIds);
            }
            catch (Exception ex)
            {
                Logger.Error("GetAllGpsInfos err : " + ex.Message);
                // The exception is swallowed, so callers must check for null.
                return null;
            }
        }
    }
}
