/*
 * A display item that holds a single-line string value for a custom field. Both constructors pass
 * layout and field data to the base class, then store the text in the inherited _value field. The
 * first takes field information; the second takes explicit position, size, colours, font, ordering
 * and ids.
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
    public class DisplaySingleLineTextItem : DisplayCustomFieldWithValueBase<string>
    {
        /// <summary>
        /// The text is stored as given, including null or empty.
        /// </summary>
        public DisplaySingleLineTextItem(DisplayFieldInformation di, long customValueId, string value) : base(di, customValueId) => _value = value;

        public DisplaySingleLineTextItem(Guid id, int locationX, int locationY, int width, int height, string backColorArgb, string foreColorArgb, string fontFamilyName, double fontSize, FontStyle fontStyle, FontStretch fontStretch, FontWeight fontWeight, int zOrder, int tabOrder, ViewItemType viewItemType, long customFieldId, long customValueId, string value) :
            base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder, viewItemType, customFieldId, customValueId)
        {
            _value = value;
        }
    }
}
