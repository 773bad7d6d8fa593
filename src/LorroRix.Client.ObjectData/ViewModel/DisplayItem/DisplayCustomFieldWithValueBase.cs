/*
 * Generic base that gives a custom field item a typed Value, such as a string or a nullable
 * double. Both constructors only forward to DisplayCustomFieldBase and leave _value at the default
 * of T. The derived item constructors assign _value directly afterwards, so the starting value
 * raises no change notification.
 */
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Windows;
using FontStretch = System.Windows.FontStretch;
using FontStyle = System.Windows.FontStyle;
using FontWeight = System.Windows.FontWeight;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayCustomFieldWithValueBase<T> : DisplayCustomFieldBase
  {
    #region fields

    /// <summary>
    /// Protected so derived constructors can set the starting value without going through the
    /// notifying setter.
    /// </summary>
    protected T _value;

    #endregion

    public DisplayCustomFieldWithValueBase(DisplayFieldInformation di, long customValueId)
      : base(di.Id, di.LocationX, di.LocationY, di.Width, di.Height, di.BackColorArgb, di.ForeColorArgb, di.FontFamilyName, di.FontSize,
          DisplayItemHelper.ToWindowsFontStyle(di.FontStyle), DisplayItemHelper.ToWindowsFontStretch(di.FontStretch),
          DisplayItemHelper.ToWindowsFontWeight(di.FontWeight), di.ZOrder, di.TabOrder, di.ViewItemType, di.CustomFieldId, customValueId)
    {
    }

    public DisplayCustomFieldWithValueBase(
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
      long customValueId)
      : base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder, viewItemType, customFieldId, customValueId)
    {
    }

    #region properties

    public T Value
    {
      get => _value;
      // Notifies on every assignment, including when the new value equals the old one, unlike the
      // equality-checked setters of DisplayItemBase.
      set
      {
        _value = value;
        OnPropertyChanged(nameof(Value));
      }
    }

    #endregion

  }
}
