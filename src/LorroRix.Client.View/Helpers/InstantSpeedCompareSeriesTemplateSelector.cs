/*
 * Chooses a chart series template for each InstantSpeedItem from five templates set in XAML,
 * switching on the item's DataType. Null items and items without a name get no template.
 */
using LorroRix.Client.ObjectData.Entities;
using System.Windows;
using System.Windows.Controls;

namespace LorroRix.Client.View.Helpers
{
    public class InstantSpeedCompareSeriesTemplateSelector : DataTemplateSelector
    {
        public InstantSpeedCompareSeriesTemplateSelector()
        {
        }

        public DataTemplate SpeedSeriesTemplate { get; set; }

        public DataTemplate RawSpeedSeriesTemplate { get; set; }

        public DataTemplate DisSpeedSeriesTemplate { get; set; }

        public DataTemplate GapSeriesTemplate { get; set; }

        public DataTemplate PowerSeriesTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
                return null;

            // This is a direct cast, so any non-null item that is not an InstantSpeedItem throws
            // InvalidCastException.
            InstantSpeedItem speedItem = (InstantSpeedItem)item;

            // A null or empty Name returns null, so such items get no series template.
            if (string.IsNullOrEmpty(speedItem.Name))
                return null;

            // Any of these template properties may be left unset, in which case matching items
            // also receive null.
            switch (speedItem.DataType)
            {
                case InstantSpeedDataType.Gap:
                    return GapSeriesTemplate;
                case InstantSpeedDataType.Power:
                    return PowerSeriesTemplate;
                case InstantSpeedDataType.RawSpeed:
                    return RawSpeedSeriesTemplate;
                case InstantSpeedDataType.DisSpeed:
                    return DisSpeedSeriesTemplate;
                case InstantSpeedDataType.Speed:
                // Speed and any unlisted type fall back to the speed template.
                default:
                    return SpeedSeriesTemplate;
            }
        }
    }
}
