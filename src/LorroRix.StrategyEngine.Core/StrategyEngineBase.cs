/*
 * Runs one strategy pass against the LorroRix proxies and keeps local caches in step with them.
 * RunEngineLoop calls LoadAllData, which refills the manager caches with the current event, custom
 * fields, custom views, track, session, cars, car results, laps and custom values, in that order.
 * When the event changes, it also pushes the subclass's custom field and view definitions.
 * CheckDataBeforeComputing then runs the subclass checks, and only if they all pass does
 * ComputeStrategy run. Initialize must supply the proxies before the first pass. The subclass
 * writes results back through CreateCustomValue and SetCustomValues, which also reload the custom
 * value cache.
 */
using System.Data;
using NLog;
using LorroRix.StrategyEngine.ISe;
using LorroRix.StrategyEngine.ISe.Model;
using LorroRix.StrategyEngine.ISe.Proxy;

namespace LorroRix.StrategyEngine.Core;

/// <summary>
/// Base for strategy engines: a subclass supplies the computation, the custom field and view
/// definitions, and the data checks, while this class does loading, syncing and writing back.
/// </summary>
public abstract class StrategyEngineBase : IDisposable
{
    private bool _disposed;


    public StrategyEngineBase()
    {
        // These properties hold the same Instance objects that the private methods reach through
        // ManagerX.Instance, so both paths read and write one shared cache.
        MngEvents = ManagerEvents.Instance;
        MngCars = ManagerCars.Instance;
        MngCarResults = ManagerCarResults.Instance;
        MngSessions = ManagerSessions.Instance;
        MngLaps = ManagerLap.Instance;
        MngTracks = ManagerTracks.Instance;
        MngCustomFields = ManagerCustomFields.Instance;
        MngCustomViews = ManagerCustomViews.Instance;
        MngCustomValues = ManagerCustomValues.Instance;
        Logger = SeLogger.Instance.Logger;
    }

    public ManagerEvents MngEvents { get; }

    public ManagerCars MngCars { get; }

    public ManagerCarResults MngCarResults { get; }

    public ManagerSessions MngSessions { get; }

    public ManagerLap MngLaps { get; }

    public ManagerTracks MngTracks { get; }

    public ManagerCustomFields MngCustomFields { get; }

    public ManagerCustomViews MngCustomViews { get; }

    public ManagerCustomValues MngCustomValues { get; }

    public ILogger Logger { get; private set; }

    /// <summary>
    /// Null means no cancellation check; otherwise the token is looked at once, at the start of
    /// each pass.
    /// </summary>
    public CancellationToken? CancellationToken { get; set; }

    /// <summary>
    /// Each proxy stays null until Initialize sets it, so any loading or writing before that call
    /// fails.
    /// </summary>
    protected ISeEventProxy EventProxy { get; set; } = default!;

    protected ISeTrackProxy TrackProxy { get; set; } = default!;

    protected ISeCarsProxy CarsProxy { get; set; } = default!;

    protected ISeSessionProxy SessionProxy { get; set; } = default!;

    protected ISeLapsProxy LapsProxy { get; set; } = default!;

    protected ISeCustomFieldsProxy CustomFieldsProxy { get; set; } = default!;

    protected ISeCustomValuesProxy CustomValuesProxy { get; set; } = default!;

    protected ISeCustomViewsProxy CustomViewsProxy { get; set; } = default!;

    /// <summary>
    /// Reset in LoadAllData whenever the current event differs from the one cached on the previous
    /// pass, so definitions are pushed again for each new event.
    /// </summary>
    protected bool IsViewsInitialized { get; private set; }

    protected bool IsCustomFieldsInitialized { get; private set; }

    /// <summary>
    /// Updated only when a load completes fully; a failed load keeps the previous duration.
    /// </summary>
    protected TimeSpan LastInitTime { get; private set; }

    protected TimeSpan LastComputingTime { get; private set; }

    /// <summary>
    /// Only stores the proxies; no data is fetched until RunEngineLoop.
    /// </summary>
    public virtual void Initialize(
        ISeEventProxy eventProxy,
        ISeSessionProxy sessionProxy,
        ISeTrackProxy trackProxy,
        ISeCarsProxy carsProxy,
        ISeLapsProxy lapsProxy,
        ISeCustomFieldsProxy customFieldsProxy,
        ISeCustomValuesProxy customValuesProxy,
        ISeCustomViewsProxy customViewsProxy
    )
    {
        EventProxy = eventProxy;
        SessionProxy = sessionProxy;
        TrackProxy = trackProxy;
        CarsProxy = carsProxy;
        LapsProxy = lapsProxy;
        CustomFieldsProxy = customFieldsProxy;
        CustomValuesProxy = customValuesProxy;
        CustomViewsProxy = customViewsProxy;
    }

    /// <summary>
    /// Performs one pass, not a loop; the caller repeats it. Any exception is logged and swallowed,
    /// so a failing pass returns normally.
    /// </summary>
    public void RunEngineLoop()
    {
        try
        {
            if (CancellationToken.HasValue)
            {
                if (CancellationToken.Value.IsCancellationRequested)
                {
                    return;
                }
            }

            // Computation needs both a complete load and passing checks; a failed load skips the
            // checks entirely.
            if (LoadAllData())
            {
                if (CheckDataBeforeComputing())
                {
                    DateTime beginCompute = DateTime.UtcNow;
                    ComputeStrategy();
                    // Example: if ComputeStrategy takes 1234.5 ms, the log shows "1,235ms" under
                    // an English culture, while LastComputingTime keeps the exact span.
                    TimeSpan computeTime = DateTime.UtcNow.Subtract(beginCompute);
                    Logger.Info($"Compute strategy in {computeTime.TotalMilliseconds.ToString("N0")}ms");
                    LastComputingTime = computeTime;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex);
        }
    }

    protected abstract void ComputeStrategy();

    protected abstract IEnumerable<ISeCustomField> CreateCustomFields(long eventId);

    protected abstract IEnumerable<ISeCustomView> CreateCustomViews(long eventId);

    protected abstract bool CheckEventDataBeforeComputing(ISeEvent eve);

    protected abstract bool CheckCarDataBeforeComputing(IEnumerable<ISeCar> cars);

    protected abstract bool CheckSessionDataBeforeComputing(ISeSession ses);

    protected abstract bool CheckTrackDataBeforeComputing(ISeTrack trk);

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The base records only that disposal happened; later calls change nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (!this._disposed)
        {
            this._disposed = true;
        }
    }

    /// <summary>
    /// Id 0 marks the value as not yet stored; SetCustomValues replaces it when the cache already
    /// holds a matching value.
    /// </summary>
    protected ISeCustomValue CreateCustomValue(long customFieldId,
        long eventId,
        long? carId,
        long? sessionId,
        int? lapNumber,
        string? stringValue,
        double? numberValue = null,
        double? timespanValue = null)
    {
        var value = this.CustomValuesProxy.CreateObject();
        value.Id = 0;
        value.CustomFieldId = customFieldId;
        value.EventId = eventId;
        value.CarId = carId;
        value.SessionId = sessionId;
        value.LapNumber = lapNumber;
        value.StringValue = stringValue;
        value.NumberValue = numberValue;
        value.TimespanValue = timespanValue;
        return value;
    }

    /// <summary>
    /// Short form: a double goes to the timespan or the number value as the field's value type says.
    /// </summary>
    protected ISeCustomValue CreateCustomValue(long cusId, long eveId, long? carId = null, long? sesId = null, double? value = null, double? valueInt = null, string? valueString = null)
    {
        // If the field is not in the cache, the lookup yields null, isTimespan is false, and the
        // value goes to the number slot.
        bool isTimespan = MngCustomFields.GetValue((ulong)cusId)?.ValueType == ISeCustomFieldValueTypeEnum.Timespan;
        // Example: for a Timespan field, value 12.5 becomes TimespanValue 12.5 with NumberValue
        // null. For any other field with value null and valueInt 3, NumberValue is 3. This form
        // always leaves LapNumber null.
        return CreateCustomValue(cusId, eveId, carId, sesId, null, valueString, isTimespan ? null : value ?? valueInt, isTimespan ? value : null);
    }

    /// <summary>
    /// Null or empty input does nothing and skips the cache reload.
    /// </summary>
    protected void SetCustomValues(IEnumerable<ISeCustomValue> values)
    {
        if (values != null)
        {
            if (values.Any())
            {
                var newValues = new List<ISeCustomValue>();
                var updatedValues = new List<ISeCustomValue>();
                foreach (var val in values)
                {
                    // A cache match wins over whatever Id the caller set. A value with a positive
                    // Id of its own and no match is still sent as an update.
                    var id = ManagerCustomValues.Instance.GetCustomValueId(val);
                    if (id > 0)
                    {
                        val.Id = id;
                    }

                    if (val.Id <= 0)
                    {
                        newValues.Add(val);
                    }
                    else
                    {
                        updatedValues.Add(val);
                    }
                }

                if (newValues.Count > 0)
                {
                    // New values are created before updates are sent, each in one batch call.
                    this.CustomValuesProxy.CreateCustomValues(newValues);
                }

                if (updatedValues.Count > 0)
                {
                    this.CustomValuesProxy.UpdateCustomValues(updatedValues);
                }

                // Reloads from the proxies so later lookups by GetCustomValueId see the ids the
                // stored values received.
                this.LoadAllCustomValues();
            }
        }
    }

    /// <summary>
    /// Gives every label the same fixed colours and Verdana 11 italic styling with z and tab order
    /// 1; callers choose only text, position and size.
    /// </summary>
    protected ISeDisplayLabelInformation CreateLabel(string text = "Label", int x = 0, int y = 0, int width = 100, int height = 22)

    {
        var label = this.CustomViewsProxy.CreateDisplayLabelInformation();
        label.LocationX = x;
        label.LocationY = y;
        label.Width = width;
        label.Height = height;
        label.BackColorArgb = "#FF161616";
        label.ForeColorArgb = "#FFCACACA";
        label.FontFamilyName = "Verdana";
        label.FontSize = 11;
        label.FontStyle = ISeFontStyleEnum.Italic;
        label.FontStretch = ISeFontStretchEnum.Normal;
        label.FontWeight = ISeFontWeightEnum.Normal;
        label.ZOrder = 1;
        label.TabOrder = 1;
        label.LabelText = text;
        return label;

    }

    /// <summary>
    /// Same fixed styling as CreateLabel, but with a different fore colour. The field is tied to a
    /// custom field id and a view item type; the default id 0 refers to no stored field.
    /// </summary>
    protected ISeDisplayFieldInformation CreateField(long fieldId = 0, int x = 0, int y = 0, int width = 100, int height = 22, ISeViewItemTypeEnum type = ISeViewItemTypeEnum.StringSingle)
    {
        var field = this.CustomViewsProxy.CreateDisplayFieldInformation();
        field.LocationX = x;
        field.LocationY = y;
        field.Width = width;
        field.Height = height;
        field.BackColorArgb = "#FF161616";
        field.ForeColorArgb = "#FFFFFFFF";
        field.FontFamilyName = "Verdana";
        field.FontSize = 11;
        field.FontStyle = ISeFontStyleEnum.Italic;
        field.FontStretch = ISeFontStretchEnum.Normal;
        field.FontWeight = ISeFontWeightEnum.Normal;
        field.ZOrder = 1;
        field.TabOrder = 1;
        field.CustomFieldId = fieldId;
        field.ViewItemType = type;
        return field;

    }

    protected void ResetNotWatchedCars()
    {
        // reset all laps
        var cars = this.MngCars.GetNotWatchedCars();
        if (cars != null)
        {
            foreach (var car in cars)
            {
                try
                {
                    var laps = new List<ISeLap>();
                    // Passes an empty lap list with the flag true for each car that is not
                    // watched.
                    this.LapsProxy.SetExtrapolatedLaps(car.Id, true, laps.ToList());
                }
                catch (Exception ex)
                {
                    // A failure for one car is logged and the loop continues with the next car.
                    Logger.Error(ex);
                }
            }
        }
    }

    /// <summary>
    /// Makes the stored custom fields match the subclass's definitions, matched by name. Returns
    /// false only when no event is cached, and then nothing is sent.
    /// </summary>
    private bool SetCustomFields()
    {
        bool result = false;
        var eve = ManagerEvents.Instance.GetFirst();
        if (eve != null)
        {
            var fields = CreateCustomFields(eve.Id);

            var newfields = new List<ISeCustomField>();
            var updatedfield = new List<ISeCustomField>();
            var deletedfield = new List<ISeCustomField>();

            if (fields != null && fields.Any())
            {
                foreach (var field in fields)
                {
                    var fieldcur = ManagerCustomFields.GetCustomField(field.Name, null);
                    if (fieldcur != null && fieldcur.Id > 0)
                    {
                        // A field whose value type changed cannot be updated in place. The stored
                        // one is deleted, and the definition falls through to be created again
                        // with Id 0.
                        if (field.ValueType != fieldcur.ValueType)
                        {
                            // value type is different -->we erase the current field
                            deletedfield.Add(fieldcur);
                        }
                        else
                        {
                            // Reusing the stored id turns the save into an update of the existing
                            // field.
                            field.Id = fieldcur.Id;
                            updatedfield.Add(field);
                            continue;
                        }
                    }

                    field.Id = 0;
                    newfields.Add(field);
                }

                if (deletedfield.Count > 0)
                {
                    // Type-changed fields are deleted before the saves, so the new field with the
                    // same name is created only after the old one is gone.
                    this.CustomFieldsProxy.DeleteCustomFields(deletedfield.Select(x => x.Id).ToList());
                }

                if (updatedfield.Count > 0)
                {
                    var vals = this.CustomFieldsProxy.SetCustomFields(updatedfield);
                    // The returned fields are put back in the cache so the name check below and
                    // later lookups see their ids.
                    ManagerCustomFields.Instance.SetValues(vals);
                }

                if (newfields.Count > 0)
                {
                    var vals = this.CustomFieldsProxy.SetCustomFields(newfields);
                    ManagerCustomFields.Instance.SetValues(vals);
                }
            }

            // delete others
            if (ManagerCustomFields.Instance.Values != null)
            {
                var idstodelete = new List<long>();
                foreach (var field in ManagerCustomFields.Instance.Values)
                {
                    // Any cached field whose name is missing from the definitions is deleted.
                    // Fields saved just above keep their names and stay.
                    if (ManagerCustomFields.GetCustomFieldId(field.Name, fields) < 0)
                    {
                        idstodelete.Add(field.Id);
                    }
                }

                if (idstodelete.Count > 0)
                {
                    this.CustomFieldsProxy.DeleteCustomFields(idstodelete);
                }
            }

            result = true;
        }

        return result;
    }

    /// <summary>
    /// Same name-based sync as SetCustomFields, but with no type check. All views go in one call;
    /// matched names keep their stored ids, and unmatched ones keep whatever Id the subclass gave
    /// them.
    /// </summary>
    private bool SetCustomViews()
    {
        var result = false;
        var eve = ManagerEvents.Instance.GetFirst();
        if (eve != null)
        {
            var views = CreateCustomViews(eve.Id);
            if (views != null && views.Any())
            {
                foreach (var view in views)
                {
                    var id = ManagerCustomViews.GetCustomViewId(view.Name);
                    if (id > 0)
                    {
                        view.Id = id;
                    }
                }

                var vals = this.CustomViewsProxy.SetCustomViews(views);
                ManagerCustomViews.Instance.SetValues(vals);

            }

            // delete others
            var idstodelete = new List<long>();
            foreach (var view in ManagerCustomViews.Instance.Values)
            {
                // Any cached view not named in the new definitions is deleted after the save.
                if (!ManagerCustomViews.ContainsCustomView(view.Name, views))
                {
                    idstodelete.Add(view.Id);
                }
            }

            if (idstodelete.Count > 0)
            {
                this.CustomViewsProxy.DeleteCustomViews(idstodelete);
            }

            result = true;
        }

        return result;
    }

    /// <summary>
    /// Goes through every cached car, watched or not. Cars with no completed laps add nothing to
    /// the lap cache.
    /// </summary>
    private void LoadLaps()
    {
        foreach (var car in ManagerCars.Instance.Values)
        {
            var laps = this.LapsProxy.GetCompletedLaps(car.Id);
            if (laps != null)
            {
                if (laps.Any())
                {
                    this.MngLaps.SetValues(laps);
                }
            }
        }
    }

    /// <summary>
    /// Fills the custom value cache at five levels: event, session, then for watched cars only, per
    /// car, per car and session, and per lap. Null results are skipped.
    /// </summary>
    private void LoadAllCustomValues()
    {
        IEnumerable<ISeCustomValue>? values;
        values = this.CustomValuesProxy.GetCustomValuesEvent();
        if (values != null)
        {
            ManagerCustomValues.Instance.SetValues(values);
        }

        values = this.CustomValuesProxy.GetCustomValuesSession();
        if (values != null)
        {
            ManagerCustomValues.Instance.SetValues(values);
        }

        // Cars that are not watched get no car-level values loaded.
        var cars = ManagerCars.Instance.GetWatchedCars();
        foreach (var car in cars)
        {
            values = this.CustomValuesProxy.GetCustomValuesCar(car.Id);
            if (values != null)
            {
                ManagerCustomValues.Instance.SetValues(values);
            }
        }

        foreach (var car in cars)
        {
            values = this.CustomValuesProxy.GetCustomValuesCarSession(car.Id);
            if (values != null)
            {
                ManagerCustomValues.Instance.SetValues(values);
            }
        }

        foreach (var car in cars)
        {
            values = this.CustomValuesProxy.GetCustomValuesLap(car.Id);
            if (values != null)
            {
                ManagerCustomValues.Instance.SetValues(values);
            }
        }
    }

    /// <summary>
    /// A missing event, track, session or car list returns false before the later checks run. Once
    /// all four are present, `&amp;=` does not short-circuit, so every subclass check runs even
    /// after one returns false.
    /// </summary>
    private bool CheckDataBeforeComputing()
    {
        var beginCheck = DateTime.UtcNow;

        var result = true;

        var eve = this.MngEvents.GetFirst();
        if (eve != null)
        {
            result &= CheckEventDataBeforeComputing(eve);
        }
        else
        {
            return false;
        }

        var trk = this.MngTracks.GetFirst();
        if (trk != null)
        {
            result &= CheckTrackDataBeforeComputing(trk);
        }
        else
        {
            return false;
        }

        var ses = this.MngSessions.GetFirst();
        if (ses != null)
        {
            result &= CheckSessionDataBeforeComputing(ses);
        }
        else
        {
            return false;
        }

        var cars = this.MngCars.GetWatchedCars();
        if (cars != null)
        {
            result &= CheckCarDataBeforeComputing(cars);
        }
        else
        {
            return false;
        }

        if (!result)
        {
            return false;
        }

        return true;



    }

    /// <summary>
    /// Each cache is cleared just before its own fetch. A failure returns false at once, so the
    /// cache that failed is left empty, while caches for later steps keep the previous pass's
    /// contents.
    /// </summary>
    private bool LoadAllData()
    {
        try
        {
            var beginLoad = DateTime.UtcNow;
            // The previous event must be read before the event cache is cleared; otherwise the
            // event-change test below would always see -1.
            var oldEvent = ManagerEvents.Instance.GetFirst();
            long oldeventId = (oldEvent != null) ? oldEvent.Id : -1;
            
            // Event
            ManagerEvents.Instance.Clear();
            ISeEvent? eve = null;
            try
            {
                eve = EventProxy.GetCurrentEvent();
                if (eve != null)
                {
                    // The flag stays set only when the new id is positive and equals the previous
                    // one. Example: previous 7 and current 7 keep it; current 8, or a first pass
                    // with no previous event, clears it.
                    this.IsCustomFieldsInitialized = ((eve.Id > 0) && (eve.Id == oldeventId)) && this.IsCustomFieldsInitialized;
                    this.IsViewsInitialized = ((eve.Id > 0) && (eve.Id == oldeventId)) && this.IsViewsInitialized;
                }
            }
            catch (Exception)
            {
                // Any exception from the event fetch is reported as a connection problem.
                // Exceptions in the later steps reach the outer handler and are logged as errors.
                this.Logger.Warn($"Unable to connect to LorroRix.");
                return false;
            }

            if (eve == null)
            {
                this.Logger.Warn($"Unable to get the current event data. Check if an event is selected in LorroRix.");
                return false;
            }
            else
            {
                ManagerEvents.Instance.SetValue(eve);
            }

            ManagerCustomFields.Instance.Clear();
            var customfields = this.CustomFieldsProxy.GetCustomFields();
            if (customfields == null)
            {
                this.Logger.Warn($"Unable to get the current custom fields.");
                return false;
            }
            else
            {
                ManagerCustomFields.Instance.SetValues(customfields);
            }

            ManagerCustomViews.Instance.Clear();
            var customviews = this.CustomViewsProxy.GetCustomViews();
            if (customviews == null)
            {
                this.Logger.Warn($"Unable to get the current custom views.");
                return false;
            }
            else
            {
                ManagerCustomViews.Instance.SetValues(customviews);
            }

            // Track
            ManagerTracks.Instance.Clear();
            var track = this.TrackProxy.GetCurrentTrack();
            if (track == null)
            {
                this.Logger.Warn($"Unable to get the current track data. Check if a track is defined for the current event in LorroRix.");
                return false;
            }
            else
            {
                ManagerTracks.Instance.SetValue(track);
            }

            // Session
            ManagerSessions.Instance.Clear();
            var session = this.SessionProxy.GetCurrentSession();
            if (session == null)
            {
                this.Logger.Warn($"Unable to get the current session data. Check if a session is selected in LorroRix");
                return false;
            }
            else
            {
                ManagerSessions.Instance.SetValue(session);
            }

            // Cars
            ManagerCars.Instance.Clear();
            var cars = this.CarsProxy.GetCars();
            if (cars == null)
            {
                this.Logger.Warn($"Unable to get the cars of the event.");
                return false;
            }
            else
            {
                ManagerCars.Instance.SetValues(cars);
            }

            // Car results
            MngCarResults.Clear();
            var carResults = LapsProxy.GetCurrentCarResults();
            if (carResults == null)
            {
                Logger.Warn("Unable to get the car resutls for the event.");
                return false;
            }
            else
            {
                MngCarResults.SetValues(carResults);
            }

            // Laps
            MngLaps.Clear();
            // Laps are loaded after the cars because LoadLaps goes through the car cache.
            LoadLaps();

            // Custom values
            ManagerCustomValues.Instance.Clear();
            // Values are loaded after the cars so the watched-car filter sees this pass's cars.
            LoadAllCustomValues();

            // Custom fields
            if (!this.IsCustomFieldsInitialized)
            {
                if (!SetCustomFields())
                {
                    return false;
                }

                this.IsCustomFieldsInitialized = true;
            }

            if (!this.IsViewsInitialized)
            {
                if (!SetCustomViews())
                {
                    return false;
                }

                this.IsViewsInitialized = true;
            }

            var loadTime = DateTime.UtcNow.Subtract(beginLoad);
            this.LastInitTime = loadTime;
            this.Logger.Info($"Data loaded in {loadTime.TotalMilliseconds.ToString("N0")}ms");
        }
        catch (Exception ex)
        {
            this.Logger.Error(ex);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares the live session with the cached one. On a change it empties the car and lap caches
    /// but leaves the session cache as it was. Returns false only when the live session cannot be
    /// fetched.
    /// </summary>
    private bool CheckSessionChange()
    {
        var oldSession = ManagerSessions.Instance.GetFirst();

        var session = SessionProxy.GetCurrentSession();
        if (session == null)
        {
            Logger.Error("Unable to get the current session data.");
            return false;
        }

        // Check if a new session is coming
        if (oldSession != null)
        {
            if (oldSession.Id != session.Id)
            {
                // clear cars (will be refreshed in the next computing loop)
                ManagerCars.Instance.Clear();

                // clear the laps
                this.MngLaps.Clear();
            }

        }

        return true;
    }



}
