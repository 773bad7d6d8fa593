// Stand-in for the third-party WPF 2D/3D chart controls: holds diagrams, axes, ranges, series and
// their settings; nothing is plotted, hit tests find nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/charts", "DevExpress.Xpf.Charts")]

namespace DevExpress.Xpf.Charts
{
    public enum ScaleType { Auto, Qualitative, Numerical, DateTime, TimeSpan }
    public enum HorizontalPosition { LeftOutside, Left, Center, Right, RightOutside }
    public enum VerticalPosition { TopOutside, Top, Center, Bottom, BottomOutside }
    public enum SurfaceVisualizationMode { Solid, Grid, Wireframe }

    public interface IAxisLabelFormatter : DevExpress.Charts.Native.IAxisLabelFormatterCore { }

    public class ChartElement : Control { }

    /// <summary>A value range; the actual values are the set ones, SetAuto clears them.</summary>
    public class Range : DependencyObject, DevExpress.Charts.Native.IAxisRange
    {
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof(object), typeof(Range));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof(object), typeof(Range));

        public object MinValue { get => GetValue(MinValueProperty); set => SetValue(MinValueProperty, value); }
        public object MaxValue { get => GetValue(MaxValueProperty); set => SetValue(MaxValueProperty, value); }
        /// <summary>
        /// The library works out the actual values from the series data when no limits are set;
        /// here they stay null after SetAuto.
        /// </summary>
        public object ActualMinValue => MinValue;
        public object ActualMaxValue => MaxValue;
        public double SideMarginsValue { get; set; }
        public bool AutoSideMargins { get; set; } = true;
        public void SetAuto() { ClearValue(MinValueProperty); ClearValue(MaxValueProperty); }
        public void SetMinMaxValues(object min, object max) { MinValue = min; MaxValue = max; }
    }

    public class AxisLabel : ChartElement, DevExpress.Charts.Native.IAxisLabel
    {
        public DataTemplate ElementTemplate { get; set; }
        public string TextPattern { get; set; }
        public IAxisLabelFormatter Formatter { get; set; }
        DevExpress.Charts.Native.IAxisLabelFormatterCore DevExpress.Charts.Native.IAxisLabel.Formatter => Formatter;
    }

    /// <summary>Numeric or date-time scale settings of an axis.</summary>
    public class ScaleOptions : DevExpress.Charts.Native.INumericScaleOptions, DevExpress.Charts.Native.IDateTimeScaleOptions
    {
        public DevExpress.XtraCharts.ScaleMode ScaleMode { get; set; }
        public DevExpress.XtraCharts.DateTimeMeasureUnit MeasureUnit { get; set; } = DevExpress.XtraCharts.DateTimeMeasureUnit.Day;
        public DevExpress.XtraCharts.DateTimeGridAlignment GridAlignment { get; set; } = DevExpress.XtraCharts.DateTimeGridAlignment.Day;
    }

    public class AxisTitle : ContentControl { }

    public class AxisLabelItem
    {
        public object Value { get; set; }
    }

    public class Axis : ChartElement, DevExpress.Charts.Native.IAxisData
    {
        public Range WholeRange { get; set; }
        public Range VisualRange { get; set; }
        /// <summary>
        /// Reading an Actual property stores a new Range in WholeRange or VisualRange, so the
        /// settable property is no longer null afterwards; the library keeps the actual values
        /// apart from the ones set.
        /// </summary>
        public Range ActualWholeRange => WholeRange ??= new Range();
        public Range ActualVisualRange => VisualRange ??= new Range();
        public AxisLabel Label { get; set; }
        public AxisLabel ActualLabel => Label ??= new AxisLabel();
        public AxisTitle Title { get; set; }
        public bool? Visible { get; set; }
        public bool GridLinesVisible { get; set; }
        public bool GridLinesMinorVisible { get; set; }
        public bool Interlaced { get; set; }
        public ScaleOptions NumericScaleOptions { get; } = new();
        public ScaleOptions DateTimeScaleOptions { get; } = new();
        DevExpress.Charts.Native.IAxisLabel DevExpress.Charts.Native.IAxisData.Label => ActualLabel;
        DevExpress.Charts.Native.INumericScaleOptions DevExpress.Charts.Native.IAxisData.NumericScaleOptions => NumericScaleOptions;
        DevExpress.Charts.Native.IDateTimeScaleOptions DevExpress.Charts.Native.IAxisData.DateTimeScaleOptions => DateTimeScaleOptions;
        DevExpress.Charts.Native.IAxisRange DevExpress.Charts.Native.IAxisData.WholeRange => ActualWholeRange;
        DevExpress.Charts.Native.IAxisRange DevExpress.Charts.Native.IAxisData.VisualRange => ActualVisualRange;
    }

    public class Axis2D : Axis
    {
        public ObservableCollection<ConstantLine> ConstantLinesInFront { get; } = new();
    }

    public class ConstantLineTitle : ContentControl { }

    /// <summary>Marker line across the diagram at a value of its axis.</summary>
    public class ConstantLine : ChartElement
    {
        public ConstantLine() { }
        public ConstantLine(object value, string title) { Value = value; Title = new ConstantLineTitle { Content = title }; }
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(object), typeof(ConstantLine));
        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public ConstantLineTitle Title { get; set; }
    }
    public class AxisX2D : Axis2D { }

    public class AxisY2D : Axis2D
    {
        public static readonly DependencyProperty AlwaysShowZeroLevelProperty = DependencyProperty.RegisterAttached("AlwaysShowZeroLevel", typeof(bool), typeof(AxisY2D), new PropertyMetadata(true));
        public static void SetAlwaysShowZeroLevel(Range range, bool value) => range?.SetValue(AlwaysShowZeroLevelProperty, value);
    }

    public class SecondaryAxisY2D : AxisY2D { }

    public class Legend : ChartElement
    {
        public bool? Visible { get; set; } = true;
        public HorizontalPosition HorizontalPosition { get; set; }
        public VerticalPosition VerticalPosition { get; set; }
    }

    public class LineStyle
    {
        public LineStyle() { }
        public LineStyle(int thickness) { Thickness = thickness; }
        public int Thickness { get; set; } = 1;
        public PenLineJoin LineJoin { get; set; }
        public PenLineCap DashCap { get; set; }
        public double MiterLimit { get; set; } = 10;
        public DashStyle DashStyle { get; set; }
    }

    public class Series : ChartElement
    {
        public static readonly DependencyProperty CheckedInLegendProperty = DependencyProperty.Register(nameof(CheckedInLegend), typeof(bool), typeof(Series), new PropertyMetadata(true));
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(nameof(DataSource), typeof(object), typeof(Series));
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(nameof(DisplayName), typeof(string), typeof(Series));

        public bool CheckedInLegend { get => (bool)GetValue(CheckedInLegendProperty); set => SetValue(CheckedInLegendProperty, value); }
        public bool CheckableInLegend { get; set; } = true;
        public bool ShowInLegend { get; set; } = true;
        public bool Visible { get; set; } = true;
        public object DataSource { get => GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string DisplayName { get => (string)GetValue(DisplayNameProperty); set => SetValue(DisplayNameProperty, value); }
        public string CrosshairLabelPattern { get; set; }
        public string LegendTextPattern { get; set; }
        public bool LabelsVisibility { get; set; }
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public ScaleType ArgumentScaleType { get; set; }
        public ScaleType ValueScaleType { get; set; }
        public void InvalidateCheckedInLegend() => InvalidateProperty(CheckedInLegendProperty);
    }

    public class XYSeries : Series
    {
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(nameof(Brush), typeof(SolidColorBrush), typeof(XYSeries));
        public SolidColorBrush Brush { get => (SolidColorBrush)GetValue(BrushProperty); set => SetValue(BrushProperty, value); }
    }

    public class XYSeries2D : XYSeries { }

    public class LineSeries2D : XYSeries2D
    {
        public LineStyle LineStyle { get; set; }
        /// <summary>
        /// Without a set LineStyle this gives null here, while the library gives the style in
        /// effect.
        /// </summary>
        public LineStyle ActualLineStyle => LineStyle;
    }

    public class PointSeries2D : XYSeries2D
    {
        public int MarkerSize { get; set; } = 5;
    }

    [ContentProperty(nameof(Series))]
    public class Diagram : ChartElement
    {
        public static readonly DependencyProperty SeriesItemsSourceProperty = DependencyProperty.Register(nameof(SeriesItemsSource), typeof(IEnumerable), typeof(Diagram));

        public ObservableCollection<Series> Series { get; } = new();
        /// <summary>One series per item, made from SeriesItemTemplate; the stand-in makes none.</summary>
        public IEnumerable SeriesItemsSource { get => (IEnumerable)GetValue(SeriesItemsSourceProperty); set => SetValue(SeriesItemsSourceProperty, value); }
        public DataTemplate SeriesItemTemplate { get; set; }
        /// <summary>
        /// Series made from SeriesItemsSource are not added here, unlike the library, where
        /// ActualSeries also holds the generated series.
        /// </summary>
        public ObservableCollection<Series> ActualSeries => Series;
    }

    public class ScrollBarOptions
    {
        public bool Visible { get; set; }
    }

    public class PaneTitle
    {
        public bool Visible { get; set; }
        public string Text { get; set; }
    }

    public class Pane : ChartElement
    {
        public ScrollBarOptions AxisXScrollBarOptions { get; } = new();
        public ScrollBarOptions AxisYScrollBarOptions { get; } = new();
        public PaneTitle Title { get; } = new();
    }

    public class XYDiagram2DZoomEventArgs : EventArgs
    {
        public Range OldYRange { get; set; }
        public Range NewYRange { get; set; }
    }

    public class XYDiagram2DScrollEventArgs : EventArgs { }

    public delegate void XYDiagram2DZoomEventHandler(object sender, XYDiagram2DZoomEventArgs e);
    public delegate void XYDiagram2DScrollEventHandler(object sender, XYDiagram2DScrollEventArgs e);

    /// <summary>Its axes are also read through the chart core interface, as the print export does.</summary>
    public class XYDiagram2D : Diagram, DevExpress.Charts.Native.IXYDiagram
    {
        public static readonly DependencyProperty SeriesAxisYProperty = DependencyProperty.RegisterAttached("SeriesAxisY", typeof(SecondaryAxisY2D), typeof(XYDiagram2D));
        public static void SetSeriesAxisY(XYSeries series, SecondaryAxisY2D axis) => series.SetValue(SeriesAxisYProperty, axis);
        public static SecondaryAxisY2D GetSeriesAxisY(XYSeries series) => (SecondaryAxisY2D)series.GetValue(SeriesAxisYProperty);

        public AxisX2D AxisX { get; set; }
        public AxisY2D AxisY { get; set; }
        /// <summary>
        /// As with the axis ranges, reading ActualAxisX or ActualAxisY stores a new axis in AxisX
        /// or AxisY when those are null.
        /// </summary>
        public AxisX2D ActualAxisX => AxisX ??= new AxisX2D();
        public AxisY2D ActualAxisY => AxisY ??= new AxisY2D();
        public ObservableCollection<SecondaryAxisY2D> SecondaryAxesY { get; } = new();
        DevExpress.Charts.Native.IAxisData DevExpress.Charts.Native.IXYDiagram.AxisX => ActualAxisX;
        DevExpress.Charts.Native.IAxisData DevExpress.Charts.Native.IXYDiagram.AxisY => ActualAxisY;
        public Pane DefaultPane { get; } = new();
        public bool EnableAxisXNavigation { get; set; }
        public bool EnableAxisYNavigation { get; set; }
        /// <summary>
        /// Zoom and Scroll are never raised in this stub; the library raises them when the user
        /// zooms or scrolls the diagram.
        /// </summary>
        public event XYDiagram2DZoomEventHandler Zoom;
        public event XYDiagram2DScrollEventHandler Scroll;
    }

    public class SeriesPoint
    {
        public object Tag { get; set; }
        public double NumericalArgument { get; set; }
    }

    public class CrosshairLabelElement
    {
        public string Text { get; set; }
    }

    public class CrosshairElement
    {
        public Series Series { get; set; }
        public SeriesPoint SeriesPoint { get; set; }
        public CrosshairLabelElement LabelElement { get; } = new();
    }

    public class CrosshairElementGroup
    {
        public List<CrosshairElement> CrosshairElements { get; } = new();
    }

    public class CustomDrawCrosshairEventArgs : EventArgs
    {
        public List<CrosshairElementGroup> CrosshairElementGroups { get; } = new();
    }

    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public Series Series { get; set; }
        public SeriesPoint SeriesPoint { get; set; }
        public string LabelText { get; set; }
    }

    public delegate void CustomDrawCrosshairEventHandler(object sender, CustomDrawCrosshairEventArgs e);
    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

    public class ChartHitInfo
    {
        public Series Series { get; set; }
    }

    [ContentProperty(nameof(Diagram))]
    public class ChartControl : Control
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(ChartControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems), typeof(IList), typeof(ChartControl));

        public ChartControl() { SelectedItems = new ObservableCollection<object>(); }

        public Diagram Diagram { get; set; }
        public Legend Legend { get; set; }
        public object BoundData { get; set; }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        /// <summary>Bound to a list, the selected items are kept in that list.</summary>
        public IList SelectedItems { get => (IList)GetValue(SelectedItemsProperty); set => SetValue(SelectedItemsProperty, value); }
        /// <summary>
        /// None of these three events is raised in this stub, while the library raises them when
        /// data is bound and while the crosshair and series points are drawn.
        /// </summary>
        public event RoutedEventHandler BoundDataChanged;
        public event CustomDrawCrosshairEventHandler CustomDrawCrosshair;
        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;
        /// <summary>
        /// Always null here, while the library returns the hit information for the point.
        /// </summary>
        public ChartHitInfo CalcHitInfo(Point point) => null;
        /// <summary>
        /// Both are empty here: the library reloads series data in UpdateData and opens a print
        /// preview window in ShowPrintPreviewDialog.
        /// </summary>
        public void UpdateData() { }
        public void ShowPrintPreviewDialog(Window owner) { }
    }

    // 3D surface chart.

    public class Axis3D : Axis { }
    public class XAxis3D : Axis3D { }
    public class YAxis3D : Axis3D { }
    public class ZAxis3D : Axis3D { }

    public class Marker3DModel { }
    public class Marker3DCubePointModel : Marker3DModel { }

    public class Colorizer3DBase { }

    public class SolidColorizer3D : Colorizer3DBase
    {
        public Brush Brush { get; set; }
    }

    public class SurfaceFillStyleBase { }

    public class SolidFillStyle : SurfaceFillStyleBase
    {
        public Brush Brush { get; set; }
    }

    public class ColorStop
    {
        public ColorStop(Color color, double offset) { Color = color; Offset = offset; }
        public Color Color { get; }
        public double Offset { get; }
    }

    public class ColorStopCollection : Collection<ColorStop> { }

    public class GradientFillStyle : SurfaceFillStyleBase
    {
        public string LegendTextPattern { get; set; }
        public ColorStopCollection ColorStops { get; } = new();
    }

    public class SeriesView3D { }

    public class SurfaceSeriesView : SeriesView3D
    {
        public bool MarkerVisible { get; set; }
        public Marker3DModel MarkerModel { get; set; }
        public int MarkerSize { get; set; }
        public Colorizer3DBase Colorizer { get; set; }
        public SurfaceFillStyleBase FillStyle { get; set; }
        public SurfaceVisualizationMode VisualizationMode { get; set; }
    }

    /// <summary>A 3D point: argument gives the numeric X argument, numericArgument the numeric Y argument.</summary>
    public class SeriesPoint3D
    {
        public SeriesPoint3D(double argument, double numericArgument, double value) { NumericXArgument = argument; NumericYArgument = numericArgument; Value = value; }
        public double NumericXArgument { get; }
        public double NumericYArgument { get; }
        public double Value { get; }
    }

    public class SeriesPoint3DStorage
    {
        public List<SeriesPoint3D> Points { get; } = new();
    }

    public class Series3D : ChartElement
    {
        public ScaleType XArgumentScaleType { get; set; }
        public ScaleType YArgumentScaleType { get; set; }
        public SeriesView3D View { get; set; }
        public string CrosshairLabelPattern { get; set; }
        public bool? CrosshairEnabled { get; set; }
        public SeriesPoint3DStorage PointSource { get; set; }
    }

    public class Series3DStorage
    {
        public ObservableCollection<Series3D> Series { get; } = new();
    }

    public class SurfacePoint
    {
        public SeriesPoint3D NearestSeriesPoint { get; set; }
    }

    public class Chart3DHitInfo
    {
        public bool InSeries { get; set; }
        public SeriesPoint3D SeriesPoint { get; set; }
        public object AdditionalItem { get; set; }
    }

    public class CrosshairLabelPresentationData
    {
        public string Text { get; set; }
    }

    public class Crosshair3DAxisLabelItem
    {
        public CrosshairLabelPresentationData PresentationData { get; set; }
    }

    public class ChartItemsControl : ItemsControl { }

    public class Chart3DControl : Control
    {
        public object SeriesSource { get; set; }
        public Brush DomainBrush { get; set; }
        public XAxis3D XAxis { get; set; }
        public YAxis3D YAxis { get; set; }
        public ZAxis3D ZAxis { get; set; }
        public ObservableCollection<Legend> Legends { get; } = new();
        public bool EnableRuntimeRotation { get; set; }
        public bool EnableRuntimeScrolling { get; set; }
        public bool EnableRuntimeZooming { get; set; }
        public Transform3D ContentTransform { get; set; }
        public double ZoomPercent { get; set; } = 100;
        public double HorizontalScrollPercent { get; set; }
        public double VerticalScrollPercent { get; set; }
        /// <summary>
        /// Always null here, while the library returns the hit information for the point.
        /// </summary>
        public Chart3DHitInfo CalcHitInfo(Point point) => null;
    }
}
