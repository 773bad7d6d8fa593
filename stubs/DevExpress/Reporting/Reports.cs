// Stand-in for the third-party reporting library (reports, bands and report controls): a report
// holds its bands, controls and properties as plain data and saves/loads them as an XML layout;
// nothing is rendered or printed.
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Xml;
using DevExpress.Data.Filtering;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraExport.Helpers;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Serialization;
using DevExpress.XtraReports.UI;

namespace DevExpress.XtraReports.UI
{
    public enum ReportUnit { HundredthsOfAnInch, TenthsOfAMillimeter, Pixels }
    public enum BandKind { TopMargin, BottomMargin, ReportHeader, ReportFooter, PageHeader, PageFooter, GroupHeader, GroupFooter, Detail }
    public enum TextFitMode { None, GrowOnly, ShrinkOnly, ShrinkAndGrow }
    [Flags] public enum HorizontalAnchorStyles { None = 0, Left = 1, Right = 2, Both = 3 }
    [Flags] public enum VerticalAnchorStyles { None = 0, Top = 1, Bottom = 2, Both = 3 }

    public class StylePriority
    {
        public bool UseTextAlignment { get; set; } = true;
        public bool UseFont { get; set; } = true;
        public bool UsePadding { get; set; } = true;
    }

    public class ExpressionBinding
    {
        public ExpressionBinding(string eventName, string propertyName, string expression) { EventName = eventName; PropertyName = propertyName; Expression = expression; }
        public string EventName { get; set; }
        public string PropertyName { get; set; }
        public string Expression { get; set; }
    }

    public class XRControlCollection : List<XRControl> { }

    public class BandCollection : XRControlCollection
    {
        public Band this[BandKind kind] => this.OfType<Band>().FirstOrDefault(b => b.BandKind == kind);
    }

    /// <summary>Report element: position, size, text and child controls, kept as plain data.</summary>
    public class XRControl : Component, ISupportInitialize
    {
        public XRControl() { Controls = CreateControls(); }
        protected virtual XRControlCollection CreateControls() => new();

        public XRControlCollection Controls { get; }
        public List<ExpressionBinding> ExpressionBindings { get; } = new();
        public string Name { get; set; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public float Dpi { get; set; } = 100F;
        public float LeftF { get; set; }
        public float TopF { get; set; }
        public float WidthF { get; set; } = 100F;
        public float HeightF { get; set; } = 25F;
        public PointFloat LocationFloat { get => new(LeftF, TopF); set { LeftF = value.X; TopF = value.Y; } }
        public PointF LocationF { get => new(LeftF, TopF); set { LeftF = value.X; TopF = value.Y; } }
        public SizeF SizeF { get => new(WidthF, HeightF); set { WidthF = value.Width; HeightF = value.Height; } }
        public PaddingInfo Padding { get; set; }
        public DXFont Font { get; set; }
        public Color BackColor { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public StylePriority StylePriority { get; } = new();
        public HorizontalAnchorStyles AnchorHorizontal { get; set; }
        public VerticalAnchorStyles AnchorVertical { get; set; }

        /// <summary>All controls below this one, at any depth, that are of type T.</summary>
        public IEnumerable<T> AllControls<T>() where T : class
            => Controls.SelectMany(c => c.AllControls<T>().Prepend(c as T)).Where(c => c != null);

        /// <summary>Writes the public simple-typed properties (text, numbers, enums).</summary>
        protected virtual void SerializeProperties(XRSerializer serializer)
        {
            foreach (var p in XRSerializer.SimpleProperties(GetType())) serializer.SerializeValue(p.Name, p.GetValue(this));
        }

        protected virtual void DeserializeProperties(XRSerializer serializer)
        {
            foreach (var p in XRSerializer.SimpleProperties(GetType())) serializer.DeserializeValue(p.Name, p.PropertyType, p.GetValue(this));
        }

        internal void Serialize(XRSerializer s) => SerializeProperties(s);
        internal void Deserialize(XRSerializer s) => DeserializeProperties(s);

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class XRLabel : XRControl
    {
        public bool Multiline { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool CanGrow { get; set; } = true;
        public bool CanShrink { get; set; }
        public TextFitMode TextFitMode { get; set; }
    }

    public class XRTableCell : XRLabel { public double Weight { get; set; } = 1D; }
    public class XRTableRow : XRControl
    {
        public XRControlCollection Cells => Controls;
        public double Weight { get; set; } = 1D;
    }
    public class XRTable : XRControl { public XRControlCollection Rows => Controls; }
    public class XRPageInfo : XRLabel { }
    public class XRCheckBox : XRControl { }
    public class XRPictureBox : XRControl
    {
        public DevExpress.XtraPrinting.Drawing.ImageSource ImageSource { get; set; }
        public ImageSizeMode Sizing { get; set; }
    }
    public class XRSubreport : XRControl { public XtraReport ReportSource { get; set; } }
    public class XRBarCode : XRControl { }
    public class XRCharacterComb : XRControl { }
    public class XRSparkline : XRControl { }
    public class XRPdfContent : XRControl { }
    public class XRPdfSignature : XRControl { }
    public class XRGauge : XRControl { }

    public class XRChart : XRControl
    {
        public List<ChartTitle> Titles { get; } = new();
        public SeriesCollection Series { get; } = new();
        public Legend Legend { get; } = new();
        public Diagram Diagram { get; set; } = new XYDiagram();
    }

    public abstract class Band : XRControl { public abstract BandKind BandKind { get; } }
    public class TopMarginBand : Band { public override BandKind BandKind => BandKind.TopMargin; }
    public class BottomMarginBand : Band { public override BandKind BandKind => BandKind.BottomMargin; }
    public class PageHeaderBand : Band { public override BandKind BandKind => BandKind.PageHeader; }
    public class PageFooterBand : Band { public override BandKind BandKind => BandKind.PageFooter; }
    public class HierarchyPrintOptions { public float Indent { get; set; } }
    public class DetailBand : Band
    {
        public override BandKind BandKind => BandKind.Detail;
        public HierarchyPrintOptions HierarchyPrintOptions { get; } = new();
    }

    /// <summary>Report: its bands, page settings and data source, with an XML layout form.</summary>
    public class XtraReport : XRControl
    {
        protected override XRControlCollection CreateControls() => new BandCollection();
        public BandCollection Bands => (BandCollection)Controls;
        public string DisplayName { get; set; }
        public bool Landscape { get; set; }
        public DXMargins Margins { get; set; } = new(100F, 100F, 100F, 100F);
        public int PageHeight { get; set; } = 1100;
        public int PageWidth { get; set; } = 850;
        public DXPaperKind PaperKind { get; set; } = DXPaperKind.Letter;
        public ReportUnit ReportUnit { get; set; }
        public float SnapGridSize { get; set; }
        public string Version { get; set; }
        public object DataSource { get; set; }
        public string FilterString { get; set; }
        /// <summary>Rows produced by document creation; this stand-in creates no document.</summary>
        public int RowCount { get; protected set; }

        /// <summary>
        /// Only public read-write properties of primitive, enum or string type, plus expression
        /// bindings, subreport sources and child controls, are written here, so values such as
        /// Font, BackColor, Padding, Margins and DataSource are left out of the layout, while the
        /// library stores fonts, colors, paddings and margins in it.
        /// </summary>
        public void SaveLayoutToXml(Stream stream)
        {
            var doc = new XmlDocument();
            doc.AppendChild(XRSerializer.Write(doc, this, "XtraReportsLayoutSerializer"));
            doc.Save(stream);
        }

        public void LoadLayoutFromXml(Stream stream)
        {
            var doc = new XmlDocument();
            doc.Load(stream);
            Controls.Clear();
            ExpressionBindings.Clear();
            XRSerializer.Read(doc.DocumentElement, this);
        }
    }
}

namespace DevExpress.XtraReports.Serialization
{
    /// <summary>Reads and writes one control's values as attributes of its layout element.</summary>
    public class XRSerializer
    {
        private readonly XmlElement _element;
        private readonly object _target;
        private XRSerializer(XmlElement element, object target) { _element = element; _target = target; }

        public void SerializeValue(string name, object value)
        {
            if (value != null) _element.SetAttribute(name, TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value));
        }

        /// <summary>Reads a stored value and assigns it to the control's property of that name.</summary>
        public object DeserializeValue(string name, Type type, object defaultValue)
        {
            if (!_element.HasAttribute(name)) return defaultValue;
            object value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(_element.GetAttribute(name));
            var property = _target.GetType().GetProperty(name);
            if (property?.SetMethod?.IsPublic == true) property.SetValue(_target, value);
            return value;
        }

        internal static IEnumerable<System.Reflection.PropertyInfo> SimpleProperties(Type type)
            => type.GetProperties().Where(p => p.GetMethod?.IsPublic == true && p.SetMethod?.IsPublic == true && p.GetIndexParameters().Length == 0
                && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum || p.PropertyType == typeof(string)));

        internal static XmlElement Write(XmlDocument doc, XRControl control, string elementName)
        {
            var e = doc.CreateElement(elementName);
            e.SetAttribute("ControlType", control.GetType().AssemblyQualifiedName);
            control.Serialize(new XRSerializer(e, control));
            foreach (var b in control.ExpressionBindings)
            {
                var x = (XmlElement)e.AppendChild(doc.CreateElement("ExpressionBinding"));
                x.SetAttribute("EventName", b.EventName);
                x.SetAttribute("PropertyName", b.PropertyName);
                x.SetAttribute("Expression", b.Expression);
            }
            if (control is XRSubreport { ReportSource: not null } sub) e.AppendChild(Write(doc, sub.ReportSource, "ReportSource"));
            foreach (var child in control.Controls) e.AppendChild(Write(doc, child, "Item"));
            return e;
        }

        internal static void Read(XmlElement e, XRControl control)
        {
            control.Deserialize(new XRSerializer(e, control));
            foreach (XmlElement x in e.ChildNodes.OfType<XmlElement>())
            {
                if (x.Name == "ExpressionBinding")
                    control.ExpressionBindings.Add(new ExpressionBinding(x.GetAttribute("EventName"), x.GetAttribute("PropertyName"), x.GetAttribute("Expression")));
                else if (x.Name == "ReportSource" && control is XRSubreport sub)
                    sub.ReportSource = (XtraReport)Create(x);
                else if (x.Name == "Item")
                    control.Controls.Add(Create(x));
            }
        }

        /// <summary>Only report control types are created from a layout.</summary>
        private static XRControl Create(XmlElement e)
        {
            Type type = Type.GetType(e.GetAttribute("ControlType"), true);
            if (!typeof(XRControl).IsAssignableFrom(type)) throw new XmlException("Not a report control type: " + type.FullName);
            var control = (XRControl)Activator.CreateInstance(type);
            control.Controls.Clear();
            control.ExpressionBindings.Clear();
            Read(e, control);
            return control;
        }
    }
}

namespace DevExpress.XtraReports.Expressions
{
    /// <summary>Base of the functions that report expressions can call by name.</summary>
    public abstract class ReportCustomFunctionOperatorBase : ICustomFunctionOperator
    {
        public abstract string Name { get; }
        public abstract string FunctionCategory { get; }
        public abstract string Description { get; }
        public abstract int MaxOperandCount { get; }
        public abstract int MinOperandCount { get; }
        public abstract bool IsValidOperandCount(int count);
        public abstract bool IsValidOperandType(int operandIndex, int operandCount, Type type);
        public abstract object Evaluate(params object[] operands);
        public abstract Type ResultType(params Type[] operands);
    }

    /// <summary>The registered custom functions, kept in a list.</summary>
    public static class CustomFunctions
    {
        private static readonly List<ICustomFunctionOperator> _functions = new();
        /// <summary>
        /// Functions are only added to the list; nothing in this stub looks them up by name or
        /// evaluates them, while the library makes registered functions callable from report
        /// expressions.
        /// </summary>
        public static void Register(params ICustomFunctionOperator[] functions) { lock (_functions) _functions.AddRange(functions); }
    }
}

namespace DevExpress.XtraReports.ReportGeneration
{
    public class ReportGenerationOptions
    {
        public DefaultBoolean AutoFitToPageWidth { get; set; }
        public DefaultBoolean PrintBandHeaders { get; set; }
        public DefaultBoolean PrintColumnHeaders { get; set; }
        public DefaultBoolean PrintGroupRows { get; set; }
        public DefaultBoolean UsePrintAppearances { get; set; }
    }

    /// <summary>
    /// Builds a report from a grid view: a page header table with the visible column captions and
    /// a detail table whose cells bind to the row fields ("[RowData.Row.Field]").
    /// </summary>
    public static class ReportGenerationExtensions<TCol, TRow>
    {
        /// <summary>
        /// The options and the last argument are ignored here and each column gets a fixed width of
        /// 100, so four visible columns give tables 400 wide; the library reads these options, for
        /// example whether to print column headers or fit to the page width.
        /// </summary>
        public static void Generate(XtraReport report, IGridViewFactory<TCol, TRow> view, ReportGenerationOptions options, bool _)
        {
            var columns = view.GetAllColumns().OfType<IColumn>().Where(c => c.IsVisible).ToList();
            XRTable header = new() { HeightF = 30F }, detail = new() { HeightF = 30F };
            XRTableRow headerRow = new(), detailRow = new();
            header.Rows.Add(headerRow);
            detail.Rows.Add(detailRow);
            foreach (IColumn column in columns)
            {
                headerRow.Cells.Add(new XRTableCell { Text = column.HeaderCaption });
                var cell = new XRTableCell();
                cell.ExpressionBindings.Add(new ExpressionBinding("BeforePrint", nameof(XRLabel.Text), $"[RowData.Row.{column.FieldName}]"));
                detailRow.Cells.Add(cell);
            }
            header.WidthF = detail.WidthF = columns.Count * 100F;
            var pageHeader = new PageHeaderBand { HeightF = header.HeightF };
            pageHeader.Controls.Add(header);
            var detailBand = new DetailBand { HeightF = detail.HeightF };
            detailBand.Controls.Add(detail);
            report.Bands.AddRange(new Band[] { pageHeader, detailBand });
        }
    }
}

namespace DevExpress.XtraReports.Wizards
{
    public class XtraReportModel { }
}
