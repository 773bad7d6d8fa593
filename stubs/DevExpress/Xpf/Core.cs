// Stand-in for the third-party WPF controls (core, MVVM and image parts): plain types that let the
// views compile and run; no rendering, no theming.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/core", "DevExpress.Xpf.Core")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/gauges", "DevExpress.Xpf.Gauges")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/pdf", "DevExpress.Xpf.PdfViewer")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/layoutcontrol", "DevExpress.Xpf.LayoutControl")]

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window { }
    public class SimpleButton : Button { }
    public class DXTabControl : TabControl { }
    public class DXTabItem : TabItem { }

    public class Theme
    {
        public Theme(string name) { }
        public string AssemblyName { get; set; }
        /// <summary>
        /// Registering a theme and setting ApplicationThemeName change nothing here, whereas the
        /// library applies the named theme to its controls.
        /// </summary>
        public static void RegisterTheme(Theme theme) { }
    }

    public static class ApplicationThemeHelper
    {
        public static string ApplicationThemeName { get; set; }
    }

    public enum InputBlockMode { None, Owner, Window, WindowContent }

    /// <summary>The splash screen shows nothing in this stand-in.</summary>
    public class SplashScreenManager
    {
        public static SplashScreenManager Create(Func<Window> createWindow, DevExpress.Mvvm.DXSplashScreenViewModel model) => new();
        /// <summary>
        /// Show does nothing, so no splash window appears, unlike the library, which displays one
        /// bound to the given view model.
        /// </summary>
        public void Show(Window owner, WindowStartupLocation startupLocation, bool trackOwnerPosition, InputBlockMode inputBlock, int timeout) { }
        public static void CloseAll(bool useFadeEffect) { }
    }

    /// <summary>Asks through the plain WPF message box and runs the command of the chosen button
    /// (first = Yes/OK, second = No, last = Cancel).</summary>
    public static class ThemedMessageBox
    {
        /// <summary>
        /// Unlike the library's box, which shows one button per command with its caption, captions
        /// are ignored here: one command gives OK, two give Yes/No, and three or more give
        /// Yes/No/Cancel, where Cancel picks the last command.
        /// </summary>
        public static Mvvm.UICommand Show(IEnumerable<Mvvm.UICommand> commands, Window owner, string title, object content, MessageBoxImage image)
        {
            var list = commands.ToList();
            var buttons = list.Count >= 3 ? MessageBoxButton.YesNoCancel : list.Count == 2 ? MessageBoxButton.YesNo : MessageBoxButton.OK;
            string text = (content as TextBlock)?.Text ?? content?.ToString();
            var r = owner != null ? MessageBox.Show(owner, text, title, buttons, image) : MessageBox.Show(text, title, buttons, image);
            var cmd = list.ElementAtOrDefault(r is MessageBoxResult.Yes or MessageBoxResult.OK ? 0 : r == MessageBoxResult.No ? 1 : list.Count - 1);
            cmd?.Command?.Execute(cmd.Id);
            return cmd;
        }
    }

    public class SvgImageSourceExtension : MarkupExtension
    {
        public Uri Uri { get; set; }
        public bool AutoSize { get; set; }
        /// <summary>
        /// Gives null here, where the library gives the SVG as an image source.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    public class DXImageExtension : MarkupExtension
    {
        public string Image { get; set; }
        /// <summary>
        /// Gives null, unlike the library, which looks up the named built-in image.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    public class RecordDragDropData
    {
        public object[] Records { get; set; }
    }

    public static class EnumHelper
    {
        public static IEnumerable GetEnumSource(Type enumType) => Enum.GetValues(enumType);
    }
}

namespace DevExpress.Xpf.Core.Native
{
    public static class LayoutHelper
    {
        /// <summary>The element itself or its nearest visual/logical ancestor of type T.</summary>
        public static T FindLayoutOrVisualParentObject<T>(DependencyObject child, bool useLogicalTree = false) where T : class
        {
            for (var d = child; d != null; d = (d is Visual or Visual3D ? VisualTreeHelper.GetParent(d) : null) ?? LogicalTreeHelper.GetParent(d))
                if (d is T t) return t;
            return null;
        }

        public static FrameworkElement FindElementByName(FrameworkElement root, string name) => root?.FindName(name) as FrameworkElement;
    }

    public static class WpfSvgRenderer
    {
        /// <summary>
        /// Renders nothing and returns null, unlike the library's renderer.
        /// </summary>
        public static ImageSource CreateImageSource(DevExpress.Utils.Svg.SvgImage image, object scale, object palette, object state, object size, bool autoSize) => null;
    }
}

namespace DevExpress.Xpf.Core.Serialization
{
    public class LayoutUpgradeEventArgs : EventArgs
    {
        public string PreviousVersion { get; set; }
    }

    public delegate void LayoutUpgradeEventHandler(object sender, LayoutUpgradeEventArgs e);

    /// <summary>Layout versions and upgrade handlers of controls; the stand-in restores no layout, so handlers are only kept.</summary>
    public static class DXSerializer
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<DependencyObject, List<LayoutUpgradeEventHandler>> Handlers = new();
        public static readonly DependencyProperty LayoutVersionProperty = DependencyProperty.RegisterAttached("LayoutVersion", typeof(string), typeof(DXSerializer));

        public static void AddLayoutUpgradeHandler(DependencyObject d, LayoutUpgradeEventHandler handler) => Handlers.GetOrCreateValue(d).Add(handler);
        public static void RemoveLayoutUpgradeHandler(DependencyObject d, LayoutUpgradeEventHandler handler) => Handlers.GetOrCreateValue(d).Remove(handler);
        public static void SetLayoutVersion(DependencyObject d, string version) => d.SetValue(LayoutVersionProperty, version);
    }
}

namespace DevExpress.Xpf.Gauges
{
    public class DigitalGaugeControl : Control { }
}

namespace DevExpress.Xpf.PdfViewer
{
    public class PdfViewerControl : Control
    {
        /// <summary>
        /// Opens nothing; the library control loads and shows the PDF at the path.
        /// </summary>
        public void OpenDocument(string path) { }
    }
}

namespace DevExpress.Xpf.LayoutControl
{
    public class GroupBox : System.Windows.Controls.GroupBox { }
}

namespace DevExpress.Xpf.Data
{
    public struct RowHandle
    {
        public RowHandle(int value) { Value = value; }
        public int Value { get; }
    }
}

namespace DevExpress.Mvvm
{
    public class UICommand
    {
        public object Id { get; set; }
        public object Caption { get; set; }
        public ICommand Command { get; set; }
        public bool AllowCloseWindow { get; set; }
        public bool IsCancel { get; set; }
    }

    public class DXSplashScreenViewModel
    {
        public string Copyright { get; set; }
        public bool IsIndeterminate { get; set; }
        public string Status { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public Uri Logo { get; set; }
    }
}

namespace DevExpress.Mvvm.Native
{
    /// <summary>Supplies the entries and instances a collection editor offers for "new item".</summary>
    public interface IInstanceInitializer
    {
        IEnumerable<TypeInfo> Types { get; }
        object CreateInstance(TypeInfo type);
    }

    public class TypeInfo
    {
        public TypeInfo(Type type, string name) { Type = type; Name = name; }
        public Type Type { get; }
        public string Name { get; }
    }
}

namespace DevExpress.Images
{
    public class ImageResourceCache
    {
        public static ImageResourceCache Default { get; } = new();
        /// <summary>
        /// Null here, where the library returns the built-in SVG image with that id.
        /// </summary>
        public DevExpress.Utils.Svg.SvgImage GetSvgImageById(string id) => null;
    }
}

namespace DevExpress.Xpf.Dialogs
{
    using Microsoft.Win32;

    public enum OpenFileDialogMode { Files, ChooseFile, ChooseDirectory }

    /// <summary>File dialogs: the choice is made through the plain WPF dialogs.</summary>
    public abstract class DXFileDialog : CommonDialog, IDisposable
    {
        public bool AddExtension { get; set; } = true;
        public bool CheckFileExists { get; set; }
        public bool DereferenceLinks { get; set; } = true;
        public bool RestoreDirectory { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public string DefaultExt { get; set; }
        public string InitialDirectory { get; set; }
        public string Filter { get; set; }
        public int FilterIndex { get; set; } = 1;
        public override void Reset() => FileName = null;
        public void Dispose() { }

        protected virtual bool ChoosesFolder => false;

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            if (ChoosesFolder)
            {
                var f = new OpenFolderDialog { Title = Title, InitialDirectory = InitialDirectory };
                if (f.ShowDialog() != true) return false;
                FileName = f.FolderName;
                return true;
            }
            // Only FileName is copied back, so with Multiselect just the first chosen file reaches
            // the caller; the library's open dialog also exposes all chosen names.
            FileDialog d = this is DXSaveFileDialog ? new SaveFileDialog() : new OpenFileDialog { Multiselect = ((DXOpenFileDialog)this).Multiselect };
            d.AddExtension = AddExtension; d.CheckFileExists = CheckFileExists; d.DereferenceLinks = DereferenceLinks;
            d.RestoreDirectory = RestoreDirectory; d.Title = Title; d.FileName = FileName; d.DefaultExt = DefaultExt;
            d.InitialDirectory = InitialDirectory; d.Filter = Filter; d.FilterIndex = FilterIndex;
            if (d.ShowDialog() != true) return false;
            FileName = d.FileName;
            return true;
        }
    }

    public class DXOpenFileDialog : DXFileDialog
    {
        public bool Multiselect { get; set; }
        public OpenFileDialogMode OpenFileDialogMode { get; set; }
        protected override bool ChoosesFolder => OpenFileDialogMode == OpenFileDialogMode.ChooseDirectory;
    }

    public class DXSaveFileDialog : DXFileDialog { }

    public class DXFolderBrowserDialog : DXFileDialog
    {
        public string SelectedPath => FileName;
        protected override bool ChoosesFolder => true;
    }
}
