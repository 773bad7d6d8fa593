/*
 * Base view-model for any element placed on a display: it holds position, size, colours, font,
 * stacking order and tab order, and exposes each as a property that reports changes through
 * OnPropertyChanged. The description constructor converts the application's font enums with
 * DisplayItemHelper and hands all values to the explicit constructor, where the two colour strings
 * become brushes. Most setters skip notification when the new value equals the current one. ZOrder
 * and TabOrder instead ignore negative values.
 */
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayItemBase : ViewModelBase
  {
    private Guid _id;
    private int _locationX;
    private int _locationY;
    private int _width;
    private int _height;
    /// <summary>
    /// Both brushes are null when the source string is null, empty or not parseable by
    /// ColorConverter, because ConvertStringToBrush returns null in those cases instead of
    /// throwing.
    /// </summary>
    private Brush? _backColorArgb;
    private Brush? _foreColorArgb;
    private string? _fontFamilyName;
    private double _fontSize;
    private FontStyle _fontStyle;
    private FontStretch _fontStretch;
    private FontWeight _fontWeight;
    private int _zOrder;
    private int _tabOrder;

    /// <summary>
    /// Font values outside the known members fall back: style and weight to Normal, stretch to
    /// Condensed.
    /// </summary>
    public DisplayItemBase(DisplayItemInformation di)
      : this(di.Id, di.LocationX, di.LocationY, di.Width, di.Height, di.BackColorArgb, di.ForeColorArgb, di.FontFamilyName, di.FontSize,
          DisplayItemHelper.ToWindowsFontStyle(di.FontStyle), DisplayItemHelper.ToWindowsFontStretch(di.FontStretch),
          DisplayItemHelper.ToWindowsFontWeight(di.FontWeight), di.ZOrder, di.TabOrder)
    {
    }

    public DisplayItemBase(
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
      int tabOrder)
    {
      _id = id;
      _locationX = locationX;
      _locationY = locationY;
      _width = width;
      _height = height;
      // Conversion happens once here; later changes go through the Brush-typed properties, so the
      // ARGB strings themselves are not kept.
      _backColorArgb = DisplayItemHelper.ConvertStringToBrush(backColorArgb);
      _foreColorArgb = DisplayItemHelper.ConvertStringToBrush(foreColorArgb);
      _fontFamilyName = fontFamilyName;
      _fontSize = fontSize;
      _fontStyle = fontStyle;
      _fontStretch = fontStretch;
      _fontWeight = fontWeight;
      // Stored without the non-negative check the ZOrder and TabOrder setters apply, so a negative
      // value from the caller is kept as given.
      _zOrder = zOrder;
      _tabOrder = tabOrder;
    }

    #region properties

    public Guid Id
    {
      get => _id;
      set
      {
        if (_id != value)
        {
          _id = value;
          OnPropertyChanged(nameof(Id));
        }
      }
    }
    public int LocationX
    {
      get => _locationX;
      set
      {
        if (_locationX != value)
        {
          _locationX = value;
          OnPropertyChanged(nameof(LocationX));
        }
      }
    }
    public int LocationY
    {
      get => _locationY;
      set
      {
        if (_locationY != value)
        {
          _locationY = value;
          OnPropertyChanged(nameof(LocationY));
        }
      }
    }
    public int Width
    {
      get => _width;
      set
      {
        if (_width != value)
        {
          _width = value;
          OnPropertyChanged(nameof(Width));
        }
      }
    }
    public int Height
    {
      get => _height;
      set
      {
        if (_height != value)
        {
          _height = value;
          OnPropertyChanged(nameof(Height));
        }
      }
    }
    /// <summary>
    /// Despite the name it holds the converted brush, not the ARGB text; assigning null is allowed
    /// and is reported like any other change.
    /// </summary>
    public Brush? BackColorArgb
    {
      get => _backColorArgb;
      set
      {
        if (_backColorArgb != value)
        {
          _backColorArgb = value;
          OnPropertyChanged(nameof(BackColorArgb));
        }
      }
    }
    public Brush? ForeColorArgb
    {
      get => _foreColorArgb;
      set
      {
        if (_foreColorArgb != value)
        {
          _foreColorArgb = value;
          OnPropertyChanged(nameof(ForeColorArgb));
        }
      }
    }
    public string? FontFamilyName
    {
      get => _fontFamilyName;
      set
      {
        if (_fontFamilyName != value)
        {
          _fontFamilyName = value;
          OnPropertyChanged(nameof(FontFamilyName));
        }
      }
    }
    /// <summary>
    /// Browsable(false) hides this property from property grids that honour the attribute; it has
    /// no effect on data binding.
    /// </summary>
    [Browsable(false)]
    public double FontSize
    {
      get => _fontSize;
      set
      {
        if (_fontSize != value)
        {
          _fontSize = value;
          OnPropertyChanged(nameof(FontSize));
        }
      }
    }
    public FontStyle FontStyle
    {
      get => _fontStyle;
      set
      {
        if (_fontStyle != value)
        {
          _fontStyle = value;
          OnPropertyChanged(nameof(FontStyle));
        }
      }
    }
    public FontStretch FontStretch
    {
      get => _fontStretch;
      set
      {
        if (_fontStretch != value)
        {
          _fontStretch = value;
          OnPropertyChanged(nameof(FontStretch));
        }
      }
    }
    public FontWeight FontWeight
    {
      get => _fontWeight;
      set
      {
        if (_fontWeight != value)
        {
          _fontWeight = value;
          OnPropertyChanged(nameof(FontWeight));
        }
      }
    }
    public int ZOrder
    {
      get => _zOrder;
      set
      {
        // Negative values are dropped silently with no notification, so setting -1 leaves the old
        // order in place. Any value of 0 or more is stored and reported, even if unchanged.
        if (value >= 0)
        {
          _zOrder = value;
          OnPropertyChanged(nameof(ZOrder));
        }
      }
    }
    public int TabOrder
    {
      get => _tabOrder;
      set
      {
        // Same rule as ZOrder: a negative tab order is ignored, and 0 or more always notifies.
        if (value >= 0)
        {
          _tabOrder = value;
          OnPropertyChanged(nameof(TabOrder));
        }
      }
    }

    #endregion

  }
}
