using Atom.Core;
using DevExpress.Xpf.Charts;
using DevExpress.XtraReports.UI;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.Report.XRControls;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace LorroRix.Client.View.Base
{
    /// <summary>
    /// Base of the charts of cars or drivers (laptimes, stints): one line series per car or driver
    /// on its data table (columns "Argument" and "Value"), plus one point series per table of
    /// single points. A series is selected when it is checked in the legend; the selection made in
    /// the chart is kept in _selectedCars (car mode) or _selectedDrivers (driver mode).
    /// </summary>
    public abstract class ViewBaseCarGraph : ViewWpfDevExpress, IViewBaseCarGraph
    {
        private const string ColumnNameArgument = "Argument";
        private const string ColumnNameValue = "Value";

        /// <summary>
        /// Guards the changes made by code, so the change handlers ignore them.
        /// </summary>
        protected readonly DoUpdateWork _updateGui = new DoUpdateWork();
        /// <summary>
        /// Cars selected in the chart (car mode), null for "not chosen yet".
        /// </summary>
        protected List<string> _selectedCars;
        /// <summary>
        /// Drivers selected in the chart (driver mode), null for "not chosen yet".
        /// </summary>
        protected List<string> _selectedDrivers;

        private IList<GraphCarDriverViewModel> _carsOrDrivers = new List<GraphCarDriverViewModel>();
        private IList<string> _selection = new List<string>();
        private IDictionary<long, DataTable> _dataTables = new Dictionary<long, DataTable>();
        private IDictionary<long, DataTable> _dataTablesSinglePoint;
        private bool _driversMode;

        public abstract double? XAxisLastScale { get; set; }

        public abstract void SetTitle(string graphName);

        protected abstract ChartControl GetChart();

        protected abstract XYDiagram2D GetDiagram();

        protected abstract void SetScalesMinMax();

        protected abstract void SetSeriesProperties(XYSeries2D series);

        public void SetData(IList<GraphCarDriverViewModel> carsOrDrivers, IList<string> selection, IDictionary<long, DataTable> dataTables, IDictionary<long, DataTable> dataTablesSinglePoint = null)
        {
            Dispatcher.Invoke(() =>
            {
                // Copies, so the presenter may refill its lists while the chart shows these.
                _carsOrDrivers = carsOrDrivers?.ToList() ?? new List<GraphCarDriverViewModel>();
                _selection = selection?.ToList() ?? new List<string>();
                _dataTables = dataTables == null ? new Dictionary<long, DataTable>() : new Dictionary<long, DataTable>(dataTables);
                _dataTablesSinglePoint = dataTablesSinglePoint == null ? null : new Dictionary<long, DataTable>(dataTablesSinglePoint);
                // A driver's key name is "car-driver", a car's key name is its number.
                _driversMode = _carsOrDrivers.Any(p => p.KeyName != p.CarNumber);
                CreateSeries();
            });
        }

        public void RefreshChart()
        {
            Dispatcher.InvokeAsync(() =>
            {
                GetChart()?.UpdateData();
                SetScalesMinMax();
            });
        }

        public virtual void ResetZoom()
        {
            Dispatcher.Invoke(() =>
            {
                XYDiagram2D diagram = GetDiagram();
                if (diagram == null)
                    return;
                diagram.ActualAxisX.VisualRange?.SetAuto();
                diagram.ActualAxisY.VisualRange?.SetAuto();
                diagram.DefaultPane.AxisXScrollBarOptions.Visible = false;
                diagram.DefaultPane.AxisYScrollBarOptions.Visible = false;
            });
        }

        /// <summary>
        /// Builds the series again from the last data; resetZoom also resets the zoom.
        /// </summary>
        public void ForceRedraw(bool resetZoom)
        {
            Dispatcher.InvokeAsync(() =>
            {
                _selection = GetSeriesSelection();
                CreateSeries();
                GetChart()?.UpdateData();
                if (resetZoom)
                    ResetZoom();
                SetScalesMinMax();
            });
        }

        public List<string> GetCurrentSelection()
        {
            return Dispatcher.Invoke(GetSeriesSelection);
        }

        public List<string> GetLocalSelection()
        {
            List<string> local = _driversMode ? _selectedDrivers : _selectedCars;
            return local?.ToList();
        }

        public void SelectCarsOrDrivers(List<string> carsOrDrivers)
        {
            Dispatcher.Invoke(() =>
            {
                _selection = carsOrDrivers?.ToList() ?? new List<string>();
                foreach (XYSeries2D series in GetCarSeries())
                    series.CheckedInLegend = _selection.Contains(((GraphCarDriverViewModel)series.Tag).KeyName);
            });
        }

        /// <summary>
        /// The chart has no block update: it reads its tables at RefreshChart.
        /// </summary>
        public override void BeginDataUpdate() { }

        public override void EndDataUpdate() { }

        /// <summary>
        /// Checks (or unchecks) every car or driver in the legend.
        /// </summary>
        protected void SelectAll(bool selected)
        {
            foreach (XYSeries2D series in GetCarSeries())
                series.CheckedInLegend = selected;
            OnSelectionChanged();
        }

        /// <summary>
        /// A click may have checked or unchecked a series in the legend: the selection is read
        /// once the chart has handled the click.
        /// </summary>
        protected void DoChartOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            Dispatcher.InvokeAsync(OnSelectionChanged, DispatcherPriority.Background);
        }

        /// <summary>
        /// The chart as a report control, headed by the view title.
        /// </summary>
        protected Result<XRControl>[] GetChartReportControls()
        {
            XYDiagram2D diagram = GetDiagram();
            bool autoScaleX = diagram?.ActualAxisX.WholeRange?.MinValue == null && diagram?.ActualAxisX.WholeRange?.MaxValue == null;
            bool autoScaleY = diagram?.ActualAxisY.WholeRange?.MinValue == null && diagram?.ActualAxisY.WholeRange?.MaxValue == null;
            return
            [
                this.CreateXrPageInfo(),
                XRControlConverterHelper.CreateXrChart(GetChart(), Title, autoScaleX, autoScaleY, _driversMode)
            ];
        }

        /// <summary>
        /// Keeps the legend selection as the chart's own selection and tells the presenter.
        /// </summary>
        private void OnSelectionChanged()
        {
            if (_updateGui.IsUpdating)
                return;
            _selection = GetSeriesSelection();
            if (_driversMode)
                _selectedDrivers = _selection.ToList();
            else
                _selectedCars = _selection.ToList();
            (Presenter as IPresenterBaseCarGraph)?.ViewSelectionChanged();
        }

        private List<string> GetSeriesSelection()
        {
            return GetCarSeries().Where(s => s.CheckedInLegend).Select(s => ((GraphCarDriverViewModel)s.Tag).KeyName).ToList();
        }

        /// <summary>
        /// The line series, one per car or driver (the point series are not in the legend).
        /// </summary>
        private IEnumerable<XYSeries2D> GetCarSeries()
        {
            XYDiagram2D diagram = GetDiagram();
            if (diagram == null)
                return Enumerable.Empty<XYSeries2D>();
            return diagram.Series.OfType<LineSeries2D>().Where(s => s.Tag is GraphCarDriverViewModel).ToList();
        }

        private void CreateSeries()
        {
            XYDiagram2D diagram = GetDiagram();
            if (diagram == null)
                return;
            diagram.Series.Clear();
            foreach (GraphCarDriverViewModel carOrDriver in _carsOrDrivers)
            {
                if (!_dataTables.TryGetValue(carOrDriver.Id, out DataTable table))
                    continue;
                SolidColorBrush brush = new SolidColorBrush(carOrDriver.Color);
                LineSeries2D line = new LineSeries2D
                {
                    Tag = carOrDriver,
                    DisplayName = carOrDriver.DisplayName,
                    DataSource = table,
                    ArgumentDataMember = ColumnNameArgument,
                    ValueDataMember = ColumnNameValue,
                    Brush = brush,
                    LineStyle = new LineStyle(carOrDriver.IsGhost ? 1 : 2) { DashStyle = GetDashStyle(carOrDriver.LineStyle) },
                    CheckedInLegend = _selection.Contains(carOrDriver.KeyName),
                };
                SetSeriesProperties(line);
                diagram.Series.Add(line);

                if (_dataTablesSinglePoint != null && _dataTablesSinglePoint.TryGetValue(carOrDriver.Id, out DataTable points))
                {
                    // Its own key ("S...") tells the report which table the points come from.
                    GraphCarDriverViewModel pointsTag = carOrDriver.Clone();
                    pointsTag.HasSinglePointDataSource = true;
                    PointSeries2D point = new PointSeries2D
                    {
                        Tag = pointsTag,
                        DisplayName = carOrDriver.DisplayName,
                        DataSource = points,
                        ArgumentDataMember = ColumnNameArgument,
                        ValueDataMember = ColumnNameValue,
                        Brush = brush,
                        ShowInLegend = false,
                    };
                    // The points follow their car's check in the legend.
                    BindingOperations.SetBinding(point, Series.CheckedInLegendProperty, new Binding(nameof(Series.CheckedInLegend)) { Source = line });
                    SetSeriesProperties(point);
                    diagram.Series.Add(point);
                }
            }
        }

        private static DashStyle GetDashStyle(GraphLineStyle style)
        {
            switch (style)
            {
                case GraphLineStyle.Dash: return DashStyles.Dash;
                case GraphLineStyle.Dot: return DashStyles.Dot;
                case GraphLineStyle.DashDot: return DashStyles.DashDot;
                case GraphLineStyle.DashDotDot: return DashStyles.DashDotDot;
                default: return DashStyles.Solid;
            }
        }
    }
}
