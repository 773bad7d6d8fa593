/*
 * Drives a stint graph on top of a car graph base and hands data table creation, data, sorting,
 * filtering, scales and the title to its data source builder. Language change, cache reset and new
 * event selection trigger a refresh, and stint calculation results are merged into the chart.
 * These messages are queued with TryAddToMsQueue and then run through the handlers registered in
 * ProcessActions. Other messages go to the base. Refresh closes the view when the license lacks
 * the stint graph permission.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Presenter.DataSource;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData.Helpers;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LorroRix.ObjectData.WcfMessages;
using static LorroRix.Client.Presenter.PresenterMsg;

namespace LorroRix.Client.Presenter;

public class PresenterStintGraph : PresenterBaseCarGraph<IViewStintGraph, PresenterStintGraphDataSource>, IPresenterStintGraph
{
    private readonly IServiceCalculation _srvCalculation;

    public PresenterStintGraph(IViewStintGraph aView, IServiceCalculation srvCalculation, IServiceContextSelector srvCtx, IServiceTimes srvTimes, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceCarSelection srvCarSelection)
        : base(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection)
    {
        _srvCalculation = srvCalculation;
        // The builder gets the same services as the base, plus the calculation service.
        _dataSourceBuilder.InitServices(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvCalculation);

        GroupMessageList.Add(WcfMsgCalculationStintResultsRsp);
        ProcessActions.Add(WcfMsgLanguageSelectResult, DoRefresh);
        ProcessActions.Add(WcfMsgCacheResetRsp, DoRefresh);

        ProcessActions.Add(WcfMsgCalculationStintResultsRsp, DoProcessStintResultRsp);
        ProcessActions.Add(WcfMessages.WcfMsgNewEventSelected, DoRefresh);

        SubscribeMvpMsg(WcfMsgLanguageSelectResult, MsgPriority.Normal);
        SubscribeMvpMsg(WcfMsgCacheResetRsp, MsgPriority.Normal);
        // Stint results and new event selection use MsgPriority.After. The other two use Normal.
        SubscribeMvpMsg(WcfMsgCalculationStintResultsRsp, MsgPriority.After);
        SubscribeMvpMsg(WcfMessages.WcfMsgNewEventSelected, MsgPriority.After);
    }

    public ObservableCollection<Tuple<StintValueType, string>> ValueTypes => _dataSourceBuilder.ValueTypes;

    public StintValueType SelectedValueType
    {
        get
        {
            return _dataSourceBuilder.SelectedValueType;
        }
        set
        {
            // Acts only on a real change. No refresh runs while the view is loading its options,
            // so restoring a saved value does not trigger a reload.
            if (!Equals(_dataSourceBuilder.SelectedValueType, value))
            {
                _dataSourceBuilder.SelectedValueType = value;
                if (!View.IsLoadingOptions)
                {
                    CmdRefresh.Execute(null);
                }

                OnPropertyChanged(nameof(SelectedValueType));
                // The title depends on the value type, so it is rebuilt here.
                SetGraphName();
            }
        }
    }

    public override void Refresh()
    {
        try
        {
            // Checked on every refresh. Without the permission the view closes before base.Refresh
            // runs.
            if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.StintGraph))
            {
                CloseView();
                return;
            }

            base.Refresh();
        }
        catch (Exception exp)
        {
            Logger.Warn(GetType().Name + " - " + exp.Message);
        }
    }

    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {

            if (message == WcfMsgLanguageSelectResult || message == WcfMsgCacheResetRsp || message == WcfMsgCalculationStintResultsRsp || message == WcfMessages.WcfMsgNewEventSelected)
            {
                // Queued as a message and args pair, and later handled by the ProcessActions entry
                // for that message.
                TryAddToMsQueue(new System.Collections.Generic.KeyValuePair<string, object>(message, args));
            }
            else
            {
                base.OnMvpMsgreceived(message, args);
            }
        }
        catch (Exception exp)
        {
            Logger.Error(GetType().Name + " - " + exp.Message);
        }
    }

    protected override void BeginInitializing()
    {
        base.BeginInitializing();
        // The value type list is filled through the view's dispatcher.
        View.ViewDispatcher.Invoke(DoFillValueType);
    }

    protected override void SetGraphName()
    {
        View?.SetTitle(_dataSourceBuilder.GetGraphName());
    }

    protected override System.Data.DataTable CreateDataTable(string name)
    {
        return _dataSourceBuilder.CreateDataTable(name);
    }

    protected override void SetData()
    {
        _dataSourceBuilder.SetData();
    }

    protected override void SetScales()
    {
        View.SetScales(_dataSourceBuilder.IsSelectedValueTypeNumeric());
    }

    protected override void SortData()
    {
        _dataSourceBuilder.SortData();
    }

    protected override void FilterData()
    {
        _dataSourceBuilder.FilterData();
    }

    /// <summary>
    /// Items in the batch that are not CalculationResultArgs are ignored.
    /// </summary>
    private void DoProcessStintResultRsp(List<object> results)
    {
        if (results == null)
        {
            return;
        }

        try
        {
            List<CalculationResultArgs> listResult = new();
            for (int i = 0; i < results.Count; i++)
            {
                if (results[i] is CalculationResultArgs r)
                {
                    // A restart result reinitializes the whole graph and drops the rest of the
                    // batch. For example, with [stint result, restart], nothing is added.
                    if (r.IsRestartAllResult)
                    {
                        Initialize();
                        return;
                    }

                    listResult.Add(r);
                }
            }

            bool hasChange = false;
            for (int i = 0; i < listResult.Count; i++)
            {
                CalculationResultArgs calcResult = listResult[i];
                // Overall results are skipped, and only per-car stint results are plotted.
                if (calcResult?.Result?.StintResults != null && !calcResult.IsOverallResult)
                {
                    foreach (StintResult stint in calcResult.Result.StintResults)
                    {
                        // Extrapolated stints are included only when ShowExtrapolated is set.
                        if (_dataSourceBuilder.ShowExtrapolated || !stint.IsExtrapolatedStint)
                        {
                            StintViewModel s = _dataSourceBuilder.CreateStintViewModel(calcResult.Result.CarId, stint); // Based on selection in UI or not we can have a null value
                            if (s != null)
                            {
                                // With |=, hasChange becomes true if any AddData call reports a
                                // change.
                                hasChange |= _dataSourceBuilder.AddData(s);
                            }
                        }
                    }
                }
            }

            if (hasChange)
            {
                // The chart is redrawn at most once per batch, and only if data was added.
                RefreshChart();
            }
        }
        catch (Exception exp)
        {
            Logger.Warn(GetType().Name + " - process:" + nameof(DoProcessStintResultRsp) + " - " + exp.Message);
        }
    }

    private void DoFillValueType()
    {
        // Cleared first so that repeated initialization does not duplicate entries.
        _dataSourceBuilder.ValueTypes.Clear();
        var strVT = EnumTools.EnumToList<StintValueType>();
        foreach (var value in strVT)
        {
            _dataSourceBuilder.ValueTypes.Add(new Tuple<StintValueType, string>(value.Key, value.Text));
        }
    }
}
