/*
 * Holds a nullable double value for a custom field, with limits read from the field description. A
 * missing limit becomes double.MaxValue or double.MinValue, the most negative double. Value is not
 * checked against the limits here, and the limit setters notify on every assignment.
 */
using Atom.Mvp.Wpf;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System.Windows;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayLinearModelItem : DisplayCustomFieldWithValueBase<double?>
  {
    #region fields

    private double _minValue;
    private double _maxValue;

    #endregion

    public DisplayLinearModelItem(DisplayFieldInformation di, long customValueId, double? value)
      : base(di, customValueId)
    {
      _value = value;
      _maxValue = di.MaxValue != null ? di.MaxValue.Value : double.MaxValue;
      _minValue = di.MinValue != null ? di.MinValue.Value : double.MinValue;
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

    #endregion

  }
}
