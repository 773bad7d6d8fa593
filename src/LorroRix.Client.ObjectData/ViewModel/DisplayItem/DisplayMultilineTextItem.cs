/*
 * Holds the string value of a custom field shown as multi-line text, and adds no state of its own.
 * Both constructors forward layout, style and field ids to DisplayCustomFieldWithValueBase and
 * then set the inherited _value directly, so no change notification is raised for the starting
 * text. Later edits go through the inherited Value setter.
 */
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Windows;
using FontStretch = System.Windows.FontStretch;
using FontStyle = System.Windows.FontStyle;
using FontWeight = System.Windows.FontWeight;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayMultilineTextItem : DisplayCustomFieldWithValueBase<string>
  {
    public DisplayMultilineTextItem(DisplayFieldInformation di, long customValueId, string value)
      : base(di, customValueId)
    {
      _value = value;
    }

    public DisplayMultilineTextItem(
      Guid id,
      int locationX,
      int locationY,
      int width,
      int height,
      string backColorArgb,
      string foreColorArgb,
      string fontFamilyName,
      double fontSize,
      FontStyle fontStyle,
      FontStretch fontStretch,
      FontWeight fontWeight,
      int zOrder,
      int tabOrder,
      ViewItemType viewItemType,
      long customFieldId,
      long customValueId,
      string value)
      : base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder, viewItemType, customFieldId, customValueId)
    {
      _value = value;
    }

  }
}
