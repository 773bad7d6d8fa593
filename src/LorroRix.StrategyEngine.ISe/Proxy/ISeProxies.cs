/*
 * Declares the interfaces through which the engines reach each kind of model data. The event,
 * session, track and car proxies only read. The laps, custom field, custom value and custom view
 * proxies also write back. Each writing proxy has CreateObject, and the view proxy also has one
 * create method per display item kind. These return an instance of the model interface to fill in
 * before passing it to the set, create or update calls.
 */
using LorroRix.StrategyEngine.ISe.Model;

namespace LorroRix.StrategyEngine.ISe.Proxy;

// How the strategy engines reach the client's data: the client's Web API controllers implement these.

public interface ISeEventProxy
{
    ISeEvent GetCurrentEvent();
}

public interface ISeSessionProxy
{
    ISeSession GetCurrentSession();
}

public interface ISeTrackProxy
{
    ISeTrack GetCurrentTrack();
}

public interface ISeCarsProxy
{
    IEnumerable<ISeCar> GetCars();
}

public interface ISeLapsProxy
{
    IEnumerable<ISeLap> GetCompletedLaps(long carId);
    /// <summary>
    /// Results are for all cars at once, while completed laps are asked for one car at a time.
    /// </summary>
    IEnumerable<ISeCarResult> GetCurrentCarResults();
    void SetExtrapolatedLaps(long carId, bool clearAllExistingLaps, IEnumerable<ISeLap> extrapolatedLaps);
    void CreateRealLap(ISeLap newLap);
    ISeLap CreateObject();
}

public interface ISeCustomFieldsProxy
{
    IEnumerable<ISeCustomField> GetCustomFields();
    IEnumerable<ISeCustomField> SetCustomFields(IEnumerable<ISeCustomField> customFields);
    bool DeleteCustomFields(IEnumerable<long> customFieldIds);
    ISeCustomField CreateObject();
}

public interface ISeCustomValuesProxy
{
    IEnumerable<ISeCustomValue> GetCustomValuesEvent();
    IEnumerable<ISeCustomValue> GetCustomValuesSession();
    IEnumerable<ISeCustomValue> GetCustomValuesCar(long carId);
    IEnumerable<ISeCustomValue> GetCustomValuesCarSession(long carId);
    /// <summary>
    /// Lap values are read per car rather than per lap; ISeCustomValue.LapNumber tells them apart.
    /// </summary>
    IEnumerable<ISeCustomValue> GetCustomValuesLap(long carId);
    /// <summary>
    /// Create, Update and Delete report success as a bool, while SetCustomFields and SetCustomViews
    /// return sequences.
    /// </summary>
    bool CreateCustomValues(IEnumerable<ISeCustomValue> customValues);
    bool UpdateCustomValues(IEnumerable<ISeCustomValue> customValues);
    bool DeleteCustomValues(IEnumerable<long> cutomValueIds);
    ISeCustomValue CreateObject();
}

public interface ISeCustomViewsProxy
{
    IEnumerable<ISeCustomView> GetCustomViews();
    ISeCustomView GetCustomView(long viewId);
    IEnumerable<ISeCustomView> SetCustomViews(IEnumerable<ISeCustomView> customViews);
    bool DeleteCustomViews(IEnumerable<long> customViewIds);
    ISeCustomView CreateObject();
    ISeDisplayFieldInformation CreateDisplayFieldInformation();
    ISeDisplayImageInformation CreateDisplayImageInformation();
    ISeDisplayLabelInformation CreateDisplayLabelInformation();
}
