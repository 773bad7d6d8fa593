/*
 * Shows a bitmap at a position on a display. The description constructor converts the image
 * description's font enums with DisplayItemHelper and chains to the explicit constructor. That
 * constructor passes layout, colours and font to DisplayItemBase and stores the bitmap it
 * receives. Colour and font values are read from the image description just as for text items.
 */
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayPictureItem : DisplayItemBase
  {
    #region fields

    private BitmapImage _value;

    #endregion

    public DisplayPictureItem(DisplayImageInformation di, BitmapImage value)
      : this(di.Id, di.LocationX, di.LocationY, di.Width, di.Height, di.BackColorArgb, di.ForeColorArgb, di.FontFamilyName, di.FontSize,
          DisplayItemHelper.ToWindowsFontStyle(di.FontStyle), DisplayItemHelper.ToWindowsFontStretch(di.FontStretch),
          DisplayItemHelper.ToWindowsFontWeight(di.FontWeight), di.ZOrder, di.TabOrder, value)
    {
    }

    public DisplayPictureItem(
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
      BitmapImage value)
      : base(id, locationX, locationY, width, height, backColorArgb, foreColorArgb, fontFamilyName, fontSize, fontStyle, fontStretch, fontWeight, zOrder, tabOrder)
    {
      _value = value;
    }

    #region properties

    public BitmapImage Value
    {
      get => _value;
      // Every assignment is reported, even of the same bitmap instance, and null is not rejected.
      set
      {
        _value = value;
        OnPropertyChanged(nameof(Value));
      }
    }

    #endregion

  }
}
