using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  /// <summary>
  /// Turns the stored display settings into WPF font values, brushes and images.
  /// </summary>
  public static class DisplayItemHelper
  {
    /// <summary>
    /// Convert the application FontStyle to the Windows FontStyle
    /// </summary>
    /// <param name="fontStyle">The FontStyle to convert</param>
    /// <returns>The Microsoft FontStyle</returns>
    public static FontStyle ToWindowsFontStyle(LorroRix.StaticData.FontStyle fontStyle)
    {
      switch (fontStyle)
      {
        case LorroRix.StaticData.FontStyle.Normal:
          return FontStyles.Normal;

        case LorroRix.StaticData.FontStyle.Italic:
          return FontStyles.Italic;

        case LorroRix.StaticData.FontStyle.Oblique:
          return FontStyles.Oblique;

        // A style that is not known falls back to normal.
        default:
          return FontStyles.Normal;
      }
    }

    /// <summary>
    /// Convert the application FontStretch to the Windows FontStretch
    /// </summary>
    /// <param name="fontStretch">The FontStretch to convert</param>
    /// <returns>The Microsoft FontStretch</returns>
    public static FontStretch ToWindowsFontStretch(LorroRix.StaticData.FontStretch fontStretch)
    {
      switch (fontStretch)
      {
        case LorroRix.StaticData.FontStretch.UltraCondensed:
          return FontStretches.UltraCondensed;

        case LorroRix.StaticData.FontStretch.ExtraCondensed:
          return FontStretches.ExtraCondensed;

        case LorroRix.StaticData.FontStretch.Condensed:
          return FontStretches.Condensed;

        case LorroRix.StaticData.FontStretch.SemiCondensed:
          return FontStretches.SemiCondensed;

        case LorroRix.StaticData.FontStretch.Medium:
          return FontStretches.Medium;

        case LorroRix.StaticData.FontStretch.SemiExpanded:
          return FontStretches.SemiExpanded;

        case LorroRix.StaticData.FontStretch.Expanded:
          return FontStretches.Expanded;

        case LorroRix.StaticData.FontStretch.ExtraExpanded:
          return FontStretches.ExtraExpanded;

        case LorroRix.StaticData.FontStretch.UltraExpanded:
          return FontStretches.UltraExpanded;

        // A stretch that is not known becomes condensed, not normal or medium.
        default:
          return FontStretches.Condensed;
      }
    }

    /// <summary>
    /// Convert the application FontWeight to the Windows FontWeight
    /// </summary>
    /// <param name="fontWeight">The FontWeight to convert</param>
    /// <returns>The Microsoft FontWeight</returns>
    public static FontWeight ToWindowsFontWeight(LorroRix.StaticData.FontWeight fontWeight)
    {
      switch (fontWeight)
      {
        case LorroRix.StaticData.FontWeight.Thin:
          return FontWeights.Thin;

        case LorroRix.StaticData.FontWeight.ExtraLight:
          return FontWeights.ExtraLight;

        case LorroRix.StaticData.FontWeight.Light:
          return FontWeights.Light;

        case LorroRix.StaticData.FontWeight.Normal:
          return FontWeights.Normal;

        case LorroRix.StaticData.FontWeight.Medium:
          return FontWeights.Medium;

        case LorroRix.StaticData.FontWeight.SemiBold:
          return FontWeights.SemiBold;

        case LorroRix.StaticData.FontWeight.Bold:
          return FontWeights.Bold;

        case LorroRix.StaticData.FontWeight.ExtraBold:
          return FontWeights.ExtraBold;

        case LorroRix.StaticData.FontWeight.Black:
          return FontWeights.Black;

        // A weight that is not known falls back to normal.
        default:
          return FontWeights.Normal;
      }
    }

    /// <summary>
    /// Convert a String to a Brush
    /// </summary>
    /// <param name="argb">The string to convert</param>
    /// <returns>The brush representation</returns>
    public static Brush? ConvertStringToBrush(string argb)
    {
      try
      {
        // Null or empty input returns null without trying to parse it.
        if (string.IsNullOrEmpty(argb))
        {
          return null;
        }

        // Takes any format that the WPF ColorConverter reads, for example named colours or hex
        // strings. Any parse failure is caught and gives null.
        Color color = (Color)ColorConverter.ConvertFromString(argb);
        return new SolidColorBrush(color);
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Convert a Byte Array to an Image
    /// </summary>
    /// <param name="array">The array to convert</param>
    /// <returns>The image</returns>
    public static BitmapImage? ConvertByteArrayToImage(byte[]? array)
    {
      // A null array gives null. Bytes that cannot be decoded are caught and also give null.
      if (array == null)
      {
        return null;
      }

      try
      {
        using (MemoryStream stream = new MemoryStream(array))
        {
          BitmapImage image = new BitmapImage();
          image.BeginInit();
          // OnLoad reads all of the pixels during EndInit, so the image still works after the
          // stream is disposed when the using block ends.
          image.CacheOption = BitmapCacheOption.OnLoad;
          image.StreamSource = stream;
          image.EndInit();
          return image;
        }
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
