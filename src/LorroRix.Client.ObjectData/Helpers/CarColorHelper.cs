using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace LorroRix.Client.ObjectData.Helpers
{
    public static class CarColorHelper
    {
        /// <summary>
        /// Expects "#RRGGBB" or "#AARRGGBB"; with "#AARRGGBB" the alpha is replaced, so "#FF112233"
        /// becomes "#5F112233".
        /// </summary>
        public static string ConvertToGhostColor(string color)
        {
            if (string.IsNullOrEmpty(color))
            {
                // Null and empty input come back unchanged.
                return color;
            }

            // Color must start with '5F' for ghost
            if (color.Length == 9)
            {
                // Replace Alpha with '5F' => new color is : '#XXCOLOR'
                return "#5F" + color.Substring(3);
            }
            else
            {
                // Replace '#' character with '#5F' => new color is : '#XXCOLOR'
                return "#5F" + color.Substring(1);
            }
        }

        /// <summary>
        /// Returns a grey that stays readable on the given background, for example white with luma
        /// 255 gives a difference of 0, so the text is black.
        /// </summary>
        public static Color GetForeColor(Color backColor)
        {
            // Count the perceptive luminance (aka luma) - human eye favors green color...
            int d = Convert.ToInt32((backColor.R * 0.299) + (backColor.G * 0.587) + (backColor.B * 0.114));

            // Get luminance diff
            int dif = 255 - d;

            // If diff < 105 -> The background is bright, and we must choose a dark color
            if (dif < 105)
            {
                // Choose a color half dimmer from difference between background & white color
                dif = dif / 2;
            }
            else
            {
                // Choose a color double dimmer from difference between background & white color
                dif = dif * 2;

                // Avoid color overflow
                if (dif > 255)
                {
                    dif = 255;
                }
            }

            return (Color)ColorConverter.ConvertFromString($"#FF{dif:X2}{dif:X2}{dif:X2}");
        }

        public static string ChangeColorBrightness(string strColor, float correctionFactor)
        {
            try
            {
                // Any string that cannot be parsed falls through to the catch and returns
                // LightSteelBlue.
                Color color = (Color)ColorConverter.ConvertFromString(strColor);

                float red = color.R;
                float green = color.G;
                float blue = color.B;

                // A factor from -1 to 0 darkens by scaling each channel, so -0.25 multiplies each
                // channel by 0.75. A positive factor moves each channel toward 255.
                if (correctionFactor < 0)
                {
                    correctionFactor = 1 + correctionFactor;
                    red *= correctionFactor;
                    green *= correctionFactor;
                    blue *= correctionFactor;
                }
                else
                {
                    red = (255 - red) * correctionFactor + red;
                    green = (255 - green) * correctionFactor + green;
                    blue = (255 - blue) * correctionFactor + blue;
                }

                // The casts to byte do not clamp, so a factor outside -1 to 1 wraps the channel
                // values. Alpha is kept as it was.
                Color colorRes = Color.FromArgb(color.A, (byte)(red), (byte)(green), (byte)(blue));

                return colorRes.ToString();
            }
            catch (Exception)
            {
                Color colorRes = Colors.LightSteelBlue;
                return colorRes.ToString();
            }
        }
    }
}
