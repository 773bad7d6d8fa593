/*
 * Presents per-car, per-lap rows in a grid that also shows user-defined custom columns and their
 * values. Rows are kept in a chunked binding list keyed by car id. Subclasses build each row
 * through CreateViewModel and push rows in or out with SetDataToCollection and
 * RemoveDataToCollection, bracketed by BeginUpdate and EndUpdate. Column and value messages are
 * handed to the base queue and reach the Process methods registered under the same names. The
 * handleCustomValueChanges flag picks one of two modes: copy custom values into each row, or leave
 * values to a shared data source and only refresh bindings when it reports changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.MvpMsgArgs;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.StaticData;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Types;

namespace LorroRix.Client.Presenter
{
    /// <summary>
    /// TView is the grid view, TData the row view model holding custom values, and TSource the
    /// lap-level source object that CreateViewModel turns into a row.
    /// </summary>
    public abstract class PresenterWithCustomColumnsBase<TView, TData, TSource> : PresenterAsyncWpf<TView>
        where TView : class, IViewWithCustomColumns
        where TData : class, IViewModelWithCustomValues, IViewModelBase, IObjectWithContext
        where TSource : class, IObjectWithContext
    { 
        #region FIELDS

        /// <summary>
        /// Supplies column definitions, per-scope custom values and the field list used to find
        /// default values.
        /// </summary>
        protected readonly IServiceCustomFieldValue _srvCustomField;
        /// <summary>
        /// Gives the current event id, which scopes column loading and the default-value lookup
        /// when values are cleared.
        /// </summary>
        protected readonly IServiceContextSelector _srvContextSelector;
        /// <summary>
        /// True only while BeforeLoadViewOptions runs; the finally block resets it even when column
        /// loading throws, so subclasses can test it during that window.
        /// </summary>
        protected bool _isBeforeLoadViewOptions = false;

        /// <summary>
        /// When true, BeginUpdate and EndUpdate leave the list's own batching and refresh alone and
        /// only bracket the view.
        /// </summary>
        private readonly bool _isSharedDataSource;
        /// <summary>
        /// Chooses the mode: true means values are copied into rows and cleared from them here;
        /// false means only refresh messages from the custom-value data source are handled.
        /// </summary>
        private readonly bool _handleCustomValueChanges;
        /// <summary>
        /// Holds rows grouped under their car id; the Update, Remove, SortData and TryGetValue
        /// calls below all work per car key.
        /// </summary>
        private readonly ChunkBindingList<long, TData> _data;

        #endregion


        #region CTOR

        /// <summary>
        /// Column messages are subscribed in both modes at Normal priority, while value messages
        /// use Before priority. ProcessActions handlers are registered only for the mode chosen.
        /// ObjectPropertyChanged gets a subscription but no handler, because OnMvpMsgreceived deals
        /// with it directly.
        /// </summary>
        public PresenterWithCustomColumnsBase(TView aView, int timerInterval, bool isSharedDataSource, bool handleCustomValueChanges, IServiceCustomFieldValue srvCustomField, IServiceContextSelector srvContextSelector) : base(aView, timerInterval)
        {
            _isSharedDataSource = isSharedDataSource;
            _handleCustomValueChanges = handleCustomValueChanges;
            _srvCustomField = srvCustomField;
            _srvContextSelector = srvContextSelector;
            _data = new ChunkBindingList<long, TData>(100);

            GroupMessageList.Add("CustomValuesReady");
            ProcessActions.Add("ClearCustomColumns", ProcessClearCustomColumns);
            ProcessActions.Add("CustomColumnsReady", ProcessCustomColumnsReady);
            SubscribeMvpMsg("ClearCustomColumns", MsgPriority.Normal);
            SubscribeMvpMsg("CustomColumnsReady", MsgPriority.Normal);

            if (_handleCustomValueChanges)
            {
                ProcessActions.Add("CustomValuesReady", ProcessCustomValuesReady);
                ProcessActions.Add("ClearCustomValues", ProcessClearCustomValues);

                SubscribeMvpMsg("ClearCustomValues", MsgPriority.Before);
                SubscribeMvpMsg("CustomValuesReady", MsgPriority.Before);
            }
            else
            {
                ProcessActions.Add(LabelMvpMsg.CustomValueDataSourceItemsAdded, ProcessCustomValueDataSourceItemsAdded);
                ProcessActions.Add(LabelMvpMsg.CustomValueDataSourceItemsUpdated, ProcessCustomValueDataSourceItemsUpdated);
                ProcessActions.Add(LabelMvpMsg.CustomValueDataSourceItemsRemoved, ProcessCustomValueDataSourceItemsRemoved);
                ProcessActions.Add(LabelMvpMsg.CustomValueDataSourceCleared, ProcessCustomValueDataSourceCleared);

                SubscribeMvpMsg(LabelMvpMsg.CustomValueDataSourceItemsAdded, MsgPriority.Before);
                SubscribeMvpMsg(LabelMvpMsg.CustomValueDataSourceItemsUpdated, MsgPriority.Before);
                SubscribeMvpMsg(LabelMvpMsg.CustomValueDataSourceItemsRemoved, MsgPriority.Before);
                SubscribeMvpMsg(LabelMvpMsg.CustomValueDataSourceCleared, MsgPriority.Before);
                SubscribeMvpMsg(LabelMvpMsg.ObjectPropertyChanged, MsgPriority.Before);
            }
        } 
        #endregion

        #region PROPERTIES
        public BindingList<TData> Data => _data?.Data;

        public bool HandleCustomValueChanges => _handleCustomValueChanges; 
        #endregion

        #region METHODS

        /// <summary>
        /// A null return makes InitializeDataWithCustomValues skip that lap, so no row is produced
        /// for it.
        /// </summary>
        protected abstract TData CreateViewModel(TSource lap, Car car);

        /// <summary>
        /// Loads the current event's columns before saved view options are applied. A failure is
        /// only logged as a warning, so view loading goes on without custom columns.
        /// </summary>
        public override void BeforeLoadViewOptions(AtomPersistenceData persistenceData)
        {
            try
            {
                _isBeforeLoadViewOptions = true;

                SetCustomColumns(_srvContextSelector.CurrentEventId);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
            finally
            {
                _isBeforeLoadViewOptions = false;
            }
        }

        /// <summary>
        /// Every column and value message is queued unchanged for the matching Process method.
        /// ObjectPropertyChanged is not queued; when values are not copied into rows, it raises a
        /// Data change at once so bindings re-read the shared values. Any other message is ignored.
        /// </summary>
        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case "ClearCustomColumns":
                    case "CustomColumnsReady":
                    case "ClearCustomValues":
                    case "CustomValuesReady":
                    case LabelMvpMsg.CustomValueDataSourceItemsUpdated:
                    case LabelMvpMsg.CustomValueDataSourceItemsRemoved:
                    case LabelMvpMsg.CustomValueDataSourceItemsAdded:
                    case LabelMvpMsg.CustomValueDataSourceCleared:
                        TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                        break;
                    case LabelMvpMsg.ObjectPropertyChanged:
                        if (!_handleCustomValueChanges)
                            OnPropertyChanged(nameof(Data));
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Empties every car's rows and then notifies bindings that Data changed; errors are
        /// logged, not thrown.
        /// </summary>
        protected override void ClearData()
        {
            try
            {
                _data?.ClearData();
                OnPropertyChanged(nameof(Data));
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Input is ordered by car and then lap, so each car's rows are updated in lap order. The
        /// matcher treats two rows as the same when lap number and session id both match. Every car
        /// touched is then re-sorted by lap. For example, input (car 7 lap 3), (car 7 lap 1), (car
        /// 2 lap 5) is applied as (2,5), (7,1), (7,3), and then cars 2 and 7 are sorted. Null or
        /// empty input does nothing.
        /// </summary>
        protected void SetDataToCollection(IEnumerable<TData> datas)
        {
            if (datas.IsNullOrEmpty())
                return;

            try
            {

                var dict = new HashSet<long>();
                foreach (var data in datas.OrderBy(x => x.CarId).ThenBy(x => x.LapNumber))
                {
                    dict.Add(data.CarId);
                    _data.Update(data.CarId, data, (x, y) => x.LapNumber == y.LapNumber && x.SessionId == y.SessionId);
                }

                foreach (var k in dict)
                {
                    _data.SortData(k, (x, y) => x.LapNumber.CompareTo(y.LapNumber));
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Must be paired with EndUpdate. With a shared data source only the view is suspended,
        /// because the list is not owned here.
        /// </summary>
        protected void BeginUpdate()
        {
            if (!_isSharedDataSource)
            {
                _data.BeginUpdate();
            }
            View.BeginDataUpdate();
        }

        /// <summary>
        /// Ends the view's batch first and then, for an owned list, ends the list batch and
        /// refreshes it, so the view sees one consolidated refresh.
        /// </summary>
        protected void EndUpdate()
        {
            View.EndDataUpdate();
            if (!_isSharedDataSource)
            {
                _data.EndUpdate();
                _data.RefreshData();
            }
        }

        /// <summary>
        /// Rows are matched by car, lap number and session id as in SetDataToCollection. Each car
        /// touched is re-sorted, and one Data change is raised after all removals.
        /// </summary>
        protected void RemoveDataToCollection(IEnumerable<TData> datas)
        {
            if (datas.IsNullOrEmpty())
                return;

            try
            {
                var dict = new HashSet<long>();
                foreach (var data in datas)
                {
                    dict.Add(data.CarId);
                    _data.Remove(data.CarId, data, (x, y) => x.LapNumber == y.LapNumber && x.SessionId == y.SessionId);
                }

                foreach (var k in dict)
                {
                    _data.SortData(k, (x, y) => x.LapNumber.CompareTo(y.LapNumber));
                }

                OnPropertyChanged(nameof(Data));
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Does nothing when values are not copied into rows, when values is null or empty, or when
        /// vm is null. Each value is wrapped in a new CustomValueViewModel before it is added.
        /// </summary>
        protected void AddCustomValuesToViewModel(IEnumerable<CustomValue> values, IViewModelWithCustomValues vm)
        {
            if (_handleCustomValueChanges && !values.IsNullOrEmpty() && vm != null)
            {
                foreach (var v in values)
                {
                    vm.AddCustomValue(new CustomValueViewModel(v));
                }
            }
        }

        /// <summary>
        /// Returns false without touching the view when the event has no columns; otherwise it
        /// returns whatever the view reports.
        /// </summary>
        protected bool SetCustomColumns(long eventId)
        {
            var columns = _srvCustomField.GetCustomColumns(eventId);


            if (!columns.IsNullOrEmpty())
                return View.SetCustomColumns(columns);

            return false;
        }

        /// <summary>
        /// Returns an empty list when values are not copied into rows or dataByCar is empty. Event
        /// and session values are fetched once. Car, car-session and lap values are fetched once
        /// per car, with lap values requested for all of that car's lap numbers in one call. For
        /// example, car 7 with source laps 1, 2 and 3 sends [1, 2, 3] and gets back a dictionary
        /// keyed by lap number.
        /// </summary>
        protected List<TData> InitializeDataWithCustomValues(long eventId, long sessionId, Dictionary<long, List<TSource>> dataByCar, IList<CustomField> fields, IServiceCarDriver srvCarDriver)
        {
            TData obj;
            var data = new List<TData>();

            if (_handleCustomValueChanges && !dataByCar.IsNullOrEmpty())
            {
                var eventValues = _srvCustomField.GetCustomValuesByEvent(eventId, fields);
                var sessionValues = _srvCustomField.GetCustomValuesBySession(sessionId, fields);

                Car car;
                IList<CustomValue> carValues, pitValues;
                Dictionary<int, List<CustomValue>> lapValues;
                int[] lapsNumber;
                foreach (var kv in dataByCar)
                {
                    var carId = kv.Key;
                    // The car is looked up by id and passed to CreateViewModel together with each
                    // lap of that car.
                    car = srvCarDriver.CarMng.GetValue(carId);

                    carValues = _srvCustomField.GetCustomValuesByCar(carId, fields);
                    pitValues = _srvCustomField.GetCustomValuesByCarSession(sessionId, carId, fields);
                    lapsNumber = new int[kv.Value.Count];
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        lapsNumber[i] = kv.Value[i].LapNumber;
                    }
                    lapValues = _srvCustomField.GetCustomValuesByLap(sessionId, carId, lapsNumber, fields);

                    foreach (var lap in kv.Value)
                    {
                        obj = CreateViewModel(lap, car);
                        if (obj != null)
                        {
                            // Adds run inside the row's own update bracket. Values go in from
                            // widest scope to narrowest: event, session, car, car-session, lap.
                            obj.BeginUpdate();
                            // A lap with no entry leaves lapValue null, which
                            // AddCustomValuesToViewModel ignores.
                            lapValues.TryGetValue(lap.LapNumber, out var lapValue);

                            AddCustomValuesToViewModel(eventValues, obj);
                            AddCustomValuesToViewModel(sessionValues, obj);
                            AddCustomValuesToViewModel(carValues, obj);
                            AddCustomValuesToViewModel(pitValues, obj);
                            AddCustomValuesToViewModel(lapValue, obj);
                            obj.EndUpdate();
                            data.Add(obj);
                        }
                    }
                }
            }

            return data;
        }

        #region PROCESS METHODS
        /// <summary>
        /// Only the first argument of the batch is used. ClearAll wins over a column list.
        /// Otherwise each id becomes a placeholder column view model carrying only ColumnId, which
        /// is enough for the view to find the column to remove.
        /// </summary>
        protected void ProcessClearCustomColumns(List<object> obj)
        {
            try
            {
                if (obj.IsNullOrEmpty())
                    return;

                var handleCustomValueChanges = _handleCustomValueChanges;
                var msg = (ClearCustomColumnsArg)obj.FirstOrDefault();

                if (msg.ClearAll)
                {
                    View.ClearCustomColumns(handleCustomValueChanges, true);
                }
                else if (!msg.ColumnIdsToRemove.IsNullOrEmpty())
                {
                    View.RemoveCustomColumns(msg.ColumnIdsToRemove.Select(x => new CustomColumnViewModel() { ColumnId = x }).ToArray(), handleCustomValueChanges);
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// The first argument must be a SortedList of columns keyed by id; any other type yields
        /// null and the call returns without changing the view.
        /// </summary>
        protected void ProcessCustomColumnsReady(List<object> obj)
        {
            if (obj.IsNullOrEmpty())
                return;

            try
            {
                var columns = obj.FirstOrDefault() as SortedList<long, ICustomColumn>;

                if (columns.IsNullOrEmpty())
                    return;

                View.SetCustomColumns(columns);
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Only the first argument is used. ClearAll empties every row's values, and the column and
        /// value id lists are then applied as well, not instead. For a listed column or value id, a
        /// field with any default keeps the entry but resets it to the default; a field without a
        /// default, or one not found for the current event, has the entry removed.
        /// </summary>
        protected void ProcessClearCustomValues(List<object> obj)
        {
            if (!_handleCustomValueChanges || obj.IsNullOrEmpty())
                return;

            try
            {
                var msg = (ClearCustomValuesArg)obj.FirstOrDefault();
                var parentData = _data.Data;
                TData data;
                CustomField parent;

                if (msg.ClearAll)
                {
                    for (int i = 0; i < parentData.Count; i++)
                    {
                        parentData[i].CustomValues?.Clear();
                    }
                }

                if (!msg.ColumnIdsToRemove.IsNullOrEmpty() || !msg.ValuesIdsToRemove.IsNullOrEmpty())
                {
                    var columnIds = msg.ColumnIdsToRemove;
                    var valuesIds = msg.ValuesIdsToRemove;
                    // Fields are indexed by id so that each value's parent field, and its
                    // defaults, can be found for every row.
                    var dictColumns = (_srvCustomField.GetAllCustomFields(_srvContextSelector.CurrentEventId) ?? new List<CustomField>()).ToDictionary(x => x.Id);

                    for (int i = 0; i < parentData.Count; i++)
                    {
                        data = parentData[i];

                        if (!data.CustomValues.IsNullOrEmpty())
                        {
                            if (!columnIds.IsNullOrEmpty())
                            {
                                //Column
                                foreach (var columnId in columnIds)
                                {
                                    if (data.CustomValues.TryGetValue(columnId, out var value))
                                    {
                                        if (dictColumns.TryGetValue(columnId, out parent) && (parent.DefaultNumberValue.HasValue || parent.DefaultStringValue != null || parent.DefaultTimespanValue.HasValue))
                                        {
                                            // INTEGER and String fields both take the string
                                            // default, Number takes the number default and
                                            // Timespan the timespan default. Other types leave the
                                            // value unchanged.
                                            switch (parent.ValueType)
                                            {
                                                case CustomFieldValueType.INTEGER:
                                                case CustomFieldValueType.String:
                                                    value.Value = parent.DefaultStringValue;
                                                    break;
                                                case CustomFieldValueType.Number:
                                                    value.Value = parent.DefaultNumberValue.Value;
                                                    break;
                                                case CustomFieldValueType.Timespan:
                                                    value.Value = parent.DefaultTimespanValue.Value;
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                        else
                                        {
                                            data.RemoveCustomValue(value);
                                        }
                                    }
                                }
                            }

                            //Value
                            for (int j = data.CustomValues.Count - 1; j >= 0; j--)
                            {
                                var kvValue = data.CustomValues.ElementAt(j);
                                if (!valuesIds.IsNullOrEmpty())
                                {
                                    foreach (var valueId in valuesIds)
                                    {
                                        if (valueId > 0 && kvValue.Value.Id == valueId)
                                        {
                                            if (dictColumns.TryGetValue(kvValue.Value.ParentColumnId, out parent) && (parent.DefaultNumberValue.HasValue || parent.DefaultStringValue != null || parent.DefaultTimespanValue.HasValue))
                                            {
                                                switch (parent.ValueType)
                                                {
                                                    case CustomFieldValueType.INTEGER:
                                                    case CustomFieldValueType.String:
                                                        kvValue.Value.Value = parent.DefaultStringValue;
                                                        break;
                                                    case CustomFieldValueType.Number:
                                                        kvValue.Value.Value = parent.DefaultNumberValue.Value;
                                                        break;
                                                    case CustomFieldValueType.Timespan:
                                                        kvValue.Value.Value = parent.DefaultTimespanValue.Value;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                data.RemoveCustomValue(kvValue.Value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the clear handlers, this one uses every argument in the batch. Each
        /// IList&lt;CustomValue&gt; is wrapped and grouped by car id, and arguments of other types
        /// are skipped. A car id above zero targets that car's rows; any other car id marks a value
        /// for every row.
        /// </summary>
        protected void ProcessCustomValuesReady(List<object> obj)
        {
            if (!_handleCustomValueChanges || obj == null)
                return;

            var values = new Dictionary<long, List<CustomValueViewModel>>();

            for (int i = 0; i < obj.Count; i++)
            {
                if (obj[i] is IList<CustomValue> lst)
                {
                    for (int j = 0; j < lst.Count; j++)
                    {
                        var v = new CustomValueViewModel(lst[j]);
                        if (values.TryGetValue(v.CarId, out var list))
                        {
                            list.Add(v);
                        }
                        else
                        {
                            values.Add(v.CarId, new List<CustomValueViewModel>() { v });
                        }
                    }
                }
            }

            if (values.IsNullOrEmpty())
                return;

            try
            {
                var globalValues = new List<CustomValueViewModel>();
                foreach (var carId in values.Keys)
                {
                    var vals = values[carId];

                    if (!vals.IsNullOrEmpty())
                    {
                        // For example, values (car 7, lap 2), (car 7, lap 0) and (car 0) go to car
                        // 7's lap-2 rows, to all of car 7's rows, and to every row in the list.
                        if (carId > 0)
                        {
                            //Car values
                            if (_data.TryGetValue(carId, out var datas))
                            {
                                // One car may hold several rows with the same lap number, for
                                // example laps from two sessions, so rows are grouped by lap.
                                var dict = datas.ToLookup(x => x.LapNumber);
                                for (int j = 0; j < vals.Count; j++)
                                {
                                    var v = vals[j];
                                    var lapNumber = v.LapNumber;
                                    if (lapNumber > 0)
                                    {
                                        // The lookup yields an empty sequence for a lap with no
                                        // rows, so such values are silently skipped.
                                        foreach (var data in dict[lapNumber])
                                        {
                                            data.AddCustomValue(v);
                                        }
                                    }
                                    else
                                    {
                                        // A lap number of zero or below means the value applies to
                                        // the car as a whole, so every row of that car gets it.
                                        foreach (var group in dict)
                                        {
                                            foreach (var data in group)
                                            {
                                                data.AddCustomValue(v);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            globalValues.AddRange(vals);
                        }
                    }
                }

                if (!globalValues.IsNullOrEmpty())
                {
                    //Global values
                    var datas = _data.SafeDataCopy;
                    if(datas != null)
                    {
                        for (int i = 0; i < datas.Count; i++)
                        {
                            var data = datas[i];
                            for (int j = 0; j < globalValues.Count; j++)
                            {
                                data.AddCustomValue(globalValues[j]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Matches by car id and lap number only, ignoring session, and returns the first such row
        /// in that car's sorted order. Returns null for null input, an unknown car, no matching
        /// lap, or any exception.
        /// </summary>
        protected TData FindLap(IObjectWithContext lap)
        {
            try
            {
                if (lap == null)
                    return null;

                if (_data.TryGetValue(lap.CarId, out var laps))
                {
                    if (laps.IsNullOrEmpty())
                        return null;

                    for (int i = 0; i < laps.Count; i++)
                    {
                        var l = laps[i];
                        if (l.LapNumber == lap.LapNumber)
                        {
                            return l;
                        }
                    }
                }

                return null;
            }
            catch(Exception)
            {
                return null;
            }
        }

        #region CustomValue handling

        /// <summary>
        /// Used only when values are not copied into rows; a Data change makes bindings re-read the
        /// now empty shared values.
        /// </summary>
        protected void ProcessCustomValueDataSourceCleared(List<object> obj)
        {
            if (_handleCustomValueChanges)
                return;

            try
            {
                OnPropertyChanged(nameof(Data));
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Used only when values are not copied into rows. The list is refreshed only when the
        /// batch carries at least one ICustomValue inside an IList&lt;ICustomValue&gt;; other
        /// arguments are ignored.
        /// </summary>
        protected void ProcessCustomValueDataSourceItemsRemoved(List<object> obj)
        {
            if (_handleCustomValueChanges)
                return;

            try
            {
                var countUpdatedGroups = new List<ICustomValue>();
                for (int i = 0; i < obj.Count; i++)
                {
                    if (obj[i] is IList<ICustomValue> values)
                    {
                        for (int v = 0; v < values.Count; v++)
                        {
                            countUpdatedGroups.Add(values[v]);
                        }
                    }
                }

                if (countUpdatedGroups.IsNullOrEmpty())
                    return;

                _data.RefreshData();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Same rule as the removal handler: a refresh happens only if some
        /// IList&lt;ICustomValue&gt; argument holds at least one item, so updates already held by
        /// the shared source become visible.
        /// </summary>
        protected void ProcessCustomValueDataSourceItemsUpdated(List<object> obj)
        {
            if (_handleCustomValueChanges)
                return;

            try
            {
                var countUpdatedGroups = new List<ICustomValue>();

                for (int i = 0; i < obj.Count; i++)
                {
                    if (obj[i] is IList<ICustomValue> values)
                    {
                        for (int v = 0; v < values.Count; v++)
                        {
                            countUpdatedGroups.Add(values[v]);
                        }
                    }
                }

                if (countUpdatedGroups.IsNullOrEmpty())
                    return;

                _data.RefreshData();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Same rule as the removal and update handlers. Added values are not copied into rows
        /// here, because in this mode the rows read them from the shared source.
        /// </summary>
        protected void ProcessCustomValueDataSourceItemsAdded(List<object> obj)
        {
            if (_handleCustomValueChanges)
                return;

            try
            {
                var countUpdatedGroups = new List<ICustomValue>();
                for (int i = 0; i < obj.Count; i++)
                {
                    if (obj[i] is IList<ICustomValue> values)
                    {
                        for (int v = 0; v < values.Count; v++)
                        {
                            countUpdatedGroups.Add(values[v]);
                        }
                    }
                }

                if (countUpdatedGroups.IsNullOrEmpty())
                    return;

                _data.RefreshData();
            }
            catch (Exception ex)
            {
                Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
        #endregion

        #endregion
    }
}
