/*
 * Converts hue, saturation and lightness to a GDI+ Color with the HSL-to-RGB formula. Each channel
 * is read from the hue shifted by a third of the circle.
 */
using System.Drawing;

namespace Atom.Core.Drawing
{
    public static class GdiHelper
    {
        /// <summary>
        /// Color from alpha (0-255) and hue, saturation, lightness (each 0-1).
        /// </summary>
        public static Color AHSL2ARGB(int alpha, float hue, float saturation, float lightness)
        {
            double r = lightness, g = lightness, b = lightness;
            // With zero saturation the result is the grey of the lightness: 0.5 gives 128 on all
            // three channels.
            if (saturation > 0)
            {
                double q = lightness < 0.5 ? lightness * (1 + saturation) : lightness + saturation - lightness * saturation;
                double p = 2 * lightness - q;
                r = HueToRgb(p, q, hue + 1.0 / 3);
                g = HueToRgb(p, q, hue);
                b = HueToRgb(p, q, hue - 1.0 / 3);
            }
            return Color.FromArgb(alpha, ToByte(r), ToByte(g), ToByte(b));
        }

        private static double HueToRgb(double p, double q, double t)
        {
            // Wraps the shifted hue into [0, 1), so hue + 1/3 above 1 and hue - 1/3 below 0 land
            // back on the circle.
            t -= Math.Floor(t);
            if (t < 1.0 / 6) return p + (q - p) * 6 * t;
            if (t < 0.5) return q;
            if (t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
            return p;
        }

        /// <summary>
        /// Clamps to 0-1 before scaling to 0-255, and Math.Round sends halves to the even integer.
        /// </summary>
        private static int ToByte(double v) => (int)Math.Round(Math.Clamp(v, 0, 1) * 255);
    }
}
