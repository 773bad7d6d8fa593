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
        base.MergeDefaultProperties(data);
        // Runs after the base merge so the combo box of enum values replaces the default editor.
        if (data.ValueType.IsEnum)
        {
            ComboBoxEditSettings editSettings = new ComboBoxEditSettings
            {
                ItemsSource = EnumHelper.GetEnumSource(data.ValueType)
            };
            EditSettings = editSettings;
        }
    }
}
