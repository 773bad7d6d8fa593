/*
 * Presents live gaps for the current session's cars. Option setters and incoming MVP messages
 * choose between a full Refresh and a lighter LoadData(false). Refresh reloads the power-mode
 * colors, resets the zoom and refills the reference car list before the gaps are computed. Gap
 * rows come from IServiceInstantGap.ComputeGapViewModels over the cars from IServiceCarDriver and
 * are handed to the UI dispatcher, and each update ends in View.RefreshChart. In/out time messages
 * only change the highlight mode of rows already shown, and a listener on SelectedCars keeps a
 * list of tracked car ids.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Atom.Core;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IService.Service;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData.DataStream;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System.Collections.ObjectModel;

namespace LorroRix.Client.Presenter
{
    public partial class PresenterLiveGaps : PresenterBaseWpf<IViewLiveGaps>, IPresenterLiveGaps
    {
      private readonly IServiceCarDriver _srvCar;
      private readonly IServiceContextSelector _srvCtx;
      private readonly IServiceCalculation _srvCalculation;
      private readonly IServiceTimes _srvTimes;
      private readonly IServiceInstantGap _srvInstantGap;
      private readonly IServiceDataStream _srvDataStream;
      /// <summary>
      /// Backs WorkingMessage, which only stores the text and raises PropertyChanged.
      /// </summary>
      private string _workingMessage;
      /// <summary>
      /// Holds the current gap rows; it is replaced as a whole by LoadData(List) on the UI thread
      /// and cleared in place when no cars exist.
      /// </summary>
      private List<LiveGapViewModel> _data;
      private string _errorMessage;
      private string _refCarName;
      private bool _refCarEnabled;
      private bool _rangeManualEnabled;
      private double? _rangeMin;
      private double? _rangeMax;
      private ICommand _commandRefresh;
      private bool _showWatchedOnly;
      private bool _enablePassAroundFilter;
      private bool _showGhosts;
      /// <summary>
      /// When this equals 1, NewInOutTimes messages are ignored entirely.
      /// </summary>
      private int _pasMode;
      /// <summary>
      /// The initial instance gets the CollectionChanged handler in the constructor; assigning a
      /// new collection through SelectedCars does not attach the handler to it.
      /// </summary>
      private ObservableCollection<LiveGapViewModel> _selectedCars = new ObservableCollection<LiveGapViewModel>();
      /// <summary>
      /// Car ids of rows added to SelectedCars, kept without duplicates by
      /// SelectedCars_CollectionChanged and emptied when LoadData finds no cars.
      /// </summary>
      private List<long> _trackedCarIds = new List<long>();
      /// <summary>
      /// Exposed read-only through RefCars and refilled in place on the application dispatcher, so
      /// bindings keep the same collection instance.
      /// </summary>
      private ObservableCollection<CarViewModel> _refCars = new ObservableCollection<CarViewModel>();

        public PresenterLiveGaps(IViewLiveGaps aView, IServiceContextSelector srvCtx,IServiceCalculation srvCalculation,IServiceCarDriver srvCar,IServiceTimes srvTimes,IServiceInstantGap srvInstantGap, IServiceDataStream srvDataStream)
            : base(aView)
        {
            _srvCtx = srvCtx;
            _srvCalculation = srvCalculation;
            _srvCar = srvCar;
            _srvTimes = srvTimes;
            _srvInstantGap = srvInstantGap;
            _srvDataStream = srvDataStream;

            // Starting with an empty list lets the message handlers and LoadData use Data without
            // first creating it.
            Data = new List<LiveGapViewModel>();

            // Hooked before the subscriptions so selection changes are tracked from the start.
            InitSelectedCarsListener();

            SubscribeMvpMsg(EMvpMessage.Session_Changed, MsgPriority.Normal);
            SubscribeMvpMsg(EMvpMessage.Calculation_ResultReceived, MsgPriority.Normal);
            SubscribeMvpMsg(EMvpMessage.LiveGap_RefCarChanged, MsgPriority.Normal);
            SubscribeMvpMsg(EMvpMessage.Calculation_LapReceived, MsgPriority.Normal);
            SubscribeMvpMsg(EMvpMessage.NewInOutTimes, MsgPriority.Normal);
            // The remaining subscriptions use MsgPriority.After, whereas the session, result, ref
            // car, lap and in/out messages above use Normal.
            SubscribeMvpMsg(EMvpMessage.LiveGap_ShowWatchedOnlyChanged, MsgPriority.After);
            SubscribeMvpMsg(EMvpMessage.LiveGap_RefCarPassAroundChanged, MsgPriority.After);
            SubscribeMvpMsg(EMvpMessage.DataStreamConfig_Changed, MsgPriority.After);
            SubscribeMvpMsg(EMvpMessage.LiveGap_RangeZoomRequested, MsgPriority.After);
        }

        public List<LiveGapViewModel> Data { get => _data; set { _data = value; OnPropertyChanged(); } }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<CarViewModel> RefCars { get => _refCars; }

        public string RefCarName
        {
            get => _refCarName;
            set
            {
                _refCarName = value;
                // While the view is loading saved options, each setter only stores its value, so
                // restoring several options does not start a reload for each one.
                if (!View.IsLoadingOptions)
                {
                    // Runs before OnPropertyChanged, so the reload starts before bindings hear of
                    // the new name; with no equality check, setting the same name again still
                    // refreshes.
                    Refresh();
                }
                OnPropertyChanged();
            }
        }

        public bool RefCarEnabled
        {
            get => _refCarEnabled;
            set
            {
                _refCarEnabled = value;
                if (!View.IsLoadingOptions)
                {
                    Refresh();
                }                
                OnPropertyChanged();
            }
        }

        public bool RangeManualEnabled
        {
            get => _rangeManualEnabled;
            set
            {
                _rangeManualEnabled = value;
                if (!View.IsLoadingOptions)
                {
                    Refresh();
                }                
                OnPropertyChanged();
            }
        }

        public double? RangeMin
        {
            get => _rangeMin;
            set
            {
                _rangeMin = value;
                if (!View.IsLoadingOptions)
                {
                    Refresh();
                }                
                OnPropertyChanged();
            }
        }

        public double? RangeMax
        {
            get => _rangeMax;
            set
            {
                _rangeMax = value;
                if (!View.IsLoadingOptions)
                {
                    Refresh();
                }                
                OnPropertyChanged();
            }
        }

        public bool ShowWatchedOnly
        {
            get => _showWatchedOnly;
            set
            {
                // Unlike the reference car and range setters, this filter is guarded against
                // unchanged values and calls LoadData(false), which keeps the reference car list
                // and the chart zoom.
                if (_showWatchedOnly != value)
                {
                    _showWatchedOnly = value;
                    if (!View.IsLoadingOptions)
                    {
                        LoadData(false);
                    }
                    OnPropertyChanged();
                }
            }
        }

        public bool EnablePassAroundFilter
        {
            get => _enablePassAroundFilter;
            set
            {
                if (_enablePassAroundFilter != value)
                {
                    _enablePassAroundFilter = value;
                    if (!View.IsLoadingOptions)
                    {
                        LoadData(false);
                    }
                    OnPropertyChanged();
                }
            }
        }
        
        public bool ShowGhosts
        {
            get => _showGhosts;
            set
            {
                if (_showGhosts != value)
                {
                    _showGhosts = value;
                    if (!View.IsLoadingOptions)
                    {
                        LoadData(false);
                    }
                    OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<LiveGapViewModel> SelectedCars
        {
            get => _selectedCars;
            set 
            { 
                _selectedCars = value; 
                OnPropertyChanged();
            }
        }

        public string WorkingMessage
        {
            get => _workingMessage;
            set
            {
                _workingMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Created lazily on first access and cached, so every binding gets the same RelayCommand.
        /// </summary>
        public ICommand CmdRefresh => _commandRefresh ?? (_commandRefresh = new RelayCommand(ExecuteRefresh));

        public string GetViewTitle() => this.GetMultiViewTitle("All positions");     

        /// <summary>
        /// The order matters: colors are loaded and the zoom reset before LoadData(true) recomputes
        /// rows and refills the reference cars. Any exception is logged rather than thrown.
        /// </summary>
        public override void Refresh()
        {
            try
            {
                LoadPowerModeColors();
                View.ResetZoom();
                LoadData(true);
            }
            catch (Exception e)
            {
                Logger.Error(nameof(LoadData) + ": " + e.Message);
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
          try
          {
            switch (message)
            {
              case EMvpMessage.Session_Changed:
              case EMvpMessage.LiveGap_RefCarChanged:
              case EMvpMessage.LiveGap_ShowWatchedOnlyChanged:
                // These messages may change the car set or the reference car, so the reference car
                // list is refilled too.
                LoadData(true);
                break;

              case EMvpMessage.Calculation_ResultReceived:
                // check for overall result
                CalculationResultArgs calcArgs = args as CalculationResultArgs;
                // Only an overall result with a non-null Result reloads the rows; other results
                // are ignored.
                if (calcArgs?.Result != null && calcArgs.IsOverallResult)
                {
                  LoadData(false);
                }
                break;

              case EMvpMessage.Calculation_LapReceived:
              case EMvpMessage.LiveGap_RefCarPassAroundChanged:
                if (Data != null)
                {
                  // Lap and pass-around changes do not recompute gaps; they refill the reference
                  // cars and raise change notifications for the name properties of each row.
                  LoadDataDriverPackPre();

                  // Iterates a copy so the loop is unaffected if Data is replaced while
                  // notifications are raised.
                  var viewModelsArray = Data.ToArray();
                  foreach (var viewModel in viewModelsArray)
                  {
                    viewModel?.OnPropertyChanged(nameof(LiveGapViewModel.Driver));
                    viewModel?.OnPropertyChanged(nameof(LiveGapViewModel.CarNameDisplay));
                    viewModel?.OnPropertyChanged(nameof(LiveGapViewModel.DriverShortName));
                  }
                }
                break;

              case EMvpMessage.NewInOutTimes:
                if (_pasMode == 1)
                {
                  return;
                }

                if (!(args is WcfMsgSetInOutTimes.Results inOutResults) ||
                    inOutResults.InOutTimes.IsNullOrEmpty()) return;

                var viewModels = Data;
                // ToDictionary throws on a repeated CarId, and the outer catch then logs the error
                // and drops the message.
                var viewModelsDict = viewModels?.ToDictionary(x => x.CarId);
                if (viewModelsDict.IsNullOrEmpty()) return;

                var currentSessionId = _srvCtx.CurrentSessionId;
                InOutInfo info;
                var updated = false;
                foreach (var io in inOutResults.InOutTimes)
                {
                  // In/out entries for other sessions are skipped.
                  if (io.SessionId != currentSessionId) continue;

                  info = _srvTimes.GetInOutInfosLapByLap(io.CarId, currentSessionId, io.LapNumber)
                    ?.FirstOrDefault().Value;
                  if (info == null) continue;

                  // Fanboost takes precedence: an entry with both PowerModeFanboostOn and
                  // PowerModeAttackOn set gives PowerModeFanBoost, and one with neither gives
                  // None.
                  var highlightMode = info.PowerModeFanboostOn ? TrackCarHighlightMode.PowerModeFanBoost
                    : info.PowerModeAttackOn ? TrackCarHighlightMode.PowerModeAttack
                    : TrackCarHighlightMode.None;

                  // Rows whose mode is already correct are left alone, so the chart is redrawn
                  // only if at least one row changes.
                  if (!viewModelsDict.TryGetValue(io.CarId, out var carVm) ||
                      carVm.TrackCarHighlightMode == highlightMode) continue;

                  carVm.TrackCarHighlightMode = highlightMode;
                  updated = true;
                }

                if (!updated) return;
                // Invoke is synchronous, so the handler waits until the chart has redrawn on the
                // view thread.
                View.ViewDispatcher.Invoke(RefreshChartInt);
                break;

              case EMvpMessage.DataStreamConfig_Changed:
                LoadPowerModeColors();
                break;

              case EMvpMessage.LiveGap_RangeZoomRequested:
                // A zoom request changes the gap rows only when ghosts are shown, so otherwise
                // nothing is reloaded.
                if (ShowGhosts)
                {
                  LoadData(false);
                }
                break;
            }
          }
          catch (Exception e)
          {
            Logger.Error(nameof(OnMvpMsgreceived) + ": " + e.Message);
          }
        }

        private void LoadPowerModeColors()
        {
          // Power-mode highlight colors from the active fe data stream configuration
          // (yellow = attack, green = fanboost — the presentation defaults).
          try
          {
            // When there is no configuration, or it does not deserialize to IDataStreamFE, the
            // colors keep their previous values. The colors are static, so they apply to every
            // LiveGapViewModel at once.
            var dsconfig = _srvDataStream.GetDataStreamConfig(_srvCtx.CurrentSessionId);
            if (dsconfig != null &&
                DataStreamConfigFactory.DeserializeConfig(dsconfig.Config, (EDataStream)dsconfig.EDataStreamType) is IDataStreamFE dsConfigFE)
            {
              LiveGapViewModel.PowerModeAttackColor = dsConfigFE.PowerModeAttackColor;
              LiveGapViewModel.PowerModeFanboostColor = dsConfigFE.PowerModeFanboostColor;
            }
          }
          catch (Exception)
          {
            // Defaults are used only when reading or deserializing the configuration throws.
            LiveGapViewModel.PowerModeAttackColor = "Yellow";
            LiveGapViewModel.PowerModeFanboostColor = "Lime";
          }
        }

        /// <summary>
        /// Refills the reference car list from the current cars (UI thread).
        /// </summary>
        private void LoadRelatedCars(IEnumerable<CarViewModel> cars)
        {
          _refCars.Clear();
          foreach (var car in cars) _refCars.Add(car);
        }

        /// <summary>
        /// Refills the reference car list without recomputing gaps. An empty or null car set leaves
        /// the list unchanged, and a failure is only logged as a warning.
        /// </summary>
        private void LoadDataDriverPackPre()
        {
          try
          {
            IEnumerable<CarViewModel> cars = _srvCar.GetCurrentCarViewModels(false);

            if (!cars.IsNullOrEmpty())
            {
              // The synchronous Invoke means the list is updated before the message handler goes
              // on to raise the row notifications.
              Application.Current.Dispatcher.Invoke(() => LoadRelatedCars(cars));
            }
          }
          catch (Exception e)
          {
            Logger.Warn(GetType().Name + $".{nameof(LoadData)}() failed on getting current grid : {e.Message}");
          }
        }

        /// <summary>
        /// Computes rows on the calling thread and passes them to the UI dispatcher. With
        /// isLoadCars the reference car list is refilled first, synchronously.
        /// </summary>
        private void LoadData(bool isLoadCars)
      {
          IEnumerable<CarViewModel> cars = _srvCar.GetCurrentCarViewModels(false);

          // With no cars, the tracked ids and rows are cleared and the chart is redrawn empty,
          // with no call to the gap service.
          if (cars.IsNullOrEmpty())
          {
            _trackedCarIds?.Clear();
            Data.Clear();
            View.ViewDispatcher.InvokeAsync(RefreshChartInt);
            return;
          }

          if (isLoadCars)
          {
            Application.Current.Dispatcher.Invoke(() => LoadRelatedCars(cars));
          }

          // If ComputeGapViewModels fails, this empty default is shown, which clears the chart
          // rather than keeping the old rows.
          IEnumerable<LiveGapViewModel> refreshes = Array.Empty<LiveGapViewModel>();
          // The filters are read when the call is made, so a setter that changes a field and then
          // calls LoadData passes its new value.
          Result<IEnumerable<LiveGapViewModel>> rslt = _srvInstantGap.ComputeGapViewModels(RefCarName, RefCarEnabled, ShowWatchedOnly, EnablePassAroundFilter, ShowGhosts, cars);
          if (rslt.IsSuccess)
          {
            refreshes = rslt.Value;
          }

          // The ToList call runs on the dispatcher inside the queued action, so the result
          // sequence is enumerated on the UI thread.
          View.ViewDispatcher.InvokeAsync(() => LoadData(refreshes.ToList()));
      }

        /// <summary>
        /// Shows the computed gaps (UI thread) and redraws the chart.
        /// </summary>
        private void LoadData(List<LiveGapViewModel> gaps)
        {
            Data = gaps;
            RefreshChartInt();
        }

        /// <summary>
        /// Only the first item of an Add or Remove is added to or removed from the tracked ids. Any
        /// Add or Remove with items redraws the chart, even when the id was already tracked or
        /// absent. Other actions such as Reset change nothing.
        /// </summary>
        private void SelectedCars_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                var refreshChart = false;
                if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null && e.NewItems.Count >= 1)
                {
                    refreshChart = true;
                    if (e.NewItems[0] is LiveGapViewModel newVm && !_trackedCarIds.Contains(newVm.CarId))
                    {
                        _trackedCarIds.Add(newVm.CarId);
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null && e.OldItems.Count >= 1)
                {
                    refreshChart = true;
                    if (e.OldItems[0] is LiveGapViewModel oldVm && _trackedCarIds.Contains(oldVm.CarId))
                    {
                        _trackedCarIds.Remove(oldVm.CarId);
                    }
                }

                if (refreshChart)
                {
                    // The redraw is queued with InvokeAsync, so the handler returns without
                    // waiting for the chart.
                    View.ViewDispatcher.InvokeAsync(() =>
                    {
                        View.RefreshChart();
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"{nameof(SelectedCars_CollectionChanged)} {ex.Message}");
            }
        }

        private void InitSelectedCarsListener()
        {
            _selectedCars.CollectionChanged += SelectedCars_CollectionChanged;
        }

        /// <summary>
        /// Removes the handler that InitSelectedCarsListener attached to the current _selectedCars
        /// instance.
        /// </summary>
        private void DestroySelectedCarsListener()
        {
            _selectedCars.CollectionChanged -= SelectedCars_CollectionChanged;
        }

        /// <summary>
        /// The command parameter is ignored, and a command refresh does the same full Refresh as
        /// the option setters.
        /// </summary>
        private void ExecuteRefresh(object parameter)
        {
            Refresh();
        }

        /// <summary>
        /// Has the method-group signature needed by ViewDispatcher.Invoke and InvokeAsync, and it
        /// must run on the view's thread.
        /// </summary>
        private void RefreshChartInt()
        {
            View.RefreshChart();
        }
    }
}
