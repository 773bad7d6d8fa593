// Stand-in for the third-party WPF property grid: holds the selected object and the property
// definitions; rows are neither built nor drawn.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Editors.Settings;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/propertygrid", "DevExpress.Xpf.PropertyGrid")]

namespace DevExpress.Xpf.PropertyGrid
{
    public enum TypeMatchMode { Direct, Extended }

    public class RowData
    {
        public Type ValueType { get; set; }
    }

    public class PropertyDefinition : FrameworkContentElement
    {
        public string Path { get; set; }
        public Type Type { get; set; }
        public TypeMatchMode TypeMatchMode { get; set; }
        public DataTemplate ContentTemplate { get; set; }
        public BaseEditSettings EditSettings { get; set; }
        protected virtual void MergeDefaultProperties(RowData data) { }
    }

    /// <summary>A collection row; its initializer supplies the new items.</summary>
    public class CollectionDefinition : PropertyDefinition
    {
        public static readonly DependencyProperty NewItemInitializerProperty = DependencyProperty.Register(nameof(NewItemInitializer), typeof(DevExpress.Mvvm.Native.IInstanceInitializer), typeof(CollectionDefinition));

        public DevExpress.Mvvm.Native.IInstanceInitializer NewItemInitializer { get => (DevExpress.Mvvm.Native.IInstanceInitializer)GetValue(NewItemInitializerProperty); set => SetValue(NewItemInitializerProperty, value); }
    }

    public class RowInfo
    {
        public string FullName { get; set; }
    }

    public class CategoryRowInfo : RowInfo { }

    public class PropertyGridSortingEventArgs : EventArgs
    {
        public IEnumerable<RowInfo> SourceCollection { get; set; }
        public IEnumerable<RowInfo> ResultCollection { get; set; }
        public bool Handled { get; set; }
    }

    public class CustomExpandEventArgs : EventArgs
    {
        public bool IsInitializing { get; set; }
        public bool IsExpanded { get; set; }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public object NewValue { get; set; }
    }

    public delegate void PropertyGridSortingEventHandler(object sender, PropertyGridSortingEventArgs e);
    public delegate void CustomExpandEventHandler(object sender, CustomExpandEventArgs e);
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    [ContentProperty(nameof(PropertyDefinitions))]
    public class PropertyGridControl : Control
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(nameof(SelectedObject), typeof(object), typeof(PropertyGridControl));
        public static readonly DependencyProperty SelectedPropertyValueProperty = DependencyProperty.Register(nameof(SelectedPropertyValue), typeof(object), typeof(PropertyGridControl));

        /// <summary>The definitions are logical children, so their bindings get the data context.</summary>
        public PropertyGridControl() { PropertyDefinitions.CollectionChanged += (s, e) => { foreach (var i in e.NewItems ?? Array.Empty<object>()) AddLogicalChild(i); }; }

        public object SelectedObject { get => GetValue(SelectedObjectProperty); set => SetValue(SelectedObjectProperty, value); }
        public static readonly DependencyProperty SelectedPropertyPathProperty = DependencyProperty.Register(nameof(SelectedPropertyPath), typeof(string), typeof(PropertyGridControl));
        public string SelectedPropertyPath { get => (string)GetValue(SelectedPropertyPathProperty); set => SetValue(SelectedPropertyPathProperty, value); }
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(PropertyGridControl));
        public bool ReadOnly { get => (bool)GetValue(ReadOnlyProperty); set => SetValue(ReadOnlyProperty, value); }
        public object SelectedPropertyValue { get => GetValue(SelectedPropertyValueProperty); set => SetValue(SelectedPropertyValueProperty, value); }
        public ObservableCollection<PropertyDefinition> PropertyDefinitions { get; } = new();
        protected override System.Collections.IEnumerator LogicalChildren => PropertyDefinitions.GetEnumerator();
        public event PropertyGridSortingEventHandler Sort;
        public event CustomExpandEventHandler CustomExpand;
        public event CellValueChangedEventHandler CellValueChanged;
        /// <summary>
        /// Opens and closes no in-place editor in this stub, while the library acts on the editor
        /// of the selected row.
        /// </summary>
        public void ShowEditor(bool selectAll) { }
        public void CloseEditor() { }
    }
}
