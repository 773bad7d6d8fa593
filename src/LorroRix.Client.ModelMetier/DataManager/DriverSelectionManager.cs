using Atom.Mvp;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.IService.DataManager;

namespace LorroRix.Client.ModelMetier.DataManager;

/// <summary>
/// Class for Managing DriverSelection
/// </summary>
public class DriverSelectionManager : DataManagerList<Client.ObjectData.Entities.DriverSelection>, IDriverSelectionManager
{
    /// <inheritdoc />
    public DriverSelectionManager() : base() { }

    #region DataManager

    /// <summary>
    /// Get the list of all DriverSelection
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Client.ObjectData.Entities.DriverSelection> GetAllDriverSelection() => this.GetValue() ?? [];

    /// <summary>
    /// Get the list of all DriverSelection for a specific event
    /// </summary>
    /// <param name="eventId">Id of the targeted event</param>
    /// <returns></returns>
    public IEnumerable<Client.ObjectData.Entities.DriverSelection> GetAllDriverSelectionByEvent(long eventId)
    {
        // An unset or non-positive event id always yields an empty list, never null, so callers
        // can enumerate the result directly.
        var selections = new List<Client.ObjectData.Entities.DriverSelection>();
        if (eventId <= 0)
        {
            return selections;
        }

        var list = GetAllDriverSelection();

        if(list.Any())
        {
            foreach(var item in list)
            {
                // Selections whose EventId was reset to 0 never match here, because 0 is rejected
                // above.
                if(item.EventId == eventId)
                {
                    selections.Add(item);
                }
            }
        }

        return selections;
    }

    /// <summary>
    /// Get the DriverSelection By given short name and car number
    /// </summary>
    /// <param name="shortName">Driver Short name</param>
    /// <param name="carNumber">Car Number</param>
    /// <returns></returns>
    public Client.ObjectData.Entities.DriverSelection? GetDriverSelection(string shortName, string carNumber)
    {
        // Both keys are required; a selection is identified by driver short name plus car number,
        // not by one of them alone.
        if (string.IsNullOrEmpty(shortName) || string.IsNullOrEmpty(carNumber))
        {
            return null;
        }

        var selections = this.GetValue();
        if (selections == null)
        {
            return null;
        }

        foreach (var selection in selections)
        {
            // Matching ignores case, so "abc" and "ABC" with car "7" resolve to the same
            // selection; the first match in list order wins.
            if
            (
                !string.IsNullOrEmpty(selection.DriverShortName) && 
                selection.DriverShortName.Equals(shortName, StringComparison.InvariantCultureIgnoreCase) && 
                !string.IsNullOrEmpty(selection.CarNumber) && 
                selection.CarNumber.Equals(carNumber, StringComparison.InvariantCultureIgnoreCase)
            )
            {
                return selection;
            }
        }

        return null;
    }

    /// <summary>
    /// Get the DriverSelection by given driver id.
    /// </summary>
    /// <param name="driverId">Driver Id</param>
    /// <returns></returns>
    public Client.ObjectData.Entities.DriverSelection? GetDriverSelection(long driverId)
    {
        // Ids of 0 or below are treated as unset, which is also the value ResetDriverAndEventIds
        // writes, so reset selections cannot be found by id.
        if (driverId <= 0)
        {
            return null;
        }

        var selections = this.GetValue();
        if (selections == null)
        {
            return null;
        }

        foreach (var selection in selections)
        {
            if (selection.DriverId == driverId)
            {
                return selection;
            }
        }

        return null;
    }

    /// <summary>
    /// Update or Add the DriverSelection to the collection
    /// </summary>
    /// <param name="driverSelection">The driver selection to work with</param>
    /// <param name="doWrite">True to directly write it on disk</param>
    public void SetDriverSelection(Client.ObjectData.Entities.DriverSelection driverSelection, bool doWrite = true)
    {
        // A selection without both keys cannot be matched later, so it is neither stored nor
        // written.
        if (string.IsNullOrEmpty(driverSelection?.DriverShortName) || string.IsNullOrEmpty(driverSelection?.CarNumber))
        {
            return;
        }

        lock (Lock)
        {
            Client.ObjectData.Entities.DriverSelection? selection = null;
            // The search and the add or update share one lock so two callers with the same key
            // cannot both miss the match and add duplicates.
            foreach (var item in this.Value!)
            {
                if(item.DriverShortName.Equals(driverSelection.DriverShortName, StringComparison.InvariantCultureIgnoreCase) && item.CarNumber.Equals(driverSelection.CarNumber, StringComparison.InvariantCultureIgnoreCase))
                {
                    selection = item;
                    break;
                }
            }

            if (selection != null)
            {
                // An existing entry is updated in place, so references other callers already hold
                // see the new values.
                selection.SetDriverSelection(driverSelection);
            }
            else
            {
                // A clone is stored so later changes to the caller's object do not alter the
                // stored selection.
                this.Add(driverSelection.Clone() as Client.ObjectData.Entities.DriverSelection);
            }
        }

        // The write starts after the lock is released, so disk output never runs while the
        // collection is locked.
        if (doWrite)
        {
            this.WriteAsynchrone();
        }
    }

    /// <summary>
    /// Delete the driver selection from the collection
    /// </summary>
    /// <param name="shortName">Driver Short name</param>
    /// <param name="carNumber">Car Number</param>
    public void DeleteDriverSelection(string shortName, string carNumber)
    {
        if (string.IsNullOrEmpty(shortName) || string.IsNullOrEmpty(carNumber))
        {
            return;
        }

        Client.ObjectData.Entities.DriverSelection? selection = null;
        // The flag carries the outcome out of the lock so the write is only started when something
        // was actually removed.
        bool shouldSave = false;
        lock (Lock)
        {
            foreach (var item in this.Value!)
            {
                if (item.DriverShortName.Equals(shortName, StringComparison.InvariantCultureIgnoreCase) && item.CarNumber.Equals(carNumber, StringComparison.InvariantCultureIgnoreCase))
                {
                    selection = item;
                    break;
                }
            }

            if (selection != null)
            {
                this.Remove(selection);
                shouldSave = true;
            }
        }

        if (shouldSave)
        {
            this.WriteAsynchrone();
        }
    }

    /// <summary>
    /// Reset all Driver And Event Ids
    /// Used when we "flush" the db
    /// </summary>
    public void ResetDriverAndEventIds()
    {
        // Ids are cleared rather than entries removed, so driver choices survive and only their
        // links to drivers, cars and events are dropped.
        lock (Lock)
        {
            foreach (var item in this.Value!)
            {
                item.DriverId = 0;
                item.CarId = 0;
                item.EventId = 0;
            }
        }

        // The write always runs, even when the collection is empty.
        this.WriteAsynchrone();
    }

    #endregion DataManager

    #region explicit


    /// <inheritdoc />
    string IDriverSelectionManager.FilePath 
    { 
        get => base.FilePath; 
        set => base.FilePath = value;
    }

    #endregion explicit
}
