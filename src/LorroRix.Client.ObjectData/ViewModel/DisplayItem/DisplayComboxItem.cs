/*
 * Holds a string value for a custom field plus the list of choices offered for it. The first
 * constructor takes position, colours and fonts from the field description and stores the choices.
 * The second takes each setting as a separate argument and sets only the value.
 */
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Windows;
using FontStretch = System.Windows.FontStretch;
using FontStyle = System.Windows.FontStyle;
using FontWeight = System.Windows.FontWeight;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayComboxItem : DisplayCustomFieldWithValueBase<string>
  {
    #region fields

    private IEnumerable<string> _enumValues;

    #endregion

    public DisplayComboxItem(DisplayFieldInformation di, long customValueId, IEnumerable<string> enumValues, string value)
      : base(di, customValueId)
    {
      _value = value;
      _enumValues = enumValues;
    }

    public DisplayComboxItem(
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

    #region properties

    /// <summary>
    /// Read-only; it stays null for items built with the long constructor, since only the
    /// description constructor assigns the list, and it is stored as passed without being
    /// enumerated.
    /// </summary>
    public IEnumerable<string> EnumValues => _enumValues;

    #endregion

  }
}
