using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.PropertyGrid;

using System;

namespace Atom.Mvp.Wpf.Controls;

public class PropertyDefinitionEx : PropertyDefinition
{
    public PropertyDefinitionEx()
    {
        // Matching on Enum in extended mode applies this definition to every property of an enum
        // type.
        Type = typeof(Enum);
        TypeMatchMode = TypeMatchMode.Extended;
    }

    protected override void MergeDefaultProperties(RowData data)
    {
        // Set before the base merge, which copies the settings to this row; set after, they would
        // reach the next row instead.
        if (data.ValueType.IsEnum)
        {
            ComboBoxEditSettings editSettings = new ComboBoxEditSettings
            {
                ItemsSource = EnumHelper.GetEnumSource(data.ValueType)
            };
            EditSettings = editSettings;
        }
        base.MergeDefaultProperties(data);
    }
}
