/*
 * A display item that holds an optional TimeSpan value for a custom field, together with a format
 * string for showing it. Both constructors pass layout and field data to the base class and store
 * the value in the inherited _value field. Only the constructor that takes field information sets
 * the format.
 */
using System;
using System.Windows;

using LorroRix.ObjectData;
using LorroRix.StaticData;
using FontStretch = System.Windows.FontStretch;
using FontStyle = System.Windows.FontStyle;
using FontWeight = System.Windows.FontWeight;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
    public class DisplayTimespanItem : DisplayCustomFieldWithValueBase<TimeSpan?>
    {
        
        private string _displayFormat;

        public string DisplayFormat
        {
            get => _displayFormat;
            set => _displayFormat = value;
        }

        public DisplayTimespanItem(DisplayFieldInformation di, long customValueId, string displayFormat, TimeSpan? value) : base(di, customValueId)
        {
            _value = value;
            // A null or empty format falls back to mm\:ss\.fff, where the backslashes escape the
            // separators; 1 minute 5.25 seconds then shows as 01:05.250.
            _displayFormat = string.IsNullOrEmpty(displayFormat) ? @"mm\:ss\.fff" : displayFormat;
        }

        public DisplayTimespanItem(Guid id, int locationX, int locationY, int width, int height, string backColorArgb, string foreColorArgb, string fontFamilyName, double fontSize, FontStyle fontStyle, FontStretch fontStretch, FontWeight fontWeight, int zOrder, int tabOrder, ViewItemType viewItemType, long customFieldId, long customValueId, TimeSpan? value) :
            base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder, viewItemType, customFieldId, customValueId)
        {
            // This constructor leaves DisplayFormat null, so callers that need a format must set
            // the property.
            _value = value;
        }
    }
}
