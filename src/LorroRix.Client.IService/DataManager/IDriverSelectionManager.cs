namespace LorroRix.Client.IService.DataManager;

/// <summary>
/// Extends IDataManagerXml over a ListCloneable of DriverSelection with a settable file path. A
/// selection is found by driver id or by short name plus car number, and SetDriverSelection's
/// doWrite defaults to true.
/// </summary>
public interface IDriverSelectionManager : IDataManagerXml<ListCloneable<DriverSelection>>
{
    string FilePath { get; set; }
    IEnumerable<DriverSelection> GetAllDriverSelection();
    IEnumerable<DriverSelection> GetAllDriverSelectionByEvent(long eventId);
    DriverSelection GetDriverSelection(string shortName, string carNumber);
    DriverSelection GetDriverSelection(long driverId);
    void SetDriverSelection(DriverSelection driverSelection, bool doWrite = true);
    void DeleteDriverSelection(string shortName, string carNumber);
    void ResetDriverAndEventIds();
}
