/*
 * Shows fixed text on a display. The description constructor converts the label description's font
 * enums with DisplayItemHelper and chains to the explicit constructor, which passes layout and
 * style to DisplayItemBase and keeps the text. It carries no custom field id, so the text comes
 * only from the caller and changes only through Value.
 */
using LorroRix.ObjectData;
using System;
using System.Windows;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayLabelItem : DisplayItemBase
  {
    #region fields

    private string _value;

    #endregion

    public DisplayLabelItem(DisplayLabelInformation di, string value)
      : this(di.Id, di.LocationX, di.LocationY, di.Width, di.Height, di.BackColorArgb, di.ForeColorArgb, di.FontFamilyName, di.FontSize,
          DisplayItemHelper.ToWindowsFontStyle(di.FontStyle), DisplayItemHelper.ToWindowsFontStretch(di.FontStretch),
          DisplayItemHelper.ToWindowsFontWeight(di.FontWeight), di.ZOrder, di.TabOrder, value)
    {
    }

    public DisplayLabelItem(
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
      string value)
      : base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder)
    {
      _value = value;
    }

    #region properties

    public string Value
    {
      get => _value;
      // Reports every assignment, even of the same text.
      set
      {
        _value = value;
        OnPropertyChanged(nameof(Value));
      }
    }

    #endregion

  }
}
