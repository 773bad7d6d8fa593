using Atom.Core;
using Atom.Core.Persistence;
using DevExpress.Xpf.Charts;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.Client.View;

/// <summary>
/// Chart of the race gaps to a reference (leader, reference lap time or car): one line per car on
/// its table ("Tick" = lap, "Time" = gap), plus dashed lines of the reference car's ghosts.
/// </summary>
public partial class ViewGapGraph : ViewBaseCarGraph, IViewGapGraph
{
    /// <summary>
    /// Laps of the "last laps" window; kept in a field since the data source reads it off the UI thread.
    /// </summary>
    private double? _xLastScale;

    public ViewGapGraph()
    {
        InitializeComponent();
    }

    public override double? XAxisLastScale
    {
        get => _xLastScale;
        set
        {
            _xLastScale = value;
            Dispatcher.Invoke(() => textXLastScale.Text = value?.ToString());
        }
    }

    public override void SetTitle(string graphName)
    {
        Dispatcher.Invoke(() => labelTitle.Content = graphName);
    }

    public void SetIsRefTime(bool isRefTime)
    {
        Dispatcher.Invoke(() => textRefLaptime.IsEnabled = isRefTime);
    }

    public void SetGhosts(List<GraphCarDriverViewModel> ghosts, IDictionary<long, DataTable> dataTablesGhosts)
    {
        Dispatcher.Invoke(() =>
        {
            foreach (XYSeries2D old in diagram.Series.OfType<XYSeries2D>().Where(s => s.Tag is string).ToList())
                diagram.Series.Remove(old);
            foreach (GraphCarDriverViewModel ghost in ghosts)
            {
                if (!dataTablesGhosts.TryGetValue(ghost.Id, out DataTable table))
                    continue;
                // Tagged with its name, so the legend selection of the cars leaves ghosts out.
                LineSeries2D line = new LineSeries2D
                {
                    Tag = ghost.GhostName,
                    DisplayName = ghost.DisplayName,
                    DataSource = table,
                    Brush = new SolidColorBrush(ghost.Color),
                    LineStyle = new LineStyle(1) { DashStyle = DashStyles.Dash },
                };
                SetSeriesProperties(line);
                diagram.Series.Add(line);
            }
        });
    }

    /// <summary>
    /// The ghost tables were moved to the reference car's last lap: the chart reads them again.
    /// </summary>
    public void UpdateGhostsPosition()
    {
        chart.UpdateData();
    }

    public override void LoadOptions(AtomPersistenceData data)
    {
        if (data is ViewGapGraphPersistenceData persistence)
        {
            _selectedCars = persistence.SelectedCars?.ToList();
            XAxisLastScale = persistence.XLastScale;
        }
    }

    public override AtomPersistenceData SaveOptions()
    {
        if (Presenter is not IPresenterGapGraph presenter)
            return null;
        return new ViewGapGraphPersistenceData
        {
            SelectedCars = _selectedCars?.ToArray(),
            SelectedRefCar = presenter.SelectedRefCar,
            SelectedRefLaptime = presenter.SelectedRefLaptime is TimeSpan refLaptime ? (decimal)refLaptime.TotalSeconds : null,
            XLastScale = _xLastScale,
            ShowExtrapolated = presenter.ShowExtrapolated,
        };
    }

    protected override ChartControl GetChart() => chart;

    protected override XYDiagram2D GetDiagram() => diagram;

    protected override void SetScalesMinMax() { }

    protected override void SetSeriesProperties(XYSeries2D series)
    {
        series.ArgumentDataMember = "Tick";
        series.ValueDataMember = "Time";
        series.ArgumentScaleType = ScaleType.Numerical;
        series.ValueScaleType = ScaleType.TimeSpan;
    }

    private void textXLastScale_LostFocus(object sender, RoutedEventArgs e)
    {
        _xLastScale = AtomConverter.ToDoubleNullable(textXLastScale.Text);
        (Presenter as IPresenterBaseCarGraph)?.ViewXLastScaleChanged();
    }

    private void buttonResetZoom_Click(object sender, RoutedEventArgs e) => ResetZoom();

    private void chart_MouseDown(object sender, MouseButtonEventArgs e) => DoChartOnMouseDown(sender, e);
}
