/*
 * Chooses an SVG icon for a race item type and returns the image made by a DevExpress
 * SvgImageSourceExtension. The extension starts out pointing at the LED icon, and the switch only
 * replaces its Uri, so null, non-ItemType values and unlisted types keep that image. Several item
 * types share a single icon file. ProvideValue is called with a null service provider to get the
 * image directly. Any exception falls through to a last attempt with the LED icon. Conversion back
 * returns UnsetValue.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using DevExpress.Xpf.Core;

using LorroRix.StaticData;

namespace LorroRix.Client.View.Converter
{
    public class RaceItemToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A new extension is built on every call, so conversions share no state and the Uri
            // can be replaced freely.
            SvgImageSourceExtension imgSrc = new SvgImageSourceExtension { AutoSize = true };
            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/LED.svg", UriKind.Absolute);
            try
            {
                // A null item shows the default LED icon without entering the switch.
                if (value == null)
                    return imgSrc.ProvideValue(null);
                else if (value is ItemType)
                {
                    switch ((ItemType)value)
                    {
                        case ItemType.FLAG_GENERAL_BLACK:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/LED.svg", UriKind.Absolute);
                            break;
                        // The meatball flag and the SIC car info share the filled circle.
                        case ItemType.FLAG_GENERAL_MEATBALL:
                        case ItemType.CAR_INFO_SIC:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_filledcircle.svg", UriKind.Absolute);
                            break;
                        // The track penalty and rain flags share the filled rhombus.
                        case ItemType.FLAG_TRACK_PENALTY:
                        case ItemType.FLAG_TRACK_RAIN:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_filledrhombus.svg", UriKind.Absolute);
                            break;
                        case ItemType.White:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_filledsquare.svg", UriKind.Absolute);
                            break;
                        case ItemType.FullCourseYellow:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_filledtriangle.svg", UriKind.Absolute);
                            break;
                        // The yellow flag and the filled blue car flag use the same icon file.
                        case ItemType.YellowFlag:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_filledsquaretriforceend.svg", UriKind.Absolute);
                            break;
                        case ItemType.FLAG_CAR_BLUE_FILLED:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_filledsquaretriforceend.svg", UriKind.Absolute);
                            break;
                        case ItemType.Code60:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_triangle.svg", UriKind.Absolute);
                            break;
                        // The green and blue flags share the plain square.
                        case ItemType.GreenFlag:
                        case ItemType.BlueFlag:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/Ghost/Final/ghost_icon_square.svg", UriKind.Absolute);
                            break;
                        default:
                            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/LED.svg", UriKind.Absolute);
                            break;
                    }
                }

                return imgSrc.ProvideValue(null);
            }
            catch (Exception) { }
            // Reached only after an exception. The Uri is reset to LED and ProvideValue runs again
            // outside any try, so a failure here reaches the binding.
            imgSrc.Uri = new Uri("pack://application:,,,/LorroRix.Client.Resources;component/Icons/LED.svg", UriKind.Absolute);
            return imgSrc.ProvideValue(null);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

    }
}
