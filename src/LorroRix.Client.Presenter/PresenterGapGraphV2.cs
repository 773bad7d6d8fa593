/*
 * Presents a gap graph by keeping the reference car, reference lap time and extrapolated zone in
 * the shared data source builder, and pushing the builder's cars and tables to the view. Timing,
 * reference-lap and calculation messages are queued through the base presenter. Six of them map to
 * the inherited DoRefresh, while overall calculation results are loaded into the builder and arm a
 * one-shot timer. That timer's callback filters the data and redraws the chart on the view's
 * dispatcher. Full reloads go through RefreshAllData, whose flag also makes OnDoRefresh(bool) skip
 * while a reload runs.
 */
#region using

using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.Presenter.DataSource;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using LorroRix.Client.ObjectData.ViewModel;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp;
using Atom.Mvp.Wpf;

#endregion


namespace LorroRix.Client.Presenter
{
    public class PresenterGapGraphV2 : PresenterBaseCarGraph<IViewGapGraph, PresenterGapGraphDataSource>, IPresenterGapGraph
    {
        #region Fields

        /// <summary>
        /// One-shot delay timer, created idle and armed only by OnUpdateTimerElapse.
        /// </summary>
        private readonly Timer updateTimer;

        /// <summary>
        /// Set for the whole of RefreshAllData; both RefreshAllData and OnDoRefresh(bool) return
        /// early while it is true.
        /// </summary>
        private bool isRefreshingAllData;

        private bool isGraphVisible;

        #endregion

        #region life cycle

        public PresenterGapGraphV2(IViewGapGraph aView, IServiceCalculation srvCalcul, IServiceContextSelector srvCtx, IServiceCarDriver srvCar, IServiceEventSession srvEventSession, IServiceTimes srvTimes, IServiceCarSelection srvCarSelection, IServiceClientConfig srvClientConfig)
            : base(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection)
        {
            // Gives the builder every service, including the calculation and client-config
            // services that the base constructor does not take.
            _dataSourceBuilder.InitServices(aView, srvCtx, srvTimes, srvCar, srvEventSession, srvCarSelection, srvCalcul, srvClientConfig);

            // Both -1 values mean Timeout.Infinite, so nothing fires until Change is called. The
            // method group binds to OnDoRefresh(object) because TimerCallback takes an object.
            this.updateTimer = new Timer(this.OnDoRefresh, null, -1, -1);

            // The same seven messages are mapped here, subscribed below and queued by
            // OnMvpMsgreceived, so adding a message means updating all three places.
            this.ProcessActions.Add(CconstantMsg.RefreshRefCarList, DoRefresh);
            this.ProcessActions.Add(CconstantMsg.RefLapChanged, DoRefresh);
            this.ProcessActions.Add(CconstantMsg.RefreshLiveTimingData, DoRefresh);
            this.ProcessActions.Add(CconstantMsg.CarDriverTimesUpdated, DoRefresh);
            this.ProcessActions.Add(CconstantMsg.TimesChanged, DoRefresh);
            this.ProcessActions.Add(CconstantMsg.ResultCalcBroadcastEvent, DoRefresh);
            this.ProcessActions.Add(CconstantMsg.CalculationResults, this.OnDoCalcResult);

            SubscribeMvpMsg(CconstantMsg.RefreshRefCarList, MsgPriority.After);
            SubscribeMvpMsg(CconstantMsg.RefLapChanged, MsgPriority.After);
            SubscribeMvpMsg(CconstantMsg.RefreshLiveTimingData, MsgPriority.After);
            SubscribeMvpMsg(CconstantMsg.ResultCalcBroadcastEvent, MsgPriority.After);
            SubscribeMvpMsg(CconstantMsg.TimesChanged, MsgPriority.After);
            SubscribeMvpMsg(CconstantMsg.CarDriverTimesUpdated, MsgPriority.After);
            SubscribeMvpMsg(CconstantMsg.CalculationResults, MsgPriority.After);
        }

        #endregion

        #region Properties

        public ObservableCollection<Tuple<string, string>> RefCars => this._dataSourceBuilder.RefCars;

        public string SelectedRefCar
        {
            get => this._dataSourceBuilder.SelectedRefCar;
            set
            {
                // Only a real change refreshes. The builder is updated before CmdRefresh runs so
                // the refresh sees the new car, and the binding is notified afterwards.
                if (this._dataSourceBuilder.SelectedRefCar != value)
                {
                    this._dataSourceBuilder.SelectedRefCar = value;
                    this.CmdRefresh.Execute(null);
                    this.OnPropertyChanged("SelectedRefCar");
                }
            }
        }

        public TimeSpan? SelectedRefLaptime
        {
            get => this._dataSourceBuilder.SelectedRefLaptime;
            set
            {

                // Null compares unequal to any lap time, so clearing the reference time also
                // triggers a refresh.
                if (this._dataSourceBuilder.SelectedRefLaptime != value)
                {
                    this._dataSourceBuilder.SelectedRefLaptime = value;
                    this.CmdRefresh.Execute(null);
                    this.OnPropertyChanged("SelectedRefLaptime");
                }
            }
        }

        public int ExtrapolatedZoneStart
        {
            get => this._dataSourceBuilder.ExtrapolatedZoneStart;
            set
            {
                // Unlike the reference selections, this does not run CmdRefresh; RefreshChart
                // raises its change notification on each pass instead.
                if (this._dataSourceBuilder.ExtrapolatedZoneStart != value)
                {
                    this._dataSourceBuilder.ExtrapolatedZoneStart = value;
                    this.OnPropertyChanged("ExtrapolatedZoneStart");
                }
            }
        }

        public bool IsGraphVisible
        {
            get => this.isGraphVisible;
            set
            {
                if (this.isGraphVisible != value)
                {
                    this.isGraphVisible = value;
                    this.OnPropertyChanged("IsGraphVisible");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Writes straight to the builder and bypasses the property setters, so neither CmdRefresh
        /// nor PropertyChanged runs here.
        /// </summary>
        public override void LoadOptions(AtomPersistenceData persistenceData)
        {
            if (persistenceData is ViewGapGraphPersistenceData viewGapGraphPersistenceData)
            {
                this._dataSourceBuilder.SelectedRefCar = viewGapGraphPersistenceData.SelectedRefCar;
                // The saved lap time is a decimal number of seconds, so 92.5 becomes 00:01:32.5.
                // Anything that is not a boxed decimal, including null, clears the reference lap
                // time.
                this._dataSourceBuilder.SelectedRefLaptime = viewGapGraphPersistenceData.SelectedRefLaptime is decimal refLaptime ? TimeSpan.FromSeconds((double)refLaptime) : null;
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                // The seven handled messages go to the base message queue, and every other message
                // goes to the base handler. A failure is logged and not rethrown.
                if (message == CconstantMsg.TimesChanged || message == CconstantMsg.CarDriverTimesUpdated || message == CconstantMsg.CalculationResults || message == CconstantMsg.RefreshRefCarList || message == CconstantMsg.RefLapChanged || message == CconstantMsg.RefreshLiveTimingData || message == CconstantMsg.ResultCalcBroadcastEvent)
                {
                    this.TryAddToMsQueue(new KeyValuePair<string, object>(message, args));
                }
                else
                {
                    base.OnMvpMsgreceived(message, args);
                }
            }
            catch (Exception e)
            {
                this.Logger.Error(this.GetType().Name + "::OnMvpMsgreceived() : " + e.Message);
            }
        }

        protected override void ClearData()
        {
            this._dataSourceBuilder.ClearData();
        }

        protected override void LoadData()
        {
            try
            {
                // The graph is shown only for qualification sessions, but the data is still
                // refreshed for every session type.
                this.IsGraphVisible = this._dataSourceBuilder.SessionType == SessionType.Qualification;

                this.RefreshAllData();
            }
            catch (Exception e)
            {
                this.Logger.Warn(this.GetType().Name + "::LoadDataA() : " + e.Message);
            }
        }

        protected override void RefreshAllData()
        {
            // Detect if code re-entrency
            if (this.isRefreshingAllData)
                return;

            try
            {
                this.isRefreshingAllData = true;

                // The builder reloads first so that the car list and tables read below are
                // current.
                this._dataSourceBuilder.RefreshAllData();
                var TabCarOrDriver = base._dataSourceBuilder.CarsOrDrivers;

                if (this.ShowWatchedOnly)
                {
                    // ShowWatchedOnly narrows only the car list passed to the view; the data
                    // tables are passed unfiltered.
                    TabCarOrDriver = TabCarOrDriver.Where(_ => _.Watch).ToList();
                }

                // The tables are handed to the view while the builder's lock is held, so they are
                // not changed during the handover.
                lock (this._dataSourceBuilder.LockSyncDatatable)
                {
                    this.View.SetData(TabCarOrDriver, this._dataSourceBuilder.GetSelectedCarsOrDrivers(), this._dataSourceBuilder.DataTables, null);
                }

                this.View.RefreshChart();
                // Tells the view whether the selected reference is the builder's fixed
                // reference-time entry rather than a car.
                this.View.SetIsRefTime(this._dataSourceBuilder.SelectedRefCar == GapGraphDataSource.RefTimeRefCar);
            }
            catch (Exception e)
            {
                this.Logger.Warn(this.GetType().Name + "::RefreshAllData() : " + e.Message);
            }
            finally
            {
                // Cleared in finally, so a reload that throws does not block every later refresh.
                this.isRefreshingAllData = false;
            }
        }

        protected override void SetGraphName()
        {
        }

        protected override DataTable CreateDataTable(string name)
        {
            return this._dataSourceBuilder.CreateDataTable(name);
        }

        protected override void SetData()
        {
            this._dataSourceBuilder.SetData();
        }

        protected override void FilterData()
        {
            this._dataSourceBuilder.FilterData();
        }

        protected override void RefreshChart()
        {
            if (this.View != null)
            {
                this.FilterData();
                ((IViewBaseWpf)this.View).ViewDispatcher.InvokeAsync(this.RefreshGraph);
                // Raised after each filter pass so that bindings re-read the zone start.
                this.OnPropertyChanged("ExtrapolatedZoneStart");
                return;
            }
        }

        /// <summary>
        /// Skips while a full reload runs; otherwise runs the reload or the redraw on the thread
        /// pool so the caller does not wait.
        /// </summary>
        private void OnDoRefresh(bool askRefresh)
        {
            PresenterGapGraphV2 presenter = this;

            if (this.isRefreshingAllData)
                return;

            Task.Run(() =>
            {
                presenter.RefreshData(askRefresh);
            });
        }

        /// <summary>
        /// Reloads all the data when asked, else redraws the chart from the data held.
        /// </summary>
        private void RefreshData(bool askRefresh)
        {
            if (askRefresh) this.RefreshAllData();
            else this.RefreshChart();
        }

        private void OnUpdateTimerElapse()
        {
            // Arms the timer for one second with no repeat. Each call restarts the countdown, so
            // results at 0, 400 and 900 ms give one redraw at about 1900 ms.
            this.updateTimer.Change(1000, -1);
        }

        private void OnDoCalcResult(List<object> args)
        {
            // A null list is ignored, and entries that are not CalculationResultArgs are dropped
            // before processing.
            if (args == null) return;

            List<CalculationResultArgs> cra = new List<CalculationResultArgs>();
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is CalculationResultArgs res)
                {
                    cra.Add(res);
                }
            }

            for (int i = 0; i < cra.Count; i++)
            {
                CalculationResultArgs res = cra[i];
                if (res != null && res.Result != null)
                {
                    CalculationResult result = res.Result;

                    try
                    {
                        // Only overall results are loaded, and a redraw is scheduled only when
                        // LoadCalcResult returns true.
                        if (res.IsOverallResult)
                        {
                            if (this._dataSourceBuilder.LoadCalcResult(result))
                            {
                                this.OnUpdateTimerElapse();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // A failing result is logged and the loop carries on with the next one.
                        this.Logger.Warn("OnDoCalculation : on succeffully applying result" + e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread; it only redraws from the data held and
        /// never does a full reload.
        /// </summary>
        private void OnDoRefresh(object args)
        {
            this.RefreshChart();
        }

        private void RefreshGraph()
        {
            // Runs on the view's dispatcher, where RefreshChart queues it.
            this.View.RefreshChart();
        }

        #endregion
    }
}
