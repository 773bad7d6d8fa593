/*
 * Holds a nullable double value for a numeric custom field, together with its limits and the
 * format string it is displayed with.
 */
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System;
using System.Windows;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayNumericItem : DisplayCustomFieldWithValueBase<double?>
  {
    /// <summary>
    /// Caps both limits: the constructor clamps them to the range from minus to plus this value.
    /// </summary>
    private const double AllowedMaxValue = 10000000000000000;

    #region fields

    private double _minValue;
    private double _maxValue;
    private string _displayFormat;

    #endregion

    public DisplayNumericItem(DisplayFieldInformation di, long customValueId, string displayFormat, double? value)
      : base(di, customValueId)
    {
      _value = value;
      // Example: a MaxValue of 5e20 becomes 1e16 and a MinValue of -3 stays -3, while a missing
      // limit takes 1e16 or -1e16. The setters below apply no such cap.
      _maxValue = di.MaxValue != null ? Math.Min(di.MaxValue.Value, AllowedMaxValue) : AllowedMaxValue;
      _minValue = di.MinValue != null ? Math.Max(di.MinValue.Value, -AllowedMaxValue) : -AllowedMaxValue;
      _displayFormat = displayFormat;
    }

    #region properties

    public double MinValue
    {
      get => _minValue;
      set
      {
        _minValue = value;
        OnPropertyChanged(nameof(MinValue));
      }
    }

    public double MaxValue
    {
      get => _maxValue;
      set
      {
        _maxValue = value;
        OnPropertyChanged(nameof(MaxValue));
      }
    }

    public string DisplayFormat
    {
      get => _displayFormat;
      set
      {
        _displayFormat = value;
        OnPropertyChanged(nameof(DisplayFormat));
      }
    }

    #endregion

  }
}
