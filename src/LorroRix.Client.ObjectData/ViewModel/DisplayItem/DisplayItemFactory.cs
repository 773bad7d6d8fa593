using System.Collections.Generic;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel.DisplayItem
{
  /// <summary>
  /// Builds the view item of a custom view element. Field items start without a value (the
  /// values of the shown car are set on them afterwards); an element of another kind gives null.
  /// A combo field lists the given enum values.
  /// </summary>
  public static class DisplayItemFactory
  {
    public static DisplayItemBase CreateViewItem(DisplayItemInformation di, IEnumerable<string> enumValues) => di switch
    {
      DisplayLabelInformation label => new DisplayLabelItem(label, label.LabelText),
      DisplayImageInformation image => new DisplayPictureItem(image, DisplayItemHelper.ConvertByteArrayToImage(image.Image)),
      DisplayFieldInformation field => field.ViewItemType switch
      {
        ViewItemType.StringSingle => new DisplaySingleLineTextItem(field, 0, null),
        ViewItemType.StringMulti => new DisplayMultilineTextItem(field, 0, null),
        ViewItemType.Timespan => new DisplayTimespanItem(field, 0, null, null),
        ViewItemType.Numeric => new DisplayNumericItem(field, 0, null, null),
        ViewItemType.LinearModel => new DisplayLinearModelItem(field, 0, null),
        ViewItemType.CircularModel => new DisplayCircularModelItem(field, 0, null),
        ViewItemType.Combobox => new DisplayComboxItem(field, 0, enumValues, null),
        _ => new DisplayCustomFieldBase(field, 0)
      },
      _ => null
    };
  }
}
