using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Charts;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.View.Base;
using LorroRix.Client.View.Converter;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Range = DevExpress.Xpf.Charts.Range;

namespace LorroRix.Client.View;

/// <summary>
/// View for the StintGraph report.
/// </summary>
public partial class ViewStintGraph : ViewBaseCarGraph, IViewStintGraph, IExportableView
{
    /// <summary>
    /// If the graph is based on scale of numbers, not of time (to identify if the Y axis
    /// scale is in seconds or in laps).
    /// </summary>
    private bool _isYAxisNumeric;

    /// <summary>
    /// The string pattern for crosshair labels (Y axis value).
    /// </summary>
    private string _numericCrosshairLabelPattern;

    /// <summary>
    /// The formatter to format the X axis labels.
    /// </summary>
    private IAxisLabelFormatter _axisLabelFormatter = new TimeSpan24AxisLabelFormatter();

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ViewStintGraph"/> class.
    /// </summary>
    public ViewStintGraph() : base()
    {
        InitializeComponent();
    }

    #endregion Constructors

    #region Public Methods

    /// <summary>Gets the X range amount in seconds.</summary>
    /// <returns>The scale in seconds.</returns>
    public override double? XAxisLastScale
    {
        // Returns the time window in seconds, or null when no window is set. For example, an edit
        // value of 01:30:00 gives 5400.
        get => AtomConverter.ToTimeSpanNullable(barEditItemXLastScale.EditValue)?.TotalSeconds;
        // The setter can be called from any thread, so the assignment is marshalled to the UI
        // thread.
        set => Application.Current.Dispatcher.Invoke(() => barEditItemXLastScale.EditValue = AtomConverter.ToTimeSpan(value));
    }

    /// <summary>Determines whether the user control is loaded and ready for interaction.</summary>
    /// <returns>The loaded state. Returns <see langword="true" /> if the user control is loaded; <see langword="false" /> otherwise.</returns>
    public bool IsControlLoaded()
    {
        var result = false;

        // IsLoaded may only be read on the UI thread. Invoke is synchronous, so result is set
        // before it is returned.
        Dispatcher.Invoke(() =>
        {
            result = IsLoaded;
        });

        return result;
    }

    /// <summary>Gets the controls to be added to a report.</summary>
    /// <returns>The report controls.</returns>
    public IEnumerable<Result<XRControl>> GetReportControls()
    {
        Result<XRControl>[]? result = null;

        // Invoke blocks until the chart controls are built, so result has been assigned by the
        // time it is returned.
        Dispatcher.Invoke(() =>
        {
            result = GetChartReportControls();
        });

        return result!;
    }

    /// <summary>Gets the export data context.</summary>
    /// <returns>The export data context.</returns>
    public DataContextPersistenceDataBase? GetViewDataContext()
    {
        try
        {
            // Export context only exists for the stint graph presenter. With any other presenter,
            // or on any exception, the result is null.
            if (Presenter is not IPresenterStintGraph stintGraphPresenter)
            {
                return default;
            }

            // XLastScale is stored here in seconds, while SaveOptions stores the same window as
            // XLastScaleTime in minutes.
            return new StintGraphDataContextPersistenceData
            {
                SelectedCars = _selectedCars?.ToArray(),
                SelectedValueType = stintGraphPresenter.SelectedValueType.ToString(),
                XLastScale = AtomConverter.ToTimeSpanNullable(barEditItemXLastScale.EditValue)?.TotalSeconds,
                ShowGlobalCarSelection = stintGraphPresenter.ShowGlobalSelection,
                RangeManualEnabled = stintGraphPresenter.RangeManualEnabled,
                ShowWatchedOnly = stintGraphPresenter.ShowWatchedOnly
            };
        }
        catch (Exception)
        {
            return default;
        }
    }

    /// <summary>Receives the graph name to be sets as the title.</summary>
    /// <param name="graphName">Name of the graph.</param>
    public override void SetTitle(string graphName)
    {
        Dispatcher.Invoke(() => labelTitle.Content = graphName);
    }

    /// <summary>
    /// Loads the saved persistence data for this view.
    /// </summary>
    /// <param name="data">The persistence data instance to be used.</param>
    public override void LoadOptions(AtomPersistenceData data)
    {
        // While options are loading, SetScalesMinMax returns early, so axis ranges are not applied
        // from half-restored settings.
        BeginLoadOptions();

        try
        {
            var persistence = data as ViewStintGraphPersistenceData;

            if (persistence != null)
            {
                // Select all cars if in the save the is null (so that it will also 
                // add cars that are added to stint graph after saving as well).
                if (persistence.SelectedCars == null)
                {
                    _selectedCars = null;
                }
                else
                {
                    // A new list is filled from the saved array, so later selection changes do not
                    // write into the persistence object.
                    _selectedCars = [];

                    _selectedCars.AddRange(persistence.SelectedCars);
                }

                var presenter = (Presenter as IPresenterStintGraph);

                // A missing or unparsable value type leaves the presenter's current value type
                // unchanged.
                if (Enum.TryParse<StintValueType>(persistence.SelectedValueType, out var selectedYAxisType))
                {
                    presenter.SelectedValueType = selectedYAxisType;
                }

                // Set under the update guard so that barEditItemXLastScale_EditValueChanged
                // ignores it and does not notify the presenter during restore. A null value keeps
                // the window unset.
                _updateGui.DoWorkIfNotUpdating(() => barEditItemXLastScale.EditValue = persistence.XLastScaleTime == null ? null : AtomConverter.ToTimeSpan(persistence.XLastScaleTime));

                legend.Visible = persistence.ShowLegend;
                presenter.ShowGlobalSelection = persistence.ShowGlobalCarSelection;
                presenter.RangeManualEnabled = persistence.RangeManualEnabled;
                presenter.ShowWatchedOnly = persistence.ShowWatchedOnly;
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Runs even when restoring throws, so the view never stays in loading mode.
            EndLoadOptions();
        }
    }

    /// <summary>
    /// Gets the document options from the view to be saved and afterwards restored.
    /// </summary>
    /// <returns>
    /// The persistence data instance created.
    /// </returns>
    public override AtomPersistenceData? SaveOptions()
    {
        try
        {
            var presenter = base.Presenter as IPresenterStintGraph;

            return new ViewStintGraphPersistenceData
            {
                SelectedCars = _selectedCars?.ToArray(),
                SelectedValueType = presenter.SelectedValueType.ToString(),
                XLastScaleTime = AtomConverter.ToTimeSpanNullable(barEditItemXLastScale.EditValue)?.TotalSeconds,
                MinYScale = AtomConverter.ToDoubleNullable(barEditItemYMin.EditValue),
                MaxYScale = AtomConverter.ToDoubleNullable(barEditItemYMax.EditValue),
                MinYScaleTime = AtomConverter.ToTimeSpanNullable(timespanBarItemYMin.EditValue)?.TotalSeconds,
                MaxYScaleTime = AtomConverter.ToTimeSpanNullable(timespanBarItemYMax.EditValue)?.TotalSeconds,
                ShowLegend = legend.Visible.GetValueOrDefault(true),
                ShowGlobalCarSelection = presenter.ShowGlobalSelection,
                RangeManualEnabled = presenter.RangeManualEnabled,
                ShowWatchedOnly = presenter.ShowWatchedOnly
            };
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>Sets the scaling of the charts (for numeric or time/date value types)</summary>
    public void SetScales(bool isYAxisNumeric)
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            // Series created afterwards read this flag in SetSeriesProperties to choose a numeric
            // or DateTime value scale.
            _isYAxisNumeric = isYAxisNumeric;
            _numericCrosshairLabelPattern = AtomConverter.DoubleToFormatedTimespan(0, true, false);
        });
    }

    /// <summary>Resets the zoom.</summary>
    public override void ResetZoom()
    {
        base.ResetZoom();

        // The button stays disabled until the next zoom or scroll enables it again.
        Dispatcher.Invoke(() => barButtonItemResetZoom.IsEnabled = false);
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Gets the chart control.
    /// </summary>
    /// <returns></returns>
    protected override ChartControl GetChart()
    {
        return chart;
    }

    /// <summary>
    /// Gets the diagram.
    /// </summary>
    /// <returns></returns>
    protected override XYDiagram2D GetDiagram()
    {
        return diagram;
    }

    /// <summary>
    /// Sets the chart scales minimal and maximal (and other scale relevant options).
    /// </summary>
    protected override void SetScalesMinMax()
    {
        // Ranges are only applied when neither a GUI update nor an options restore is in progress.
        if (_updateGui.IsUpdating || IsLoadingOptions) return;

        if (Presenter is IPresenterStintGraph presenter)
        {
            var axis = diagram.ActualAxisY;

            // Keeps the automatic range fitted to the data instead of stretching it down to zero.
            AxisY2D.SetAlwaysShowZeroLevel(axis.ActualWholeRange, false);

            // Automatic range applies when manual range is off, or when both bounds of the active
            // axis kind (numeric or time) are empty.
            if (!presenter.RangeManualEnabled || (_isYAxisNumeric && barEditItemYMin.EditValue == null && barEditItemYMax.EditValue == null) || (!_isYAxisNumeric && timespanBarItemYMin.EditValue == null && timespanBarItemYMax.EditValue == null))
            {
                if (axis.WholeRange != null)
                {
                    axis.WholeRange.AutoSideMargins = true;
                    axis.WholeRange.SetAuto();
                }
                axis.VisualRange?.SetAuto();

                return;
            }

            // With only one bound given, the whole range is reset to automatic first, so the
            // actual range reflects the data before the one-sided range is built.
            if ((_isYAxisNumeric && (barEditItemYMin.EditValue == null || barEditItemYMax.EditValue == null)) || (!_isYAxisNumeric && (timespanBarItemYMin.EditValue == null || timespanBarItemYMax.EditValue == null)))
            {
                axis.ActualWholeRange.SetAuto();
            }

            // The range is only replaced once the axis has computed an actual maximum.
            if (axis?.ActualWholeRange?.ActualMaxValue != null)
            {
                var range = new Range();

                if (_isYAxisNumeric)
                {
                    var newMin = AtomConverter.ToDoubleNullable(barEditItemYMin.EditValue);
                    var newMax = AtomConverter.ToDoubleNullable(barEditItemYMax.EditValue);

                    if (newMin != null && newMax != null)
                    {
                        var diff = newMin - newMax;

                        // Equal bounds would give a zero-width range, so the maximum is nudged up.
                        // Bounds of 5 and 5 become 5 to 5.000001.
                        if (Math.Abs(diff.Value) < 0.000001)
                        {
                            newMax = newMax + 0.000001;
                        }
                    }

                    range.MinValue = newMin;
                    range.MaxValue = newMax;
                }
                else
                {
                    var newMin = AtomConverter.ToTimeSpanNullable(timespanBarItemYMin.EditValue);
                    if (newMin != null)
                    {
                        // The DateTime value scale needs a date, so the TimeSpan bound becomes
                        // that offset from midnight of the current UTC date. For example,
                        // 00:01:45.300 becomes today at 00:01:45.300.
                        range.MinValue = DateTime.UtcNow.Date.Add(newMin.Value);
                    }

                    var newMax = AtomConverter.ToTimeSpanNullable(timespanBarItemYMax.EditValue);
                    if (newMax != null)
                    {
                        var newMaxValue = DateTime.UtcNow.Date.Add(newMax.Value);
                        var actualMinValue = axis.ActualWholeRange?.MinValue as DateTime?;
                        // The maximum is compared with the axis's current minimum rather than with
                        // newMin. If they are equal, the maximum moves 1 ms later so the range is
                        // not empty.
                        if (actualMinValue != null && ((DateTime)actualMinValue) == newMaxValue)
                        {
                            newMaxValue = ((DateTime)actualMinValue).AddMilliseconds(1);
                        }

                        range.MaxValue = newMaxValue;
                    }
                }
                axis.WholeRange = range;

                // Zero, non-automatic side margins make the typed bounds the exact edges of the
                // axis.
                axis.WholeRange.SideMarginsValue = 0;
                axis.WholeRange.AutoSideMargins = false;
                // The visual range is also set, so a zoomed view snaps to the manual bounds.
                axis.VisualRange?.SetMinMaxValues(range.MinValue, range.MaxValue);
            }
        }
    }

    /// <summary>
    /// Sets the properties common to all series in grid.
    /// </summary>
    /// <param name="series">The series.</param>
    protected override void SetSeriesProperties(XYSeries2D series)
    {
        series.CrosshairLabelPattern = _numericCrosshairLabelPattern;
        // Arguments are always numeric. Only the value scale switches between numeric and
        // DateTime.
        series.ArgumentScaleType = ScaleType.Numerical;
        series.ValueScaleType = _isYAxisNumeric ? ScaleType.Numerical : ScaleType.DateTime;
        series.LabelsVisibility = false;

        series.FontSize = 9;
    }

    #endregion Protected Methods

    #region Internal Methods

    /// <summary>Handles the Click event of the ButtonSelectAll control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void ButtonSelectAll_Click(object sender, RoutedEventArgs e)
    {
        SelectAll(true);
    }

    /// <summary>Handles the Click event of the ButtonSelectNone control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void ButtonSelectNone_Click(object sender, RoutedEventArgs e)
    {
        SelectAll(false);
    }

    /// <summary>
    /// Handles the Click event of the barItemResetZoom control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="ItemClickEventArgs"/> instance containing the event data.</param>
    private void barItemResetZoom_Click(object sender, ItemClickEventArgs e)
    {
        ResetZoom();
        // The manual Y range is applied again after the zoom reset, so the reset view still
        // honours the typed bounds.
        SetScalesMinMax();
    }

    /// <summary>Handles the Click event of the ButtonResetZoom control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void ButtonResetZoom_Click(object sender, RoutedEventArgs e)
    {
        ResetZoom();
        // Same order as the toolbar button: reset the zoom first, then reapply the manual bounds.
        SetScalesMinMax();
    }

    /// <summary>Handles the EditValueChanged event of the barEditXScales control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void barEditXYScales_EditValueChanged(object sender, RoutedEventArgs e)
    {
        try
        {
            if (_updateGui.IsUpdating) return;

            var item = sender as BaseBarEditItem;
            if (item == null)
                return;

            _updateGui.DoWorkIfNotUpdating(() =>
            {
                SetScalesMinMax();
            });

            SetScalesMinMax();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Handles the left mouse button click to manage selection in the chart.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
    private void chart_MouseDown(object sender, MouseButtonEventArgs e)
    {
        DoChartOnMouseDown(sender, e);
    }

    /// <summary>Handles the EditValueChanged event of the barEditItemXLastScale control.</summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void barEditItemXLastScale_EditValueChanged(object sender, RoutedEventArgs e)
    {
        // Ignores changes made under the update guard, such as the restore in LoadOptions.
        if (_updateGui.IsUpdating) return;

        if (Presenter is IPresenterStintGraph presenter)
        {
            presenter.ViewXLastScaleChanged();
        }
    }

    /// <summary>
    /// Sets the enabled property of reset zoom button to a specific value.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="XYDiagram2DZoomEventArgs"/> instance containing the event data.</param>
    private void diagram_Zoom(object sender, XYDiagram2DZoomEventArgs e)
    {
        // Zooming enables the reset button and shows both scroll bars, so the zoomed region can be
        // panned.
        barButtonItemResetZoom.IsEnabled = true;

        diagram.DefaultPane.AxisXScrollBarOptions.Visible = true;
        diagram.DefaultPane.AxisYScrollBarOptions.Visible = true;
    }

    /// <summary>
    /// Handles the Scroll bar click event of the chart diagram.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="XYDiagram2DScrollEventArgs"/> instance containing the event data.</param>
    private void diagram_Scroll(object sender, XYDiagram2DScrollEventArgs e)
    {
        barButtonItemResetZoom.IsEnabled = true;
    }

    /// <summary>
    /// Handles the redraw of the crosshair.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="CustomDrawCrosshairEventArgs"/> instance containing the event data.</param>
    private void chart_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
    {
        foreach (var crosshairGroup in e.CrosshairElementGroups)
        {
            foreach (var crosshair in crosshairGroup.CrosshairElements)
            {
                // Point tags are DataRowView rows. Column 3 holds the StintViewModel and column 4
                // the pit stop marker. Points without one of these keep their default label.
                var tag = crosshair.SeriesPoint.Tag as DataRowView;
                if (tag != null)
                {
                    var viewModel = tag.Row.ItemArray[3] as StintViewModel;
                    if (viewModel != null)
                    {
                        var name = viewModel.DriverShortName;
                        // Falls back to the full driver name when no short name is set.
                        if (name.IsNullOrEmpty())
                        {
                            name = viewModel.DriverName;
                        }

                        var duration = AtomConverter.DoubleToFormatedTimespan(viewModel.StintDuration);
                        var average = AtomConverter.DoubleToFormatedTimespan(viewModel.StintAverage, true);
                        var median = AtomConverter.DoubleToFormatedTimespan(viewModel.StintMedian, true);
                        var minLap = AtomConverter.DoubleToFormatedTimespan(viewModel.StintLapMin, true);
                        var maxLap = AtomConverter.DoubleToFormatedTimespan(viewModel.StintLapMax, true);

                        // "Outl." shows the minimum and maximum lap times of the stint. The
                        // standard deviation is shown with two decimals.
                        crosshair.LabelElement.Text = $"{viewModel.CarNumber} ({name})\nStint {viewModel.StintNumber}\nDriver Stint {viewModel.DriverStintNumber}\nLaps: {viewModel.StintLapCount} ({viewModel.StintValidLapCount} valid)\nDur.: {duration}\nAvg.: {average}\nMed.: {median}\nOutl.: {minLap} to {maxLap}\nStdDev.: {viewModel.StintStdDeviation:n2}";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles the redraw of the point labels.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="CustomDrawSeriesPointEventArgs"/> instance containing the event data.</param>
    private void chart_CustomDrawSeriesPoint(object sender, CustomDrawSeriesPointEventArgs e)
    {
        // Labels are drawn only for series checked in the legend.
        if (e.Series.CheckedInLegend)
        {
            var tag = e.SeriesPoint.Tag as DataRowView;
            if (tag != null)
            {
                var viewModel = tag.Row.ItemArray[3] as StintViewModel;
                if (viewModel != null)
                {
                    // A row counts as a pit stop unless column 4 is an int equal to 0. So 0 gets a
                    // label, while 1, null or DBNull get none.
                    var isPitStop = tag.Row.ItemArray[4] is not int pitStopValue || pitStopValue != 0;
                    if (isPitStop == false)
                    {
                        e.LabelText = $"{viewModel.DriverShortName}\n{viewModel.StintLapCount}";
                        return;
                    }

                }
            }
        }

        // Every path that does not set a driver label clears the label text.
        e.LabelText = null;
    }

    /// <summary>
    /// Forces the redraw of the chart.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="ItemClickEventArgs"/> instance containing the event data.</param>
    private void barItemForceRedraw_Click(object sender, ItemClickEventArgs e)
    {
        ForceRedraw(false);
    }

    #endregion Internal Methods
}
