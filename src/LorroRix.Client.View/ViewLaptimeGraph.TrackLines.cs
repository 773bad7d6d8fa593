using System.Collections.Generic;
using System.Linq;
using Atom.Mvp.Wpf.Controls;
using DevExpress.Xpf.Charts;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;

namespace LorroRix.Client.View
{
    /// <summary>
    /// The track of the laptime graph: marker lines of its sectors, loops, segments and extra
    /// sections on the X axis, removed when the next track is drawn; the legend names; the manual
    /// range.
    /// </summary>
    public partial class ViewLaptimeGraph
    {
        private readonly List<ConstantLine> _extraLines = new List<ConstantLine>();
        private bool _resetZoomOnDataRefresh;

        /// <summary>
        /// The next data refresh resets the zoom once (after the graph was cleared).
        /// </summary>
        public bool ResetZoomOnDataRefresh { set => _resetZoomOnDataRefresh = value; }

        public void ClearData()
        {
            SetData(null, null, null);
            DestroyingExtraLines();
        }

        public void SetMaxLaptimeGraphSeries(int count) => AddSectors(count);

        public void SetSelectedTrackLength(int sections) => AddSegments(sections);

        public void AddLap(string name, double value) => AddExtraLine(value, name);

        public void AddSection(string name, double value) => AddExtraLine(value, name);

        public void AddSectors(int count)
        {
            for (int i = 1; i <= count; i++)
                AddExtraLine(i, $"S{i}");
        }

        public void AddLoops(LoopTimeInfo[] loops)
        {
            for (int i = 0; i < loops.Length; i++)
                AddExtraLine(i + 1, loops[i].LoopName);
        }

        public void AddSegments(int count)
        {
            for (int i = 1; i <= count; i++)
                AddExtraLine(i, $"Seg{i}");
        }

        public void DestroyingExtraLines()
        {
            foreach (ConstantLine line in _extraLines)
                AxisXLaptimes.ConstantLinesInFront.Remove(line);
            _extraLines.Clear();
        }

        /// <summary>
        /// The legend shows the series names again for these cars or drivers (their short names
        /// changed).
        /// </summary>
        public void UpdateLegend(List<long> ids)
        {
            Dispatcher.Invoke(() =>
            {
                foreach (XYSeries2D series in Diagram.Series.OfType<XYSeries2D>())
                {
                    if (series.Tag is GraphCarDriverViewModel carOrDriver && ids.Contains(carOrDriver.Id))
                        series.DisplayName = carOrDriver.DisplayName;
                }
            });
        }

        /// <summary>
        /// A bound typed in a Y axis editor puts the presenter in manual range mode, so that the
        /// bound is applied.
        /// </summary>
        private void SetPresenterScaleProperty(string editItemName)
        {
            if (Presenter is IPresenterLaptimeGraph presenter && !presenter.RangeManualEnabled && (FindName(editItemName) as BaseBarEditItem)?.EditValue != null)
                presenter.RangeManualEnabled = true;
        }

        private void AddExtraLine(double value, string title)
        {
            ConstantLine line = new ConstantLine(value, title);
            _extraLines.Add(line);
            AxisXLaptimes.ConstantLinesInFront.Add(line);
        }
    }
}
