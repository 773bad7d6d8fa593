/*
 * Adds three things to a positioned, styled display item: the identifier of its custom field, the
 * identifier of its stored value, and the view item type. The description constructor converts the
 * description's font enums to their WPF types with DisplayItemHelper and forwards everything to
 * the explicit constructor. That constructor passes layout and style to DisplayItemBase and keeps
 * the three extra values.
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
  public class DisplayCustomFieldBase : DisplayItemBase
  {
    #region fields

    private long _customFieldId;
    private long _customValueId;
    private ViewItemType _viewItemType;

    #endregion

    public DisplayCustomFieldBase(DisplayFieldInformation di, long customValueId)
      : this(di.Id, di.LocationX, di.LocationY, di.Width, di.Height, di.BackColorArgb, di.ForeColorArgb, di.FontFamilyName, di.FontSize,
          DisplayItemHelper.ToWindowsFontStyle(di.FontStyle), DisplayItemHelper.ToWindowsFontStretch(di.FontStretch),
          DisplayItemHelper.ToWindowsFontWeight(di.FontWeight), di.ZOrder, di.TabOrder, di.ViewItemType, di.CustomFieldId, customValueId)
    {
    }

    public DisplayCustomFieldBase(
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
      : base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder)
    {
      _customFieldId = customFieldId;
      _customValueId = customValueId;
      _viewItemType = viewItemType;
    }

    #region properties

    public long CustomFieldId => _customFieldId;
    /// <summary>
    /// Unlike CustomFieldId and ViewItemType, which are fixed after construction, this can be
    /// reassigned. The setter reports every assignment through OnPropertyChanged, even when the id
    /// is unchanged.
    /// </summary>
    public long CustomValueId
    {
      get => _customValueId;
      set
      {
        _customValueId = value;
        OnPropertyChanged(nameof(CustomValueId));
      }
    }
    public ViewItemType ViewItemType => _viewItemType;

    #endregion

  }
}
