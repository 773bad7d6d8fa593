namespace LorroRix.Client.IService.DataManager;

public interface IDriverSelectionManager : IDataManagerXml<ListCloneable<DriverSelection>>
{
    string FilePath { get; set; }
}
