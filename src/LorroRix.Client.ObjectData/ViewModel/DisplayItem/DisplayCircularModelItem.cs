/*
 * Holds a nullable double value for a custom field, together with the lower and upper limits taken
 * from the field description. When the description gives no limit, the item falls back to
 * double.MaxValue and double.MinValue. Both limits can be reassigned later, and every assignment
 * is reported through OnPropertyChanged.
 */
using LorroRix.ObjectData;
using LorroRix.StaticData;
using System.Windows;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  public class DisplayCircularModelItem : DisplayCustomFieldWithValueBase<double?>
  {
    #region fields

    private double _minValue;
    private double _maxValue;

    #endregion

    public DisplayCircularModelItem(DisplayFieldInformation di, long customValueId, double? value)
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
