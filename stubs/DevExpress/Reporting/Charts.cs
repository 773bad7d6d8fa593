// Stand-in for the third-party reporting library (print charts and the chart core interfaces):
// charts hold their series, axes and legend settings as plain data, no rendering.
using System.Collections.ObjectModel;
using DevExpress.Utils;
using DevExpress.Drawing;
using DevExpress.XtraCharts;

namespace DevExpress.Charts.Native
{
    public interface IAxisLabelFormatterCore
    {
        string GetAxisLabelText(object axisValue);
    }

    /// <summary>Axis settings of an XY diagram, shared by the screen and print charts.</summary>
    public interface IXYDiagram
    {
        IAxisData AxisX { get; }
        IAxisData AxisY { get; }
    }

    public interface IAxisData
    {
        IAxisLabel Label { get; }
        INumericScaleOptions NumericScaleOptions { get; }
        IDateTimeScaleOptions DateTimeScaleOptions { get; }
        IAxisRange WholeRange { get; }
        IAxisRange VisualRange { get; }
    }

    public interface IAxisLabel
    {
        IAxisLabelFormatterCore Formatter { get; }
        string TextPattern { get; }
    }

    public interface INumericScaleOptions
    {
        ScaleMode ScaleMode { get; }
    }

    public interface IDateTimeScaleOptions
    {
        ScaleMode ScaleMode { get; }
        DateTimeMeasureUnit MeasureUnit { get; }
        DateTimeGridAlignment GridAlignment { get; }
    }

    public interface IAxisRange
    {
        object MinValue { get; }
        object MaxValue { get; }
    }
}

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// This stub keeps only Line and Point, while the library's ViewType also has many other chart
    /// kinds, such as bar, area and pie.
    /// </summary>
    public enum ViewType { Line, Point }
    public enum ScaleMode { Automatic, Continuous, Manual, Interval }
    public enum DateTimeMeasureUnit { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
    public enum DateTimeGridAlignment { Millisecond, Second, Minute, Hour, Day, Week, Month, Quarter, Year }
    public enum DashStyle { Empty, Solid, Dash, Dot, DashDot, DashDotDot }
    public enum ChartTitleDockStyle { Top, Bottom, Left, Right }
    public enum LegendAlignmentHorizontal { LeftOutside, Left, Center, Right, RightOutside }
    public enum LegendAlignmentVertical { TopOutside, Top, Center, Bottom, BottomOutside }
    public enum LegendDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }

    public interface IAxisLabelFormatter : DevExpress.Charts.Native.IAxisLabelFormatterCore { }

    public class ChartTitle
    {
        public string Text { get; set; }
        public ChartTitleDockStyle Dock { get; set; }
    }

    public class Series
    {
        public Series(string name, ViewType viewType)
        {
            Name = name;
            // Only Point gets a PointSeriesView, and any other value gets a LineSeriesView in this
            // stub. The library instead creates the view class that matches the given ViewType.
            View = viewType == ViewType.Point ? new PointSeriesView() : new LineSeriesView();
        }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool DataSourceSorted { get; set; }
        public DevExpress.Xpf.Charts.ScaleType ArgumentScaleType { get; set; }
        public DevExpress.Xpf.Charts.ScaleType ValueScaleType { get; set; }
        public bool ShowInLegend { get; set; } = true;
        public bool CheckableInLegend { get; set; }
        public bool CheckedInLegend { get; set; } = true;
        public string LegendTextPattern { get; set; }
        public bool Visible { get; set; } = true;
        public DefaultBoolean CrosshairLabelVisibility { get; set; }
        public DefaultBoolean LabelsVisibility { get; set; }
        public string ArgumentDataMember { get; set; }
        public object DataSource { get; set; }
        public List<string> ValueDataMembers { get; } = new();
        public SeriesViewBase View { get; set; }
    }

    public class SeriesCollection : Collection<Series> { }

    public class MarkerOptions { public int Size { get; set; } }

    public class LineStyle
    {
        public DashStyle DashStyle { get; set; }
        public System.Windows.Media.PenLineJoin LineJoin { get; set; }
    }

    public abstract class SeriesViewBase
    {
        public System.Drawing.Color Color { get; set; }
    }

    public class LineSeriesView : SeriesViewBase
    {
        public DefaultBoolean MarkerVisibility { get; set; }
        public MarkerOptions LineMarkerOptions { get; } = new();
        public LineStyle LineStyle { get; } = new();
        public Axis AxisY { get; set; }
    }

    public class PointSeriesView : SeriesViewBase
    {
        public MarkerOptions PointMarkerOptions { get; } = new();
    }

    public class LegendTitle { public DXFont Font { get; set; } }

    public class Legend
    {
        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; }
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public DXFont Font { get; set; }
        public int HorizontalIndent { get; set; }
        public int MarkerOffset { get; set; }
        public System.Drawing.Size MarkerSize { get; set; }
        public double MaxHorizontalPercentage { get; set; }
        public double MaxVerticalPercentage { get; set; }
        public LegendTitle Title { get; } = new();
        public LegendDirection Direction { get; set; }
    }

    public class CrosshairAxisLabelOptions { public DefaultBoolean Visibility { get; set; } }

    public class AxisLabel
    {
        public object Tag { get; set; }
        public string TextPattern { get; set; }
        public int Angle { get; set; }
    }

    public class NumericScaleOptions { public ScaleMode ScaleMode { get; set; } }

    public class DateTimeScaleOptions
    {
        public DateTimeMeasureUnit MeasureUnit { get; set; }
        public ScaleMode ScaleMode { get; set; }
        public DateTimeGridAlignment GridAlignment { get; set; }
        public bool AutoGrid { get; set; } = true;
    }

    public class GridLines
    {
        public bool Visible { get; set; }
        public bool MinorVisible { get; set; }
    }

    public class AxisTitle
    {
        public string Text { get; set; }
        public DXFont Font { get; set; }
        public DefaultBoolean Visibility { get; set; }
    }

    public class AxisRange
    {
        public bool Auto { get; set; } = true;
        public object MinValue { get; set; }
        public object MaxValue { get; set; }
    }

    public class Axis
    {
        public string Name { get; set; }
        public CrosshairAxisLabelOptions CrosshairAxisLabelOptions { get; } = new();
        public AxisLabel Label { get; } = new();
        public NumericScaleOptions NumericScaleOptions { get; } = new();
        public DateTimeScaleOptions DateTimeScaleOptions { get; } = new();
        public GridLines GridLines { get; } = new();
        public AxisTitle Title { get; } = new();
        public AxisRange WholeRange { get; } = new();
        public AxisRange VisualRange { get; } = new();
    }

    public class SecondaryAxisY : Axis { }

    public class Diagram { }

    public class XYDiagram : Diagram
    {
        public Axis AxisX { get; } = new();
        public Axis AxisY { get; } = new();
        public Collection<SecondaryAxisY> SecondaryAxesY { get; } = new();
    }
}
