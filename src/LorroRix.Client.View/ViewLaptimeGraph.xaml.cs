/*
 * A WPF chart view whose X axis can be race time, time of day, laps, sorted position or raising
 * average, and whose Y axis is either speed or lap time. SetScales stores those choices as flags
 * on the UI thread. The scale properties, SetScalesMinMax and SetSeriesProperties read the flags
 * to pick the editor to use and the chart scale type. Changes in the axis editors go to the
 * presenter and then reapply the axis ranges. SaveOptions, LoadOptions and GetViewDataContext move
 * the selection, scales and presenter settings to and from persistence objects, storing a speed
 * selection under its SpeedType name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;
using LorroRix.Client.View.Converter;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.Report;
using LorroRix.StaticData;
using BarEditItem = DevExpress.Xpf.Bars.BarEditItem;
using Range = DevExpress.Xpf.Charts.Range;
using DevExpress.XtraReports.UI;

namespace LorroRix.Client.View
{
    public partial class ViewLaptimeGraph : ViewBaseCarGraph, IViewLaptimeGraph
    {
        private IAxisLabelFormatter _xAxisFormatter = new TimeSpan24AxisLabelFormatter();
        private bool _laps, _raceTime, _timeOfTheDay, _raisingAverage, _isYAxisSpeed;
        /// <summary>
        /// Applied to every series as its crosshair label pattern in SetSeriesProperties.
        /// </summary>
        private string _crosshairPattern;

        public ViewLaptimeGraph()
        {
            InitializeComponent();
        }

        #region METHODS
        /// <summary>
        /// Checks the flags in order: race time or time of day first, then raising average, then
        /// laps, and sorted as the fallback. A laps flag is ignored when a time flag is also set.
        /// </summary>
        public override double? XAxisLastScale
        {
            get
            {
                if (_raceTime || _timeOfTheDay)
                { // timespan
                    // The time editor holds a TimeSpan, so the scale is given in seconds; 1:30:00
                    // gives 5400.
                    return AtomConverter.ToTimeSpanNullable(NumericEditXAxisMaxTime.EditValue)?.TotalSeconds;
                }
                if (_raisingAverage)
                { // double
                    return AtomConverter.ToDoubleNullable(NumericEditXAxisMaxRaisingAverage.EditValue);
                }
                if (_laps)
                { // double
                    return AtomConverter.ToDoubleNullable(NumericEditXAxisMaxLaps.EditValue);
                }
                // sorted -> double
                return AtomConverter.ToDoubleNullable(NumericEditXAxisMaxSorted.EditValue);
            }
            // The setter runs synchronously on the UI thread and writes the same editor the getter
            // would read. For time axes the seconds are turned back into a TimeSpan, and null
            // clears the editor.
            set => Dispatcher.Invoke(() =>
                {
                    if (_raceTime || _timeOfTheDay)
                    { // timespan
                        NumericEditXAxisMaxTime.EditValue = value == null ? null : TimeSpan.FromSeconds(value.Value);
                    }
                    else if (_raisingAverage)
                    { // double
                        NumericEditXAxisMaxRaisingAverage.EditValue = value;
                    }
                    else if (_laps)
                    { // double
                        NumericEditXAxisMaxLaps.EditValue = value;
                    }
                    else
                    { // sorted -> double
                        NumericEditXAxisMaxSorted.EditValue = value;
                    }
                });
        }

        /// <summary>
        /// _isYAxisSpeed is true for a speed Y axis, where the bound is a plain number. Otherwise it
        /// is a lap time, read from the TimeSpan editor in seconds.
        /// </summary>
        public double? YAxisMinScale
        {
            get => _isYAxisSpeed ? AtomConverter.ToDoubleNullable(NumericEditYAxisMinSpeed.EditValue) : AtomConverter.ToTimeSpanNullable(NumericEditYAxisMinTime.EditValue)?.TotalSeconds;
            // Runs on the UI thread; a lap-time bound is written as a TimeSpan built from seconds,
            // and null clears the editor.
            set => Dispatcher.Invoke(() =>
            {
                if (_isYAxisSpeed) NumericEditYAxisMinSpeed.EditValue = value;
                else NumericEditYAxisMinTime.EditValue = value == null ? null : TimeSpan.FromSeconds(value.Value);
            });
        }

        public double? YAxisMaxScale
        {
            get => _isYAxisSpeed ? AtomConverter.ToDoubleNullable(NumericEditYAxisMaxSpeed.EditValue) : AtomConverter.ToTimeSpanNullable(NumericEditYAxisMaxTime.EditValue)?.TotalSeconds;
            set => Dispatcher.Invoke(() =>
            {
                if (_isYAxisSpeed) NumericEditYAxisMaxSpeed.EditValue = value;
                else NumericEditYAxisMaxTime.EditValue = value == null ? null : TimeSpan.FromSeconds(value.Value);
            });
        }

        /// <summary>
        /// Reads IsLoaded on the UI thread through a blocking Invoke, so it can be called from any
        /// thread; the captured local carries the value out.
        /// </summary>
        public bool IsControlLoaded()
        {
            var returnValue = false;
            Dispatcher.Invoke(() => returnValue = this.IsLoaded);
            return returnValue;
        }

        /// <summary>
        /// The page info and image controls are created on the UI thread, because they are built
        /// from this WPF control; the list is returned after Invoke completes.
        /// </summary>
        public IEnumerable<Result<XRControl>> GetReportControls()
        {
            IEnumerable<Result<XRControl>> controls = null;
            Dispatcher.Invoke(() =>
            {
                controls =
                [
                    this.CreateXrPageInfo(),
                    this.CreateXrControlImage()
                ];
            });
            return controls;
        }

        /// <summary>
        /// Any exception yields null. For example, a Presenter that is not an
        /// IPresenterLaptimeGraph makes the as-cast null, and the next member access throws.
        /// </summary>
        public DataContextPersistenceDataBase GetViewDataContext()
        {
            try
            {
                var presenter = Presenter as IPresenterLaptimeGraph;
                
                // time type
                string timeType = presenter.SelectedTimeType.ToString();
                
                // Speed selections live in the TimeType value as SpeedType + 1000, so 1000 is
                // subtracted here. Example: 1002 becomes 2, and if 2 lies between the smallest and
                // largest SpeedType values, the SpeedType name replaces the TimeType text.
                // LoadOptions reverses this.
                SpeedType speed = (SpeedType)((int)(SpeedType)presenter.SelectedTimeType - 1000); // SpeedType -> inverse enum supported
                var speedValues = Enum.GetValues(typeof(SpeedType)).Cast<SpeedType>();
                if (speed >= speedValues.Min() && speed <= speedValues.Max())
                {
                    timeType = speed.ToString();
                }


                return new LaptimeGraphDataContextPersistenceData()
                {
                    SelectedCars = this._selectedCars?.ToArray(),
                    SelectedDrivers = this._selectedDrivers?.ToArray(),
                    SelectedTimeType = timeType,
                    SelectedXAxisType = presenter.SelectedXAxisType,
                    XLastScale = AtomConverter.ToDoubleNullable(NumericEditXAxisMaxLaps.EditValue),
                    XLastScaleTime = AtomConverter.ToTimeSpanNullable(NumericEditXAxisMaxTime.EditValue)?.TotalSeconds, //in seconds
                    XLastScaleSorted = AtomConverter.ToDoubleNullable(NumericEditXAxisMaxSorted.EditValue),
                    XLastScaleRaisingAverage = AtomConverter.ToDoubleNullable(NumericEditXAxisMaxRaisingAverage.EditValue),

                    ShowGlobalCarSelection = presenter.ShowGlobalSelection,
                    RangeManualEnabled = presenter.RangeManualEnabled,
                    ShowWatchedOnly = presenter.ShowWatchedOnly,

                    DriversMode = presenter.DriversMode,
                    StintNumbers = presenter.StintNumbers,
                };
            }
            catch (Exception)
            {
                return null;
            }
        }  

        public override void SetTitle(string graphName)
        {
            // The title change is queued on the UI thread and the call returns at once; a null
            // name hides the pane title.
            Dispatcher.InvokeAsync(() =>
            {
                Diagram.DefaultPane.Title.Visible = graphName != null;
                Diagram.DefaultPane.Title.Text = graphName;
            });
        }

        public override void LoadOptions(AtomPersistenceData data)
        {
            // Sets the loading state that makes SetScalesMinMax and SetScalesMinMaxDeselectZoom
            // return early; the finally block ends it even when the options throw.
            BeginLoadOptions();
            try
            {
                if (data is ViewLaptimeGraphPersistenceData options)
                {
                    // The selections are copied into new collections, so later edits don't touch
                    // the persisted arrays; null stays null.
                    _selectedCars = options.SelectedCars == null ? null : [.. options.SelectedCars];
                    _selectedDrivers = options.SelectedDrivers == null ? null : [.. options.SelectedDrivers];
                    var presenter = Presenter as IPresenterLaptimeGraph;
                    string timeType = options.SelectedTimeType;
                    // The stored name is tried as a TimeType first and then as a SpeedType, which
                    // is put back into the +1000 range used by SaveOptions. If neither parses, the
                    // presenter keeps its current selection.
                    if (Enum.TryParse(timeType, out TimeType timeTypeResult))
                    {
                        presenter.SelectedTimeType = timeTypeResult;
                    }
                    else if (Enum.TryParse(timeType, out SpeedType speedResult))
                    {
                        presenter.SelectedTimeType = speedResult + 1000;
                    }
                    presenter.SelectedXAxisType = options.SelectedXAxisType;

                    // The X editors are written through _updateGui, whose IsUpdating flag the
                    // edit-value handlers check before they react.
                    _updateGui.DoWorkIfNotUpdating(() =>
                    {
                        NumericEditXAxisMaxLaps.EditValue = options.XLastScale;
                        // The persisted time scale is in seconds; 5400 becomes a TimeSpan of
                        // 1:30:00 for the editor.
                        NumericEditXAxisMaxTime.EditValue = options.XLastScaleTime == null ? null : TimeSpan.FromSeconds(options.XLastScaleTime.Value); // s -> ts
                        NumericEditXAxisMaxSorted.EditValue = options.XLastScaleSorted; // index
                        NumericEditXAxisMaxRaisingAverage.EditValue = options.XLastScaleRaisingAverage; // s
                    });

                    // ShowLegend is restored straight onto the chart, while the other flags go
                    // through the presenter.
                    ChartLaptimes.Legend.Visible = options.ShowLegend;
                    presenter.ShowGlobalSelection = options.ShowGlobalCarSelection;
                    presenter.RangeManualEnabled = options.RangeManualEnabled;
                    presenter.ShowWatchedOnly = options.ShowWatchedOnly;
                    presenter.DriversMode = options.DriversMode;
                    presenter.StintNumbers = options.StintNumbers;
                }
            }
            catch (Exception)
            {
                //ignore wrong options
            }
            finally
            {
                EndLoadOptions();
            }
        }

        /// <summary>
        /// Stores all four X scale editors and both pairs of Y editors, whatever the current axis
        /// types are. Time values are stored as seconds.
        /// </summary>
        public override AtomPersistenceData SaveOptions()
        {
            try
            {
                var presenter = Presenter as IPresenterLaptimeGraph;

                string timeType = presenter.SelectedTimeType.ToString();
                // Uses the same -1000 mapping as GetViewDataContext, so a speed selection is saved
                // under its SpeedType name.
                SpeedType speed = (SpeedType)((int)(SpeedType)presenter.SelectedTimeType - 1000); // SpeedType -> inverse enum supported
                var speedValues = Enum.GetValues(typeof(SpeedType)).Cast<SpeedType>();
                if (speed >= speedValues.Min() && speed <= speedValues.Max())
                {
                    timeType = speed.ToString();
                }

                return new ViewLaptimeGraphPersistenceData()
                {
                    SelectedCars = this._selectedCars?.ToArray(),
                    SelectedDrivers = this._selectedDrivers?.ToArray(),
                    SelectedTimeType = timeType,
                    SelectedXAxisType = presenter.SelectedXAxisType,
                    XLastScale = AtomConverter.ToDoubleNullable(NumericEditXAxisMaxLaps.EditValue),
                    XLastScaleTime = AtomConverter.ToTimeSpanNullable(NumericEditXAxisMaxTime.EditValue)?.TotalSeconds,
                    XLastScaleSorted = AtomConverter.ToDoubleNullable(NumericEditXAxisMaxSorted.EditValue),
                    XLastScaleRaisingAverage = AtomConverter.ToDoubleNullable(NumericEditXAxisMaxRaisingAverage.EditValue),
                    MinYScale = AtomConverter.ToDoubleNullable(NumericEditYAxisMinSpeed.EditValue),
                    MaxYScale = AtomConverter.ToDoubleNullable(NumericEditYAxisMaxSpeed.EditValue),
                    MinYScaleTime = AtomConverter.ToTimeSpanNullable(NumericEditYAxisMinTime.EditValue)?.TotalSeconds,
                    MaxYScaleTime = AtomConverter.ToTimeSpanNullable(NumericEditYAxisMaxTime.EditValue)?.TotalSeconds,

                    ShowLegend = ChartLaptimes.Legend.Visible ?? true,
                    ShowGlobalCarSelection = presenter.ShowGlobalSelection,
                    RangeManualEnabled = presenter.RangeManualEnabled,
                    ShowWatchedOnly = presenter.ShowWatchedOnly,
                    DriversMode = presenter.DriversMode,
                    StintNumbers = presenter.StintNumbers,
                };
            }
            catch (Exception)
            {
                //ignore wrong options
            }
            // Reached only when building the options throws, for example when the presenter is not
            // an IPresenterLaptimeGraph.
            return null;
        }

        /// <summary>
        /// Only the Y-speed flag is kept, as _isYAxisSpeed; a false value means lap time. These
        /// flags decide which editors the scale properties and SetScalesMinMax read.
        /// </summary>
        public void SetScales(bool isXAxisRaceTime, bool isXAxisTimeOfTheDay, bool isXAxisLaps, bool isXAxisRaisingAverage, bool isYAxisSpeed, bool isYAxisLapTime)
        {
            // The flags are written on the UI thread, where the chart and editor code reads them.
            Dispatcher.Invoke(() =>
            {
                _raceTime = isXAxisRaceTime;
                _timeOfTheDay = isXAxisTimeOfTheDay;
                _laps = isXAxisLaps;
                _raisingAverage = isXAxisRaisingAverage;
                _isYAxisSpeed = isYAxisSpeed;
            });
        }

        public override void ResetZoom()
        {
            // After the base reset, the reset-zoom button is disabled again until Diagram_Zoom or
            // Diagram_OnScroll enables it.
            base.ResetZoom();
            Dispatcher.Invoke(DisableButtonResetZoom);
        }
        #endregion

        #region INTERNAL METHODS
        protected override ChartControl GetChart()
        {
            return ChartLaptimes;
        }

        protected override XYDiagram2D GetDiagram()
        {
            return Diagram;
        }

        protected override void SetScalesMinMax()
        {
            // Nothing is applied while the GUI is being updated or options are loading, so
            // half-written editor values never reach the axes.
            if (_updateGui.IsUpdating || IsLoadingOptions)
            {
                return;
            }

            // The refresh flag is one-shot: it is cleared before ResetZoom, so only the first
            // range update after it was set resets the zoom.
            if (_resetZoomOnDataRefresh)
            {
                _resetZoomOnDataRefresh = false;
                ResetZoom();
            }

            if (Presenter is IPresenterLaptimeGraph presenter)
            {
                var axisY = Diagram.ActualAxisY;

                // Keeps the Y range from being stretched to include zero, so lap times or speeds
                // fill the pane.
                AxisY2D.SetAlwaysShowZeroLevel(axisY?.ActualWholeRange, false); //0-line
                // Automatic Y scaling is used when manual ranges are off, or when both editors of
                // the active Y kind (speed or time) are empty.
                if (!presenter.RangeManualEnabled
                    || (_isYAxisSpeed && NumericEditYAxisMinSpeed.EditValue == null && NumericEditYAxisMaxSpeed.EditValue == null)
                    || (!_isYAxisSpeed && NumericEditYAxisMinTime.EditValue == null && NumericEditYAxisMaxTime.EditValue == null))
                {
                    if (axisY?.WholeRange != null)
                    {
                        axisY.WholeRange.AutoSideMargins = true;
                        axisY.WholeRange.SetAuto();
                    }
                    axisY?.VisualRange?.SetAuto();
                }
                else
                {
                    // With only one bound entered, the actual range is set to auto first, so the
                    // missing side comes from the data.
                    if ((_isYAxisSpeed && (NumericEditYAxisMinSpeed.EditValue == null || NumericEditYAxisMaxSpeed.EditValue == null))
                        || (!_isYAxisSpeed && (NumericEditYAxisMinTime.EditValue == null || NumericEditYAxisMaxTime.EditValue == null)))
                    {
                        axisY?.ActualWholeRange.SetAuto();
                    }

                    // The manual range is built only once the axis has data, which is shown by a
                    // non-null actual maximum.
                    if (axisY?.ActualWholeRange?.ActualMaxValue != null)
                    {
                        Range wholeRangeY = new();
                        if (_isYAxisSpeed)
                        {
                            double? yMin = AtomConverter.ToDoubleNullable(NumericEditYAxisMinSpeed.EditValue);
                            double? yMax = AtomConverter.ToDoubleNullable(NumericEditYAxisMaxSpeed.EditValue);

                            // Equal bounds would give a zero-width axis, so the maximum is moved
                            // up slightly; min 200 and max 200 become 200 and 200.000001.
                            if (yMin != null && yMax != null)
                            {
                                double? difference = yMin - yMax;
                                if (Math.Abs(difference.Value) < 0.000001)
                                {
                                    yMax = yMax + 0.000001;
                                }
                            }
                            
                            wholeRangeY.MinValue = yMin;
                            wholeRangeY.MaxValue = yMax;
                        }
                        else
                        {
                            TimeSpan? ts = AtomConverter.ToTimeSpanNullable(NumericEditYAxisMinTime.EditValue);
                            if (ts != null)
                            {
                                // Lap-time series use a DateTime value scale (see
                                // SetSeriesProperties), so a lap-time bound is placed on today's
                                // UTC date; 1:32.5 becomes today at 00:01:32.5.
                                wholeRangeY.MinValue = DateTime.UtcNow.Date.Add((TimeSpan)ts);
                            }
                            ts = AtomConverter.ToTimeSpanNullable(NumericEditYAxisMaxTime.EditValue);
                            if (ts != null)
                            {
                                DateTime newMaxValue = DateTime.UtcNow.Date.Add((TimeSpan)ts);
                                DateTime? currentMaxValue = axisY?.ActualWholeRange?.MinValue as DateTime?;

                                if (currentMaxValue != null && currentMaxValue == newMaxValue)
                                {
                                    newMaxValue = ((DateTime)currentMaxValue).AddMilliseconds(1);
                                }
                                
                                wholeRangeY.MaxValue = newMaxValue;
                            }
                        }
                        axisY.WholeRange = wholeRangeY;
                        // With side margins at zero and turned off, the axis ends exactly at the
                        // entered bounds.
                        axisY.WholeRange.SideMarginsValue = 0;
                        axisY.WholeRange.AutoSideMargins = false;
                        // Setting the visual range to the same bounds drops any zoom, so the whole
                        // manual range is shown.
                        axisY?.VisualRange?.SetMinMaxValues(wholeRangeY.MinValue, wholeRangeY.MaxValue);
                    }
                }
                // After the Y axis, the X range is reapplied for sorted and raising-average axes.
                SetScalesMinMaxDeselectZoom();
            }
        }

        protected override void SetSeriesProperties(XYSeries2D series)
        {
            series.CrosshairLabelPattern = _crosshairPattern;
            // Only time of day uses a DateTime argument scale; race time stays numeric in seconds.
            series.ArgumentScaleType = _timeOfTheDay ? ScaleType.DateTime : ScaleType.Numerical;
            // Lap times are DateTime values, which matches the date-based bounds built in
            // SetScalesMinMax.
            series.ValueScaleType = _isYAxisSpeed ? ScaleType.Numerical : ScaleType.DateTime;
        }

        private void DisableButtonResetZoom()
        {
            ButtonResetZoom.IsEnabled = false;
        }

        #endregion

        #region EVENT HANDLER
        private void ButtonMenuSelectAllEx_Click(object sender, RoutedEventArgs e)
        {
            SelectAll(true);
        }

        private void MenuItemDeselectAll_Click(object sender, RoutedEventArgs e)
        {
            SelectAll(false);
        }

        private void ButtonResetScaleSpeed_ItemClick(object sender, ItemClickEventArgs e)
        {
            // The zoom is reset before the ranges are reapplied, so SetScalesMinMax works on an
            // unzoomed diagram.
            ResetZoom();
            SetScalesMinMax();
        }

        private void ButtonResetScaleTime_ItemClick(object sender, RoutedEventArgs e)
        {
            ResetZoom();
            SetScalesMinMax();
        }

        private void BarEditItemAxisY_OnEditValueChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Edits made by code inside _updateGui are ignored, and only bar edit items carry
                // the name that SetPresenterScaleProperty needs.
                if (_updateGui.IsUpdating) return;
                if (sender is not BaseBarEditItem editItem) return;
                // The name of the changed editor is passed to SetPresenterScaleProperty inside
                // _updateGui, and the ranges are then reapplied.
                _updateGui.DoWorkIfNotUpdating(() => SetPresenterScaleProperty(editItem.Name));
                SetScalesMinMax();
            }
            catch (Exception)
            {
                // ignore -> teardown from presenter -> setscalesminmax -> nullreference on old null-diagram, in fact no problem -> wait for next plot to recreate
            }
        }
        
        private void ChartLaptimes_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            DoChartOnMouseDown(sender, e);
        }

        private void BarEditItemAxisX_OnEditValueChanged(object sender, RoutedEventArgs e)
        {
            if (_updateGui.IsUpdating) return;
            // The presenter is always told about the change. Only sorted and raising-average axes
            // get their X range set here directly.
            if (Presenter is IPresenterLaptimeGraph laptimePresenter)
            {
                ((IPresenterBaseCarGraph)laptimePresenter).ViewXLastScaleChanged();
                if (laptimePresenter.SelectedXAxisType == AxisType.Sorted || laptimePresenter.SelectedXAxisType == AxisType.RaisingAverage)
                {
                    SetScalesMinMaxDeselectZoom();
                }
            }
        }

        private void SetScalesMinMaxDeselectZoom() // ...especially for raising average...
        {
            // Uses the same guard as SetScalesMinMax, so nothing is applied during GUI updates or
            // option loading.
            if (_updateGui.IsUpdating || IsLoadingOptions) return;
            if (Presenter is IPresenterLaptimeGraph presenter)
            {
                var axisX = Diagram.ActualAxisX;

                if (presenter.RangeManualEnabled)
                {
                    // The fixed range applies only when manual ranges are on and the editor for
                    // the current X axis type has a value. The axis also has to have data.
                    if ((presenter.SelectedXAxisType == AxisType.Sorted && NumericEditXAxisMaxSorted.EditValue != null)
                    || (presenter.SelectedXAxisType == AxisType.RaisingAverage && NumericEditXAxisMaxRaisingAverage.EditValue != null))
                    {
                        if (axisX?.ActualWholeRange?.ActualMaxValue == null) return;
                        // defined values > setrange
                        Range wholeRange = new();

                        double? maxValue = presenter.SelectedXAxisType == AxisType.Sorted
                            ? AtomConverter.ToDoubleNullable(NumericEditXAxisMaxSorted.EditValue)
                            : AtomConverter.ToDoubleNullable(NumericEditXAxisMaxRaisingAverage.EditValue);

                        // The range starts at 0 and ends half a unit past the entry, so the last
                        // point is not on the edge; a maximum of 10 gives 0 to 10.5.
                        wholeRange.MinValue = 0d;
                        wholeRange.MaxValue = maxValue + 0.5d;
                        axisX.WholeRange = wholeRange;
                        // AutoSideMargins stays on here, unlike the Y axis, where margins are
                        // turned off.
                        axisX.WholeRange.AutoSideMargins = true;
                        axisX?.VisualRange?.SetMinMaxValues(wholeRange.MinValue, wholeRange.MaxValue);
                        return;
                    }
                }
                // reset manual scale: wholerange auto / visual range = wholerange (whole at mouseup on xaxischange)
                if (axisX?.WholeRange != null)
                {
                    // Every other case goes back to automatic X scaling, including manual mode
                    // with an empty editor.
                    axisX.WholeRange.AutoSideMargins = true;
                    axisX.WholeRange.SetAuto();
                }
                axisX?.VisualRange?.SetAuto();
            }
        }

        private void Diagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
        {
            // Zooming makes the reset-zoom button available and shows both scrollbars for moving
            // the zoomed view.
            ButtonResetZoom.IsEnabled = true;
            Diagram.DefaultPane.AxisXScrollBarOptions.Visible = true;
            Diagram.DefaultPane.AxisYScrollBarOptions.Visible = true;
        }

        private void Diagram_OnScroll(object sender, XYDiagram2DScrollEventArgs e)
        {
            // Scrolling also moves the view away from the default, so reset zoom is enabled as
            // well.
            ButtonResetZoom.IsEnabled = true;
        }

        private void ButtonResetZoom_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (Presenter is IPresenterLaptimeGraph laptimePresenter)
            {
                // Resetting goes through the presenter's SetDefaultScale rather than calling
                // ResetZoom directly.
                laptimePresenter.SetDefaultScale();
            }
        }

        private void ButtonTrackMapRefreshServerBoard_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Calls ForceRedraw with false to redraw the chart.
            ForceRedraw(false);
        }

        private void NumericEditX_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks typed text unless it is a dot or parses as an int. "5" and "." pass, while
            // "-" or "a" is rejected; null text is let through.
            if (e.TextComposition.Text != null && e.TextComposition.Text != @"." && !int.TryParse(e.TextComposition.Text, out int result))
            {
                e.Handled = true;
            }
        }
        #endregion
    }
}
