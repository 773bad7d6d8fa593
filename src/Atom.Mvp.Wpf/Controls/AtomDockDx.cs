using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Atom.Core.EventArguments;
using DevExpress.Xpf.Docking;

namespace Atom.Mvp.Wpf.Controls
{
    /// <summary>
    /// Dock control of the main view: a strip of layout tabs (one per layout set of the layout
    /// manager) above a dock layout manager whose document group receives the docked views.
    /// Choosing a tab or the "+" button tells the layout manager through the ILayoutControl events;
    /// the warning button is shown when a layout was restored incompletely.
    /// </summary>
    public class AtomDockDx : UserControl, ILayoutControl
    {
        private readonly TabControl _tabs = new();
        private readonly Button _warning = new() { Content = "!", Foreground = System.Windows.Media.Brushes.OrangeRed, Visibility = Visibility.Collapsed, ToolTip = "Incomplete layout" };
        private bool _selecting;

        public AtomDockDx()
        {
            DockPanel = new DocumentGroup { Name = LayoutManagerWpf.MAINDOCGROUP };
            MainDock.LayoutRoot.Items.Add(DockPanel);
            var add = new Button { Content = "+" };
            add.Click += (s, e) => OnLayoutAdded?.Invoke(this, new EventArgsThreeParameters<Guid, string, string>(Guid.Empty, null, null));
            _warning.Click += (s, e) => OnWarningClicked?.Invoke(this, EventArgs.Empty);
            _tabs.SelectionChanged += (s, e) =>
            {
                if (!_selecting && e.Source == _tabs && _tabs.SelectedItem is TabItem { Tag: Guid id })
                    OnLayoutSelected?.Invoke(this, new EventArgsOneParameter<Guid>(id));
            };
            var bar = new System.Windows.Controls.DockPanel();
            System.Windows.Controls.DockPanel.SetDock(add, Dock.Right);
            System.Windows.Controls.DockPanel.SetDock(_warning, Dock.Right);
            bar.Children.Add(add);
            bar.Children.Add(_warning);
            bar.Children.Add(_tabs);
            var root = new System.Windows.Controls.DockPanel();
            System.Windows.Controls.DockPanel.SetDock(bar, Dock.Top);
            root.Children.Add(bar);
            root.Children.Add(MainDock);
            Content = root;
            Loaded += (s, e) => ControlLoaded?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler ControlLoaded;
        public event EventHandler<EventArgsThreeParameters<Guid, string, string>> OnLayoutAdded;
        public event EventHandler<EventArgsOneParameter<Guid>> OnLayoutSelected;
        public event EventHandler<EventArgsOneParameterCancellable<Guid>> OnCanContinueAction;
        public event EventHandler<EventArgsOneParameter<Guid>> OnLayoutRemoved;
        public event EventHandler<EventArgsTwoParameters<Guid, string>> OnLayoutRenamed;
        public event EventHandler<EventArgsOneParameter<Guid>> OnDuplicateLayoutAsked;
        public event EventHandler<EventArgsOneParameter<Guid[]>> OnLayoutReorganized;
        public event EventHandler<EventArgsTwoParameters<Guid, bool>> OnLayoutHidden;
        public event EventHandler<EventArgsThreeParameters<Guid, System.Drawing.Color, System.Drawing.Color>> OnColorChanged;
        public event EventHandler<IView> OnActiveViewChanged;

        /// <summary>
        /// Raised when the user clicks the incomplete-layout warning.
        /// </summary>
        public event EventHandler OnWarningClicked;

        public DockLayoutManager MainDock { get; } = new();

        /// <summary>
        /// Group that views are docked into when no other target is given.
        /// </summary>
        public BaseLayoutItem DockPanel { get; }

        public bool IsWarningVisible
        {
            get => _warning.Visibility == Visibility.Visible;
            set => _warning.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
        }

        public string AddLayout(Guid layoutId, string layoutName, string displayName) => AddLayout(layoutId, layoutName, displayName, false);

        public string AddLayout(Guid layoutId, string layoutName, string displayName, bool isHidden) =>
            AddLayout(layoutId, layoutName, displayName, isHidden, System.Drawing.Color.Empty, System.Drawing.Color.Empty, -1, false);

        /// <summary>
        /// Adds (or updates) the tab of a layout; returns the name shown on it.
        /// </summary>
        public string AddLayout(Guid layoutId, string layoutName, string displayName, bool isHidden, System.Drawing.Color backColor, System.Drawing.Color foreColor, int index, bool isShared)
        {
            var tab = FindTab(layoutId);
            if (tab == null)
            {
                tab = new TabItem { Tag = layoutId };
                if (index >= 0 && index <= _tabs.Items.Count)
                    _tabs.Items.Insert(index, tab);
                else
                    _tabs.Items.Add(tab);
            }
            var name = string.IsNullOrEmpty(displayName) ? layoutName : displayName;
            tab.Header = name;
            tab.Visibility = isHidden ? Visibility.Collapsed : Visibility.Visible;
            if (!backColor.IsEmpty)
                tab.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(backColor.A, backColor.R, backColor.G, backColor.B));
            if (!foreColor.IsEmpty)
                tab.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(foreColor.A, foreColor.R, foreColor.G, foreColor.B));
            return name;
        }

        /// <summary>
        /// Closes every docked view; with clearLayoutTab the layout tabs go too.
        /// </summary>
        public void CloseAll(bool clearLayoutTab)
        {
            CloseAllPane();
            if (clearLayoutTab)
                _tabs.Items.Clear();
        }

        public void CloseAllPane()
        {
            foreach (var item in MainDock.GetItems().OfType<ContentItem>())
                MainDock.DockController.Close(item);
        }

        public void RemoveLayout(Guid layoutId) => _tabs.Items.Remove(FindTab(layoutId));

        public void RenameLayout(Guid layoutId, string newDisplayName)
        {
            if (FindTab(layoutId) is { } tab)
                tab.Header = newDisplayName;
        }

        /// <summary>
        /// Shows the tab of the layout the manager loaded, without raising OnLayoutSelected again.
        /// </summary>
        public void SelectLayout(Guid layoutId)
        {
            _selecting = true;
            _tabs.SelectedItem = FindTab(layoutId);
            _selecting = false;
        }

        public void SuspendDrawing() { }

        public void SuspendLayout() { }

        public void ResumeDrawing() { }

        public void ResumeLayout() { }

        public void Refresh() => InvalidateVisual();

        private TabItem FindTab(Guid layoutId) => _tabs.Items.OfType<TabItem>().FirstOrDefault(t => t.Tag is Guid id && id == layoutId);
    }
}
