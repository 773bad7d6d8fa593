// Stand-in for the third-party WPF docking controls: keeps the tree of layout items (groups,
// panels, their manager) so views can be docked, found, activated and closed; nothing is drawn
// and saved layouts are empty.
using System.Collections.ObjectModel;
using System.IO;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Xpf.Layout.Core;

namespace DevExpress.Xpf.Layout.Core
{
    public enum DockType { None, Left, Right, Top, Bottom, Fill }
}

namespace DevExpress.Xpf.Docking
{
    public enum ClosingBehavior { Default, HideToClosedPanelsCollection, ImmediatelyRemove }

    public abstract class BaseLayoutItem : Control
    {
        public object Caption { get; set; }
        public bool IsActive { get; set; }
        public bool IsFloating { get; set; }
        public bool Closed { get; set; }
        public ClosingBehavior ClosingBehavior { get; set; }
        public ICommand CloseCommand { get; set; }
        /// <summary>The group holding the item, or the manager for the root group.</summary>
        public DependencyObject LogicalParent => (DependencyObject)ParentGroup ?? Manager;
        internal LayoutGroup ParentGroup { get; set; }
        internal DockLayoutManager Manager { get; set; }
    }

    public class ContentItem : BaseLayoutItem
    {
        public object Content { get; set; }
    }

    public class LayoutPanel : ContentItem
    {
        public bool IsAutoHidden { get; set; }
    }

    public class DocumentPanel : LayoutPanel { }

    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public LayoutGroup()
        {
            Items.CollectionChanged += (s, e) =>
            {
                foreach (BaseLayoutItem i in e.OldItems ?? Array.Empty<BaseLayoutItem>()) i.ParentGroup = null;
                foreach (BaseLayoutItem i in e.NewItems ?? Array.Empty<BaseLayoutItem>()) i.ParentGroup = this;
            };
        }

        public ObservableCollection<BaseLayoutItem> Items { get; } = new();
    }

    public class DocumentGroup : LayoutGroup { }

    public class DockController
    {
        internal DockController(DockLayoutManager manager) { Manager = manager; }
        DockLayoutManager Manager { get; }

        /// <summary>Moves the item into the target group (or the target's group, or the root group).</summary>
        public bool Dock(BaseLayoutItem item, BaseLayoutItem target, DockType type)
        {
            // The DockType is not used and the item is appended to the group, whereas the library
            // docks it on the given side of the target.
            var group = target as LayoutGroup ?? target?.ParentGroup ?? Manager.LayoutRoot;
            if (item == null || group == null) return false;
            item.ParentGroup?.Items.Remove(item);
            item.Closed = false;
            group.Items.Add(item);
            return true;
        }

        public bool Close(BaseLayoutItem item)
        {
            // ClosingBehavior is not consulted: the item is taken out of its group and marked
            // Closed.
            RemoveItem(item);
            if (item != null) item.Closed = true;
            return item != null;
        }

        public bool RemoveItem(BaseLayoutItem item) => item?.ParentGroup?.Items.Remove(item) == true;
    }

    [ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : Control
    {
        LayoutGroup _root;

        public DockLayoutManager() { DockController = new DockController(this); LayoutRoot = new LayoutGroup(); }

        public DockController DockController { get; }

        public LayoutGroup LayoutRoot
        {
            get => _root;
            set { if (_root != null) _root.Manager = null; _root = value; if (_root != null) _root.Manager = this; }
        }

        public BaseLayoutItem[] GetItems()
        {
            var all = new List<BaseLayoutItem>();
            void Add(BaseLayoutItem i) { all.Add(i); if (i is LayoutGroup g) foreach (var c in g.Items) Add(c); }
            if (LayoutRoot != null) Add(LayoutRoot);
            return all.ToArray();
        }

        public BaseLayoutItem GetItem(string name) => GetItems().FirstOrDefault(i => i.Name == name);

        public void Activate(BaseLayoutItem item)
        {
            foreach (var i in GetItems()) i.IsActive = ReferenceEquals(i, item);
        }

        /// <summary>
        /// Writes nothing, so a later restore has nothing to apply; the library saves and restores
        /// the layout as XML.
        /// </summary>
        public void SaveLayoutToStream(Stream stream) { }
        public void RestoreLayoutFromStream(Stream stream) { }
    }

    public static class LayoutItemsHelper
    {
        public static DockLayoutManager GetDockLayoutManager(BaseLayoutItem item)
        {
            while (item?.ParentGroup != null) item = item.ParentGroup;
            return item?.Manager;
        }
    }
}
