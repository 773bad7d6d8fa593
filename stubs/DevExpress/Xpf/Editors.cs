// Stand-in for the third-party WPF editor controls: plain controls holding the edited value and
// raising the value events; no templates (except the list box's items in a scroll viewer), no
// masks applied.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Editors.Settings;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/editors", "DevExpress.Xpf.Editors.Settings")]

namespace DevExpress.Xpf.Editors
{
    public class EditValueChangedEventArgs : RoutedEventArgs
    {
        public EditValueChangedEventArgs(object newValue) { NewValue = newValue; }
        public object NewValue { get; }
    }

    public class EditValueChangingEventArgs : EditValueChangedEventArgs
    {
        public EditValueChangingEventArgs(object newValue) : base(newValue) { }
    }

    public delegate void EditValueChangedEventHandler(object sender, EditValueChangedEventArgs e);
    public delegate void EditValueChangingEventHandler(object sender, EditValueChangingEventArgs e);

    /// <summary>Base of the editors: EditValue raises EditValueChanging then EditValueChanged.</summary>
    public class BaseEdit : Control
    {
        public static readonly DependencyProperty EditValueProperty = DependencyProperty.Register(nameof(EditValue), typeof(object), typeof(BaseEdit),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((BaseEdit)d).OnEditValueChanged(e.NewValue)));

        public object EditValue { get => GetValue(EditValueProperty); set => SetValue(EditValueProperty, value); }
        public bool IsReadOnly { get; set; }
        public bool HasValidationError { get; protected set; }
        /// <summary>
        /// Null here; the library returns the inner element that does the editing.
        /// </summary>
        public FrameworkElement EditCore => null;
        public event EditValueChangedEventHandler EditValueChanged;
        public event EditValueChangingEventHandler EditValueChanging;
        /// <summary>
        /// Nothing in these editors sets HasValidationError, so this returns true, unlike the
        /// library, which runs the editor's validation.
        /// </summary>
        public bool DoValidate() => !HasValidationError;

        void OnEditValueChanged(object newValue)
        {
            // Both events are raised from the property-changed callback, after the new value is
            // stored, so a Changing handler cannot stop the change as it can in the library.
            EditValueChanging?.Invoke(this, new EditValueChangingEventArgs(newValue));
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(newValue));
        }
    }

    public enum MaskType { None, Simple, Regular, RegEx, Numeric, DateTime, DateTimeAdvancingCaret, TimeSpan, TimeSpanAdvancingCaret }

    public class TextEdit : BaseEdit
    {
        public string Text { get => EditValue?.ToString(); set => EditValue = value; }
        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
        public bool MaskUseAsDisplayFormat { get; set; }
        public int CaretIndex { get; set; }
    }

    public class ButtonEdit : TextEdit
    {
        /// <summary>
        /// Never raised here; the library raises it when the default button is clicked.
        /// </summary>
        public event RoutedEventHandler DefaultButtonClick;
    }

    public class SpinEdit : ButtonEdit { }

    public class ProcessNewValueEventArgs : RoutedEventArgs
    {
        public string DisplayText { get; set; }
    }

    public delegate void ProcessNewValueEventHandler(DependencyObject sender, ProcessNewValueEventArgs e);

    public class ComboBoxEdit : ButtonEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEdit));
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool IsTextEditable { get; set; } = true;
        public bool IsPopupOpen { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        /// <summary>With CheckedComboBoxStyleSettings the EditValue is a List&lt;object&gt; of the checked items' values.</summary>
        public BaseEditStyleSettings StyleSettings { get; set; }
        public ICommand OpenPopupCommand { get; }
        /// <summary>
        /// Never raised here; the library raises it when typed text matches no item.
        /// </summary>
        public event ProcessNewValueEventHandler ProcessNewValue;

        public ComboBoxEdit() { OpenPopupCommand = new PopupCommand(this); }

        sealed class PopupCommand(ComboBoxEdit edit) : ICommand
        {
            public event EventHandler CanExecuteChanged { add { } remove { } }
            public bool CanExecute(object parameter) => true;
            public void Execute(object parameter) => edit.IsPopupOpen = true;
        }
    }

    public class BaseEditStyleSettings : DependencyObject { }
    public class CheckedComboBoxStyleSettings : BaseEditStyleSettings { }

    /// <summary>Draws its items, each through ItemTemplate, in a ScrollViewer; no selection.</summary>
    public class ListBoxEdit : BaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ListBoxEdit));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(nameof(ItemTemplate), typeof(DataTemplate), typeof(ListBoxEdit));
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public SelectionMode SelectionMode { get; set; }

        public ListBoxEdit() { Template = ItemsTemplate; }

        static readonly ControlTemplate ItemsTemplate = CreateItemsTemplate();

        static ControlTemplate CreateItemsTemplate()
        {
            var items = new FrameworkElementFactory(typeof(ItemsControl));
            items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ItemsSource)) { RelativeSource = RelativeSource.TemplatedParent });
            items.SetBinding(ItemsControl.ItemTemplateProperty, new Binding(nameof(ItemTemplate)) { RelativeSource = RelativeSource.TemplatedParent });
            var scroll = new FrameworkElementFactory(typeof(ScrollViewer));
            scroll.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            scroll.AppendChild(items);
            return new ControlTemplate(typeof(ListBoxEdit)) { VisualTree = scroll };
        }
    }

    public class CheckEdit : BaseEdit
    {
        public bool? IsChecked { get => EditValue as bool?; set => EditValue = value; }
        public object Content { get; set; }
    }

    public class ToggleSwitchEdit : CheckEdit { }

    public class TrackBarEdit : BaseEdit { }

    public class HyperlinkEditRequestNavigationEventArgs : RoutedEventArgs { }
    public delegate void HyperlinkEditRequestNavigationEventHandler(object sender, HyperlinkEditRequestNavigationEventArgs e);

    public class HyperlinkEdit : BaseEdit
    {
        public string NavigationUrl { get; set; }
        /// <summary>
        /// Never raised here, so clicking does not navigate to NavigationUrl as it does in the
        /// library.
        /// </summary>
        public event HyperlinkEditRequestNavigationEventHandler RequestNavigation;
    }

    /// <summary>The pop-up content; uses the plain WPF pop-up.</summary>
    public class FlyoutControl : Popup { }

    public class SearchControl : Control { }
}

namespace DevExpress.Xpf.Editors.Settings
{
    public class BaseEditSettings : DependencyObject { }
    public class ButtonEditSettings : BaseEditSettings { }

    public class ComboBoxEditSettings : ButtonEditSettings
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(ComboBoxEditSettings));
        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool IsTextEditable { get; set; } = true;
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        /// <summary>With CheckedComboBoxStyleSettings the item's EditValue is a List&lt;object&gt; of the checked items' values.</summary>
        public DevExpress.Xpf.Editors.BaseEditStyleSettings StyleSettings { get; set; }
    }

    public class CheckEditSettings : BaseEditSettings { }

    public class SpinEditSettings : ButtonEditSettings
    {
        public string Mask { get; set; }
        public bool IsFloatValue { get; set; }
        public decimal Increment { get; set; } = 1;
        public decimal? MinValue { get; set; }
        public decimal? MaxValue { get; set; }
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    public static class BrushHelper
    {
        /// <summary>The brush itself when solid; otherwise a solid brush of its first gradient colour.</summary>
        public static SolidColorBrush ToSolidColorBrush(this Brush brush) => brush as SolidColorBrush
            ?? new SolidColorBrush((brush as GradientBrush)?.GradientStops.FirstOrDefault()?.Color ?? Colors.Transparent);
    }
}
