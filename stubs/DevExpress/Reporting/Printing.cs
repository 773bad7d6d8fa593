// Stand-in for the third-party reporting library (printing, export options, drawing types):
// plain data holders with the members the project calls, no rendering or file output.
namespace DevExpress.Drawing
{
    [Flags]
    public enum DXFontStyle { Regular = 0, Bold = 1, Italic = 2, Underline = 4, Strikeout = 8 }

    public class DXFont
    {
        public DXFont(string name, float size, DXFontStyle style = DXFontStyle.Regular) { Name = name; Size = size; Style = style; }
        public string Name { get; }
        public float Size { get; }
        public DXFontStyle Style { get; }
        public static implicit operator DXFont(System.Drawing.Font font) => font == null ? null : new DXFont(font.Name, font.Size, (DXFontStyle)(int)font.Style);
    }

    public class DXMargins
    {
        public DXMargins(float left, float right, float top, float bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
        public float Left { get; set; }
        public float Right { get; set; }
        public float Top { get; set; }
        public float Bottom { get; set; }
        public static implicit operator DXMargins(System.Drawing.Printing.Margins m) => m == null ? null : new DXMargins(m.Left, m.Right, m.Top, m.Bottom);
    }
}

namespace DevExpress.Drawing.Printing
{
    public enum DXPaperKind { Custom = 0, Letter = 1, A3 = 8, A4 = 9, A5 = 11 }
}

namespace DevExpress.XtraPrinting
{
    public enum TextAlignment { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum ImageSizeMode { Normal, StretchImage, AutoSize, CenterImage, ZoomImage, Squeeze }
    public enum TextExportMode { Value, Text }
    public enum XlsxExportMode { SingleFile, SingleFilePageByPage, DifferentFiles }

    public class PaddingInfo
    {
        public PaddingInfo(int left, int right, int top, int bottom, float dpi) { Left = left; Right = right; Top = top; Bottom = bottom; Dpi = dpi; }
        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
        public int Bottom { get; }
        public float Dpi { get; }
    }

    public class XlExportOptionsBase
    {
        public TextExportMode TextExportMode { get; set; }
        public string SheetName { get; set; }
        public bool RawDataMode { get; set; }
    }

    public class XlsxExportOptions : XlExportOptionsBase
    {
        public XlsxExportMode ExportMode { get; set; }
    }

    public class XlsxExportOptionsEx : XlsxExportOptions
    {
        public DevExpress.Export.ExportType ExportType { get; set; }
    }
}

namespace DevExpress.XtraPrinting.Drawing
{
    /// <summary>Image given by its format name and its encoded data.</summary>
    public class ImageSource
    {
        public ImageSource(string format, string data) { Format = format; Data = data; }
        public string Format { get; }
        public string Data { get; }
    }
}

namespace DevExpress.Export
{
    public enum ExportType { Default, DataAware, WYSIWYG }
}

namespace DevExpress.XtraExport.Helpers
{
    /// <summary>Column of a grid view, as read by report generation.</summary>
    public interface IColumn
    {
        string FieldName { get; }
        string HeaderCaption { get; }
        bool IsVisible { get; }
    }

    /// <summary>Grid view that report generation reads its columns from.</summary>
    public interface IGridViewFactory<TCol, TRow>
    {
        IEnumerable<TCol> GetAllColumns();
    }
}
