namespace LorroRix.Client.IService.DataManager;

public interface ICarSelectionManager : IDataManagerXml<ListCloneable<CarSelection>>
{
    string FilePath { get; set; }
    IEnumerable<CarSelection> GetAllCarSelectionByEvent(long eventId);
}
