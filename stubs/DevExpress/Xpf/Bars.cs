// Stand-in for the third-party WPF toolbar and ribbon items: the items hold their state and raise
// their events when set from code; nothing is drawn.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/bars", "DevExpress.Xpf.Bars")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/ribbon", "DevExpress.Xpf.Ribbon")]

namespace DevExpress.Xpf.Bars
{
    public class ItemClickEventArgs : EventArgs { }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemLink { }

    public class BarEditItemLink : BarItemLink
    {
        public BaseEdit Editor { get; set; }
    }

    public class BarItem : FrameworkContentElement
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(BarItem));

        public object Content { get; set; }
        public System.Windows.Input.ICommand Command { get => (System.Windows.Input.ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public ObservableCollection<BarItemLink> Links { get; } = new();
        public event ItemClickEventHandler ItemClick;
    }

    public class BarButtonItem : BarItem { }

    public class BarCheckItem : BarItem
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool?), typeof(BarCheckItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BarCheckItem)d).CheckedChanged?.Invoke(d, new ItemClickEventArgs())));

        /// <summary>Setting a different value raises CheckedChanged.</summary>
        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public event ItemClickEventHandler CheckedChanged;
    }

    /// <summary>Holds one link (its editor is not created here); setting EditValue raises EditValueChanged.</summary>
    public class BarEditItem : BarItem
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BarEditItem),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BarEditItem)d).RaiseEditValueChanged()));

        public BarEditItem() { Links.Add(new BarEditItemLink()); }

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public BaseEditSettings EditSettings { get; set; }
        public DataTemplate EditTemplate { get; set; }
        public event RoutedEventHandler EditValueChanged;
        protected void RaiseEditValueChanged() => EditValueChanged?.Invoke(this, new RoutedEventArgs());
    }

    /// <summary>Keeps its items as logical children so they get the data context and Loaded.</summary>
    [ContentProperty(nameof(Items))]
    public class ToolBarControl : Control
    {
        public ToolBarControl() { Items.CollectionChanged += (s, e) => { foreach (var i in e.NewItems ?? Array.Empty<object>()) AddLogicalChild(i); }; }
        public ObservableCollection<object> Items { get; } = new();
        protected override IEnumerator LogicalChildren => Items.GetEnumerator();
    }

    [ContentProperty(nameof(Element))]
    public class InsertAction
    {
        public string ContainerName { get; set; }
        public object Element { get; set; }
    }
}

namespace DevExpress.Xpf.Ribbon
{
    [ContentProperty(nameof(Items))]
    public class RibbonPageGroup : FrameworkContentElement
    {
        public string Caption { get; set; }
        public ObservableCollection<object> Items { get; } = new();
    }
}
