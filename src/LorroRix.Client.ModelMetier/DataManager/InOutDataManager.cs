using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <inheritdoc />
public class InOutDataManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, InOutTime>, IInOutManager
{
    #region API

    /// <summary>
    /// Get all InOutTime for a given car
    /// </summary>
    /// <param name="carId"></param>
    /// <returns></returns>
	public IEnumerable<InOutTime> GetAllInOutTimesByCar(long carId) => this.GetValueByParent(carId);

    /// <summary>
    /// Récupère tous les InOutTime liés à une voiture ET un SessionId précis
    /// </summary>
    /// <param name="carId">Id de la voiture</param>
    /// <param name="sessionId">Id de la session</param>
    public IEnumerable<InOutTime> GetAllInOutTimesByCarAndSessionFilteredByRaceTime(long carId, long sessionId, double raceTimeFilter) => this.GetValueByParent(carId, io => io.SessionId == sessionId && io.RaceTime < raceTimeFilter);

    /// <summary>
    /// Récupère tous les InOutTime liés à un SessionId précis
    /// </summary>
    /// <param name="sessionId">Id de la session</param>
    public IEnumerable<InOutTime> GetAllInOutTimesBySession(long sessionId)
    {
        var inOuts = new List<InOutTime>();
        // Ids of 0 or below give an empty list rather than null.
        if (sessionId <= 0)
        {
            return inOuts;
        }

        // This scans every stored entry across all cars, so its cost grows with the whole
        // collection.
        foreach (var item in this.Values)
        {
            if (item.SessionId == sessionId)
            {
                inOuts.Add(item);
            }
        }

        return inOuts;
    }
    
    /// <summary>
    /// Get a InOutTime
    /// </summary>
    /// <param name="id">The id of the targeted InOutTime</param>
    /// <returns>The targeted InOutTime</returns>
    public InOutTime? GetInOutTime(long id) => this.GetValue(id);

    /// <summary>
    /// Update or Add the InOutTime to the collection
    /// </summary>
    /// <param name="item">The item to work with</param>
    public void SetInOutTime(InOutTime item)
    {
        if (item == null)
        {
            return;
        }
		((DataManagerConcurrentDictionnaryReadOnly<long, InOutTime>)this).AddValue(item.Id, item);
    }

    /// <summary>
    /// Delete the InOutTime from the collection
    /// </summary>
    /// <param name="id">Id of the item to delete</param>
    public void DeleteInOutTime(long id) => ((DataManagerConcurrentDictionnaryReadOnly<long, InOutTime>)this).DeleteValue(id);

    /// <summary>
    /// Delete all InOutTime by parent Id
    /// </summary>
    /// <param name="carId"></param>
    public void DeleteInOutTimeByCar(long carId) => this.DeleteByParent(carId);

    /// <summary>
    /// Supprime tous les InOutTime associés à une session spécifique
    /// </summary>
    /// <param name="sessionId">Id de la session</param>
    public void DeleteInOutTimeBySession(long sessionId)
    {
        // Ids of 0 or below are ignored and nothing is deleted.
        if (sessionId <= 0)
        {
            return;
        }

        foreach (var item in this.Values)
        {
            if (item.SessionId == sessionId)
            {
                // Entries are deleted while Values is being enumerated; this depends on Values
                // tolerating removal during the scan.
                this.DeleteInOutTime(item.Id);
            }
        }
    }

    #endregion API
}
