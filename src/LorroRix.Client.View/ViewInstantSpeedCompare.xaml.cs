/*
 * Hosts a DevExpress chart of instant speed series, each bound to an InstantSpeedItem, and passes
 * user actions to an IPresenterInstantSpeedCompare reached through the Presenter property. Series
 * visibility is the shared state. The presenter's flags (ref car, power modes, raw and dis speed)
 * gate each series in OnPointValuesChanged(Series, bool), and RefreshChart reapplies them after
 * bound data changes by reading the visible CarSessionLap keys and feeding them back. Legend check
 * changes arrive through a DependencyPropertyDescriptor subscription that RefreshChart detaches
 * and re-attaches per series, while _visibilityUpdate keeps the view's own bulk loops from echoing
 * to the presenter. Report export, options persistence and file dialogs are offered to outside
 * callers, with chart reads marshalled onto the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Persistence;
using Microsoft.Win32;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewInstantSpeedCompare : ViewWpfDevExpress, IViewInstantSpeedCompare, IExportableView
    {
        /// <summary>
        /// Last series item reported by the crosshair; together with m_Arg it lets
        /// OnCustomDrawCrosshair call SelectedPointChanged only when the hovered point differs from
        /// the previous report.
        /// </summary>
        private InstantSpeedItem m_InstantSpeedItem;

        /// <summary>
        /// Numerical X argument of the last reported crosshair point, compared by exact double
        /// equality.
        /// </summary>
        private double m_Arg;

        /// <summary>
        /// Re-entrancy guard: OnShowAverage and OnShowOnlyAverage run their loops inside it, so the
        /// legend-check events those loops raise find it busy and do nothing.
        /// </summary>
        private readonly DoUpdateWork _visibilityUpdate = new DoUpdateWork();

        /// <summary>
        /// Descriptor for Series.CheckedInLegendProperty, used to attach and detach
        /// OnPointValuesChanged on individual series; one static instance serves every view, while
        /// each subscription is per series and per view instance.
        /// </summary>
        private static readonly DependencyPropertyDescriptor seriesCheckInLegend = DependencyPropertyDescriptor.FromProperty(DevExpress.Xpf.Charts.Series.CheckedInLegendProperty, typeof(DevExpress.Xpf.Charts.Series));

        public ViewInstantSpeedCompare() : base()
        {
            InitializeComponent();

            Title = "Instant Speed Vergleich";

            // Initial visibility is applied only once the chart control has loaded, because
            // OnViewLoaded walks the chart's series.
            this.chartControl.Loaded += this.OnViewLoaded;
        }

        /// <summary>
        /// Can be called off the UI thread, since the check runs synchronously through
        /// Dispatcher.Invoke. Returns true only when data is bound and at least one series exists;
        /// for example, BoundData set with zero ActualSeries gives false.
        /// </summary>
        public bool IsControlLoaded()
        {
            bool isLoaded = false;
            // The captured local is written inside the delegate, and Invoke blocks until it has
            // run, so the return sees the result.
            this.Dispatcher.Invoke(() =>
            {
                isLoaded = this.chartControl.BoundData != null && this.chartControl.Diagram.ActualSeries.Count > 0;
            });

            return isLoaded;
        }

        /// <summary>
        /// Builds the report controls on the UI thread and returns a one-element array holding
        /// GetChartControl's result.
        /// </summary>
        public IEnumerable<Result<DevExpress.XtraReports.UI.XRControl>> GetReportControls()
        {
            Result<DevExpress.XtraReports.UI.XRControl>[] results = null;

            this.Dispatcher.Invoke(() =>
            {
                results = new Result<DevExpress.XtraReports.UI.XRControl>[]
    {
        GetChartControl(),
    };
            });

            return results;
        }

        /// <summary>
        /// Snapshot of the presenter's current selections for a report data context. Returns null
        /// when the presenter is not an IPresenterInstantSpeedCompare or when reading any of its
        /// properties throws. Unlike SaveOptions, it copies the ref car and power-mode settings as
        /// they are, without masking them by the average mode.
        /// </summary>
        public DataContextPersistenceDataBase GetViewDataContext()
        {
            try
            {
                if (this.Presenter is not IPresenterInstantSpeedCompare presenter)
                {
                    return null;
                }

                // Each selected item is converted to its persistence form; a null selection leaves
                // the list null.
                return new InstantSpeedsDataContextPersistenceData
                {
                    RefCarName = presenter.SelectedRefCar,
                    InstantSpeedCarsToComapre = presenter.SelectedInstantSpeedCars?.Select(item => item.CreatePersistenceData())?.ToList() ?? null,
                    IsRefCarEnabled = presenter.RefCarEnabled,
                    IsPowerModesEnabled = presenter.PowerModesEnabled,
                    FilterLevel = presenter.FilterLevel,
                    DisAlgorithmEnabled = presenter.DisAlgorithmEnabled,
                    IsSpeedAverageByCarsEnabled = presenter.SpeedAverageByCarsEnabled,
                };
            }
            catch (Exception exc)
            {
                return null;
            }
        }

        /// <summary>
        /// Persists view options from the presenter. When speed average by cars is on, the ref car
        /// name is dropped and the ref car and power-mode flags are stored as false;
        /// ShowAllCarsForSpeedAverageEnabled is kept only in that mode. For example, average on
        /// with RefCarEnabled true saves IsRefCarEnabled false and RefCarName null.
        /// </summary>
        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                if (this.Presenter is not IPresenterInstantSpeedCompare presenter)
                {
                    return null;
                }

                // Read once so that every dependent field below is derived from the same value.
                var speedAverageByCarsEnabled = presenter.SpeedAverageByCarsEnabled;

                return new InstantSpeedComparePersistenceData
                {
                    InstantSpeedCarsToComapre = presenter.SelectedInstantSpeedCars?.Select(item => item.CreatePersistenceData())?.ToList(),

                    RefCarName = speedAverageByCarsEnabled ? null : presenter.SelectedRefCar,

                    IsRefCarEnabled = presenter.RefCarEnabled && !speedAverageByCarsEnabled,

                    IsPowerModesEnabled = presenter.PowerModesEnabled && !speedAverageByCarsEnabled,

                    FilterLevel = presenter.FilterLevel,

                    DisSpeedEnabled = presenter.DisSpeedEnabled,

                    RawSpeedEnabled = presenter.RawSpeedEnabled,

                    DisAlgorithmEnabled = presenter.DisAlgorithmEnabled,

                    IsSpeedAverageByCarsEnabled = speedAverageByCarsEnabled,

                    ShowAllCarsForSpeedAverageEnabled = presenter.ShowAllCarsForSpeedAverageEnabled && speedAverageByCarsEnabled
                };
            }
            catch (Exception exc)
            {
                return null;
            }
        }

        /// <summary>
        /// Asks for a target file for the chart's selected series. Returns null when nothing is
        /// selected, the selection is not an InstantSpeedItem, its name is empty, the dialog is
        /// cancelled or anything throws.
        /// </summary>
        public string DisplaySaveFileDialog()
        {
            try
            {
                if (!(this.chartControl.SelectedItem is InstantSpeedItem instantSpeedItem) || string.IsNullOrEmpty(instantSpeedItem.Name))
                {
                    return null;
                }

                // The suggested file name is the item's name with forward and back slashes
                // removed, so "A/B" becomes "AB" and does not read as a path; AddExtension appends
                // .isc when the user types no extension.
                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    AddExtension = true,
                    CheckFileExists = false,
                    CheckPathExists = true,
                    RestoreDirectory = true,
                    Title = "Instant Speed Datei speichern",
                    FileName = instantSpeedItem.Name.Replace(@"/", string.Empty).Replace("\\", string.Empty),
                    DefaultExt = @".isc"
                };

                var showChoose = saveFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool, and only an explicit true counts as
                // confirmation.
                if (showChoose.HasValue && showChoose.Value == true)
                {
                    return saveFileDialog.FileName;
                }

                return null;
            }
            catch (Exception exc)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the folder picked in a DevExpress folder browser, or null on cancel or on any
        /// exception.
        /// </summary>
        public string DisplayBrowseDirectoryDialog()
        {
            try
            {
                DevExpress.Xpf.Dialogs.DXFolderBrowserDialog folderBrowserDialog = new DevExpress.Xpf.Dialogs.DXFolderBrowserDialog();

                var showChoose = folderBrowserDialog.ShowDialog();
                if (showChoose.HasValue && showChoose.Value == true)
                {
                    return folderBrowserDialog.SelectedPath;
                }

                return null;
            }
            catch (Exception exc)
            {
            }

            return null;
        }

        /// <summary>
        /// Collects the CarSessionLap keys of currently visible series bound to an
        /// InstantSpeedItem, reading ActualSeries on the UI thread. On error, the list gathered up
        /// to that point is returned, possibly empty.
        /// </summary>
        public List<string> GetVisible()
        {
            List<string> visible = new List<string>();

            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).ActualSeries)
                    {
                        if (series.DataContext is InstantSpeedItem instantSpeedItem && series.Visible)
                        {
                            visible.Add(instantSpeedItem.CarSessionLap);
                        }
                    }
                });
            }
            catch (Exception exc)
            {
            }

            return visible;
        }

        /// <summary>
        /// Inverse of GetVisible: each InstantSpeedItem series is shown when its CarSessionLap is
        /// in the list and hidden otherwise, so a key absent from the list hides that series.
        /// Series not bound to an InstantSpeedItem are left as they are.
        /// </summary>
        public void SetVisible(List<string> visible)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).ActualSeries)
                    {
                        if (series.DataContext is InstantSpeedItem instantSpeedItem)
                        {
                            series.Visible = visible.Contains(instantSpeedItem.CarSessionLap);
                        }
                    }
                });
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Reapplies visibility and axis assignment. It captures the visible keys first. Then, for
        /// each series, it detaches the legend handler so its own visibility writes do not
        /// re-enter, reapplies the presenter flags through OnPointValuesChanged(Series, bool), and
        /// re-attaches the handler. Visible Gap series move to the ref driver Y axis and visible
        /// Power series to the power modes axis; each secondary axis is shown only if at least one
        /// series landed on it.
        /// </summary>
        public void RefreshChart()
        {
            try
            {
                bool refDriverAxisVisible = false;
                bool powerModesAxisVisible = false;

                if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                {
                    // Skipped while the view is closing so the series being torn down are not
                    // touched.
                    if (presenter.IsClosingView)
                    {
                        return;
                    }

                    // Taken before the loop, because the loop itself changes series.Visible.
                    List<string> visible = GetVisible();

                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).Series)
                    {
                        // Detaching before the change keeps this refresh's own writes from
                        // reaching the presenter, and pairing removal with the add below keeps
                        // repeated refreshes at one subscription per series.
                        seriesCheckInLegend.RemoveValueChanged(series, this.OnPointValuesChanged);
                        if (series.DataContext is InstantSpeedItem instantSpeedItem)
                        {
                            bool isInVisibleList = visible.Contains(instantSpeedItem.CarSessionLap);

                            // The result is list membership ANDed with the presenter flag for the
                            // item's data type; for example, a Gap series that was visible ends up
                            // hidden if RefCarEnabled is now false.
                            this.OnPointValuesChanged(series, isInVisibleList);

                            // Axis assignment reads the new visibility, so a series just hidden
                            // keeps its previous axis and does not make that axis visible.
                            if (series.Visible)
                            {
                                if (instantSpeedItem.DataType == InstantSpeedDataType.Gap)
                                {
                                    DevExpress.Xpf.Charts.XYDiagram2D.SetSeriesAxisY((DevExpress.Xpf.Charts.XYSeries)series, this.refDriverAxisY);
                                    refDriverAxisVisible = true;
                                }
                                else if (instantSpeedItem.DataType == InstantSpeedDataType.Power)
                                {
                                    DevExpress.Xpf.Charts.XYDiagram2D.SetSeriesAxisY((DevExpress.Xpf.Charts.XYSeries)series, this.powerModesAxisY);
                                    powerModesAxisVisible = true;
                                }
                            }
                        }

                        seriesCheckInLegend.AddValueChanged(series, this.OnPointValuesChanged);
                    }
                }

                // Also reached with both flags false when the presenter is not the expected type,
                // which hides both secondary axes.
                this.refDriverAxisY.Visible = refDriverAxisVisible;
                this.powerModesAxisY.Visible = powerModesAxisVisible;
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// In average mode, a series is shown only when its item is an average for display and
        /// value is true, so value false hides every InstantSpeedItem series. Otherwise, the
        /// averaged series are hidden and all others shown, regardless of value.
        /// </summary>
        public void ShowOnlyAverageSpeedSeries(bool speedAverageByCarsEnabled, bool value)
        {
            this.Dispatcher.Invoke(() =>
            {
                if (speedAverageByCarsEnabled)
                {
                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).Series)
                    {
                        if (series.DataContext is InstantSpeedItem instantSpeedItem)
                        {
                            series.Visible = instantSpeedItem.AverageForDisplayEnabled && value;
                        }
                    }
                }
                else
                {
                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).Series)
                    {
                        if (series.DataContext is InstantSpeedItem instantSpeedItem)
                        {
                            series.Visible = !instantSpeedItem.AverageForDisplayEnabled;
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Bindings are cleared before the base close logic runs.
        /// </summary>
        protected override object CloseViewDelegate(object arg)
        {
            this.ResetBindings();
            return base.CloseViewDelegate(arg);
        }

        /// <summary>
        /// Detaches every series from its data and from the legend handler, so the descriptor's
        /// value-changed tracking no longer refers to this view after it closes.
        /// </summary>
        private void ResetBindings()
        {
            try
            {
                var seriesCollection = ((DevExpress.Xpf.Charts.Diagram)this.chart).Series;
                if (seriesCollection != null)
                {
                    foreach (var series in seriesCollection)
                    {
                        series.DataSource = null;
                        seriesCheckInLegend.RemoveValueChanged(series, this.OnPointValuesChanged);
                    }
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Returns both axes to automatic visual range, undoing any zoom or scroll.
        /// </summary>
        private void ResetZoom()
        {
            try
            {
                this.chart.ActualAxisX.ActualVisualRange.SetAuto();
                this.chart.ActualAxisY.ActualVisualRange.SetAuto();
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Opens the chart's print preview dialog, owned by ViewWindow.
        /// </summary>
        private void OnToggleShowAverage(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            try
            {
                this.chartControl.ShowPrintPreviewDialog(this.ViewWindow);
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Turns every series on, subject to the presenter's per-type flags, then notifies the
        /// presenter once.
        /// </summary>
        private void OnShowAverage(object sender, RoutedEventArgs e)
        {
            try
            {
                // Run under _visibilityUpdate so the visibility changes made here are not each reported by the
                // legend handler; the presenter is told once afterwards.
                _visibilityUpdate.DoWorkIfNotUpdating(() =>
                {
                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).Series)
                    {
                        this.OnPointValuesChanged(series, true);
                    }
                });

                if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                {
                    presenter.InstantSpeedVisibleChanged();
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Same pattern with false: all series are hidden in one pass, followed by a single
        /// notification.
        /// </summary>
        private void OnShowOnlyAverage(object sender, RoutedEventArgs e)
        {
            try
            {
                _visibilityUpdate.DoWorkIfNotUpdating(() =>
                {
                    foreach (var series in ((DevExpress.Xpf.Charts.Diagram)this.chart).Series)
                    {
                        this.OnPointValuesChanged(series, false);
                    }
                });

                if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                {
                    presenter.InstantSpeedVisibleChanged();
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Any change in the visible series returns the axes to automatic range so the new set
        /// fits.
        /// </summary>
        private void OnInstantSpeedVisibleChanged(object sender, RoutedEventArgs e)
        {
            this.ResetZoom();
        }

        private void OnResetZoomClicked(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.ResetZoom();
        }

        /// <summary>
        /// Click selection: the series under the cursor becomes the chart's SelectedItem, or none.
        /// Every series is then restyled so that series sharing the hit item's CarSessionLap are
        /// emphasised and the rest revert to their type style.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var hitInfo = this.chartControl.CalcHitInfo(e.GetPosition(this.chartControl));
                if (hitInfo?.Series != null)
                {
                    this.chartControl.SelectedItem = hitInfo.Series.DataContext;
                }
                else
                {
                    this.chartControl.SelectedItem = null;
                }

                // Null when the click missed or the hit series is not bound to an
                // InstantSpeedItem; in that case no series is emphasised.
                InstantSpeedItem selectedItem = hitInfo?.Series != null ? hitInfo.Series.DataContext as InstantSpeedItem : null;

                foreach (var s in ((DevExpress.Xpf.Charts.Diagram)this.chart).Series)
                {
                    if (s is DevExpress.Xpf.Charts.LineSeries2D line)
                    {
                        // Matching is by CarSessionLap, not by series reference, so every line
                        // series sharing the hit item's key is thickened, not just the one
                        // clicked.
                        if (line.DataContext is InstantSpeedItem li && selectedItem != null && li.CarSessionLap == selectedItem.CarSessionLap)
                        {
                            line.LineStyle = new DevExpress.Xpf.Charts.LineStyle
                            {
                                Thickness = 4, // Thickness of the line
                                LineJoin = System.Windows.Media.PenLineJoin.Round
                            };
                        }
                        else if (s.DataContext is InstantSpeedItem item)
                        {
                            // Non-selected lines get a style by data type: Gap is dotted with
                            // 1-on, 8-off dashes, while Power and RawSpeed use 2-on, 2-off,
                            // RawSpeed thinner and rounded. WPF dash lengths are multiples of the
                            // pen thickness.
                            switch (item.DataType)
                            {
                                case InstantSpeedDataType.Gap:
                                    line.LineStyle = new DevExpress.Xpf.Charts.LineStyle(2)
                                    {
                                        DashStyle = new System.Windows.Media.DashStyle()
                                        {
                                            Dashes = new()
                                            {
                                                1,
                                                8,
                                            }
                                        }
                                    };
                                    break;
                                case InstantSpeedDataType.Power:
                                    line.LineStyle = new DevExpress.Xpf.Charts.LineStyle(2)
                                    {
                                        DashStyle = new System.Windows.Media.DashStyle()
                                        {
                                            Dashes = new()
                                            {
                                                2,
                                                2,
                                            }
                                        }
                                    };
                                    break;
                                case InstantSpeedDataType.RawSpeed:
                                    line.LineStyle = new DevExpress.Xpf.Charts.LineStyle(1)
                                    {
                                        MiterLimit = 2,
                                        DashCap = System.Windows.Media.PenLineCap.Round,
                                        LineJoin = System.Windows.Media.PenLineJoin.Round,
                                        DashStyle = new System.Windows.Media.DashStyle()
                                        {
                                            Dashes = new()
                                            {
                                                2,
                                                2,
                                            }
                                        }
                                    };
                                    break;
                                default:
                                    // If there is a custom style assigned we must override it to default!
                                    if (line.LineStyle != null)
                                    {
                                        line.LineStyle = new DevExpress.Xpf.Charts.LineStyle(2);
                                    }
                                    break;
                            }
                        }
                    }
                    else if (s is DevExpress.Xpf.Charts.PointSeries2D point)
                    {
                        // Point series have no line style, so emphasis is a larger marker, 8
                        // instead of 5.
                        if (point.DataContext is InstantSpeedItem li && selectedItem != null && li.CarSessionLap == selectedItem.CarSessionLap)
                        {
                            point.MarkerSize = 8;
                        }
                        else
                        {
                            point.MarkerSize = 5;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Reports the first crosshair element to the presenter. A point is reported only when its
        /// item or numerical argument differs from the last report, so redraws over the same point
        /// do not repeat the call. With no element, no point, or a series not bound to an
        /// InstantSpeedItem, the presenter gets (null, 0) on every draw. Those null reports do not
        /// clear the cached pair, so returning to the last reported point does not report it again.
        /// </summary>
        private void OnCustomDrawCrosshair(object sender, DevExpress.Xpf.Charts.CustomDrawCrosshairEventArgs e)
        {
            try
            {
                if (e.CrosshairElementGroups.Count > 0 &&
                    e.CrosshairElementGroups[0].CrosshairElements.Count > 0 &&
                    e.CrosshairElementGroups[0].CrosshairElements[0].SeriesPoint != null)
                {
                    if (e.CrosshairElementGroups[0].CrosshairElements[0].Series is DevExpress.Xpf.Charts.Series series &&
                        series.DataContext is InstantSpeedItem vm)
                    {
                        // Compared by exact double equality against m_Arg.
                        var argument = e.CrosshairElementGroups[0].CrosshairElements[0].SeriesPoint.NumericalArgument;

                        // Check if element changed?
                        if (vm != m_InstantSpeedItem || argument != m_Arg)
                        {
                            m_InstantSpeedItem = vm;
                            m_Arg = argument;

                            if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                            {
                                presenter.SelectedPointChanged(vm, argument);
                            }
                        }
                    }
                    else
                    {
                        if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                        {
                            presenter.SelectedPointChanged(null, 0);
                        }
                    }
                }
                else
                {
                    if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                    {
                        presenter.SelectedPointChanged(null, 0);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reapplies visibility, axis assignment and legend handlers whenever the chart's bound
        /// data changes.
        /// </summary>
        private void OnBoundDataChanged(object sender, RoutedEventArgs e)
        {
            this.RefreshChart();
        }

        /// <summary>
        /// Legend-check handler. Work is skipped while _visibilityUpdate is already updating, so changes made by
        /// this view's own loops do not reach the presenter. The presenter is told only when the
        /// change did not come from a presenter update.
        /// </summary>
        private void OnPointValuesChanged(object sender, EventArgs e)
        {
            // Set inside the guarded delegate and read afterwards; it stays false when the guard
            // skipped the work or the change came from a presenter update.
            bool comingFromOutside = false;

            _visibilityUpdate.DoWorkIfNotUpdating(() =>
            {
                // IsFromPresenterUpdate is keyed by this view type's name.
                if (!this.IsFromPresenterUpdate(this.GetType().Name))
                {
                    comingFromOutside = true;
                    if (sender is DevExpress.Xpf.Charts.Series series)
                    {
                        series.InvalidateCheckedInLegend();
                    }
                }
            });

            // Called outside the guarded block, so anything the presenter does in turn does not
            // run while _visibilityUpdate is marked as updating.
            if (comingFromOutside)
            {
                if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                {
                    presenter.InstantSpeedVisibleChanged();
                }
            }
        }

        /// <summary>
        /// Accepts rows dragged from a DevExpress grid. Only records that are LaptimeViewModel are
        /// passed on, all in one call, and others are dropped; if records exist but none match, the
        /// presenter still gets an empty list.
        /// </summary>
        private void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(typeof(DevExpress.Xpf.Core.RecordDragDropData)))
                {
                    DevExpress.Xpf.Core.RecordDragDropData dragDropData = e.Data.GetData(typeof(DevExpress.Xpf.Core.RecordDragDropData)) as DevExpress.Xpf.Core.RecordDragDropData;
                    if (dragDropData?.Records != null && dragDropData.Records.Length > 0)
                    {
                        if (this.Presenter is IPresenterInstantSpeedCompare presenter)
                        {
                            List<LaptimeViewModel> viewModels = new List<LaptimeViewModel>();
                            foreach (var record in dragDropData.Records)
                            {
                                if (record is LaptimeViewModel vm)
                                {
                                    viewModels.Add(vm);
                                }
                            }

                            presenter.ViewAskAddInstantSpeed(viewModels);
                        }
                    }
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Applies a requested visibility to one series, gated by the presenter flag for its data
        /// type, and returns whether Visible changed. Gap, Power, RawSpeed and DisSpeed are ANDed
        /// with RefCarEnabled, PowerModesEnabled, RawSpeedEnabled and DisSpeedEnabled; for example,
        /// visible true with PowerModesEnabled false gives false. Without a matching presenter or
        /// item, the series is left alone and false is returned.
        /// </summary>
        private bool OnPointValuesChanged(DevExpress.Xpf.Charts.Series series, bool visible)
        {
            var oldValue = series.Visible;

            if (this.Presenter is IPresenterInstantSpeedCompare presenter)
            {
                if (series.DataContext is InstantSpeedItem vm)
                {
                    switch (vm.DataType)
                    {
                        case InstantSpeedDataType.Gap:
                            series.Visible = visible && presenter.RefCarEnabled;
                            break;
                        case InstantSpeedDataType.Power:
                            series.Visible = visible && presenter.PowerModesEnabled;
                            break;
                        case InstantSpeedDataType.RawSpeed:
                            series.Visible = visible && presenter.RawSpeedEnabled;
                            break;
                        case InstantSpeedDataType.DisSpeed:
                            series.Visible = visible && presenter.DisSpeedEnabled;
                            break;
                        case InstantSpeedDataType.AvgSpeedByCar:
                            // Average series set the legend check and visibility together so the
                            // two stay in step.
                            series.CheckedInLegend = visible;
                            series.Visible = visible;
                            break;
                        default:
                            // Other types use the legend check when the series is checkable in the
                            // legend, and set Visible directly otherwise.
                            if (series.CheckableInLegend)
                            {
                                series.CheckedInLegend = visible;
                            }
                            else
                            {
                                series.Visible = visible;
                            }
                            break;
                    }
                }
            }

            // The calls in this view do not use this result.
            return !(oldValue == series.Visible);
        }

        /// <summary>
        /// Applies the average-mode visibility once the chart has loaded, using the presenter's
        /// current settings.
        /// </summary>
        private void OnViewLoaded(object sender, RoutedEventArgs e)
        {
            if (this.Presenter is IPresenterInstantSpeedCompare presenter)
            {
                ShowOnlyAverageSpeedSeries(presenter.SpeedAverageByCarsEnabled, presenter.ShowAllCarsForSpeedAverageEnabled);
            }
        }
    }
}
