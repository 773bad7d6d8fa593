using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace LorroRix.Client.View.Controls
{
    /// <summary>
    /// Text drawn filled with an outline around each letter, readable on any map background.
    /// </summary>
    public class OutlinedTextControl : FrameworkElement
    {
        public string Text { get; set; }

        public bool Bold { get; set; }

        public double FontSize { get; set; } = 12;

        public Brush Fill { get; set; } = Brushes.Black;

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; } = 1;

        /// <summary>
        /// Measures with the same FormattedText that OnRender draws, so the size fits the drawn
        /// glyphs. The properties are plain CLR properties, so changing them does not by itself
        /// re-measure or re-render.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            FormattedText text = CreateText();
            return new Size(text.Width, text.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The text is drawn as geometry so the pen can trace the outline of each letter.
            // Without a Stroke, only the fill is drawn.
            Geometry geometry = CreateText().BuildGeometry(new Point(0, 0));
            drawingContext.DrawGeometry(Fill, Stroke == null ? null : new Pen(Stroke, StrokeThickness), geometry);
        }

        private FormattedText CreateText()
        {
            Typeface typeface = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            // A null Text is measured and drawn as no text.
            return new FormattedText(Text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, FontSize, Fill, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
