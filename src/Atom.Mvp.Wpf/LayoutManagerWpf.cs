/*
 * Persists and restores a DevExpress docking layout held by an AtomDockDx control, and rebuilds
 * each docked panel's view after a restore. RestoreLayoutFromXml reads the stream into the main
 * dock. A background task then waits briefly and calls LoadLayoutContent, which moves onto the
 * dock's dispatcher to re-dock top-level items into the main document group and attach views
 * resolved from each item's name. SavePersistanceDataOption gathers per-view option data for
 * saving. When the base reports a loaded layout that is incomplete, a warning is shown on the dock
 * once and is cleared only after the user accepts the partial layout.
 */
namespace Atom.Mvp.Wpf
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using DevExpress.Xpf.Docking;
    using DevExpress.Xpf.Layout.Core;
    using Factory;

    public class LayoutManagerWpf : LayoutManagerBase
    {
        /// <summary>
        /// Name of the layout item that LoadLayoutContent fills with re-docked content; when no
        /// item has this name, the dock's DockPanel is used instead.
        /// </summary>
        public const string MAINDOCGROUP = "MAIN_DOC_GROUP";

        /// <summary>
        /// Prevents showing the warning and subscribing the click handler more than once; it is
        /// reset only when the user accepts the incomplete layout.
        /// </summary>
        private bool _warningShown;

        public LayoutManagerWpf(IViewFactory viewManager) : base(viewManager)
        {
            // Stays subscribed for the object's lifetime; the handler reacts only to LayoutLoaded.
            SendLayoutInformation += OnSendLayoutInformation;
        }

        public override ILayoutControl DockManager
        {
            get => base.DockManager;
            set => base.DockManager = value;
        }

        protected override void RestoreLayoutFromXml(Stream st)
        {
            ((Controls.AtomDockDx)DockManager).MainDock.RestoreLayoutFromStream(st);

            // Conflict with assigned Layout Load and the RestoreLayout method is called too late
            // so when we try to load a floating layout content with width > 0 it displays an un-used space.

            _ = Task.Run(() =>
            {
                // RestoreLayoutFromXml returns once the stream is read; views are attached later
                // on the UI thread, because LoadLayoutContent is started from a pool thread and
                // posts its work through the dock's Dispatcher.
                Thread.Sleep(50);
                LoadLayoutContent();
            });
        }

        protected override void SaveLayoutToXml(Stream st)
        {
            ((Controls.AtomDockDx)DockManager).MainDock.SaveLayoutToStream(st);
        }

        /// <summary>
        /// Returns false and logs a fatal message when the dock is any other type; the direct casts
        /// in RestoreLayoutFromXml, SaveLayoutToXml and LoadLayoutContent assume this check has
        /// passed.
        /// </summary>
        protected override bool CheckDockType()
        {
            if (DockManager is Controls.AtomDockDx)
            {
                return true;
            }

            var message = "The DockManager object used into class " + GetType().Name + " must be of type " + typeof(Controls.AtomDockDx).Name;
            Logger.Fatal(message);

            return false;
        }

        protected override void SavePersistanceDataOption(LayoutData layoutData)
        {
            var dock = DockManager as Controls.AtomDockDx;
            if (dock == null)
            {
                return;
            }

            var baseLayoutItems = dock.MainDock.GetItems();
            if (baseLayoutItems != null)
            {
                foreach (var baseLayoutItem in baseLayoutItems)
                {
                    if (baseLayoutItem is ContentItem contentItem)
                    {
                        // Only ContentItems hosting a ViewBaseWpf are saved, keyed by ViewName. A
                        // name already present in layoutData, from an earlier item or set before
                        // this call, is skipped, so the first entry wins.
                        if (contentItem.Content is ViewBaseWpf view &&
                            !layoutData.ListValue.ContainsKey(view.ViewName))
                        {
                            try
                            {
                                var persistData = view.SaveOptions();
                                layoutData.ListValue.Add(view.ViewName, persistData);
                            }
                            catch (Exception ex)
                            {
                                // A failing SaveOptions is logged and only that view is left out;
                                // the loop goes on with the remaining items.
                                Logger.Error("SavePersistanceDataOption: " + ex.Message);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits a persisted item name at the last SuffixSeparator into view name and unique code:
        /// with separator S, ChartS7 gives view Chart and code 7, and a name without S is used
        /// whole with an empty code. Returns null when GetView throws ComponentNotFoundException;
        /// other exceptions are not caught here.
        /// </summary>
        private IView GetContentFromPersistString(string persistString)
        {
            var viewName = persistString;
            var uniqueCode = string.Empty;

            var index = persistString.LastIndexOf(ViewManager.SuffixSeparator, StringComparison.Ordinal);
            if (-1 < index)
            {
                uniqueCode = persistString.Substring(index + ViewManager.SuffixSeparator.Length);
                viewName = persistString.Remove(index);
            }

            IView view = null;
            try
            {
                view = ViewManager.GetView(viewName, uniqueCode);
            }
            catch (Castle.MicroKernel.ComponentNotFoundException ex)
            {
                Logger.Warn(ex.Message);
            }

            return view;
        }

        #region Event handlers
        private void OnSendLayoutInformation(LayoutAction action)
        {
            // Only a LayoutLoaded notification while IsLayoutLoadIncomplete is set shows the
            // warning.
            if (action == LayoutAction.LayoutLoaded && IsLayoutLoadIncomplete)
            {
                var dock = DockManager as Controls.AtomDockDx;
                if (dock == null)
                {
                    return;
                }

                if (!_warningShown)
                {
                    dock.IsWarningVisible = true;
                    dock.OnWarningClicked += DockManager_OnWarningClicked;
                    _warningShown = true;
                }
            }
        }

        private void DockManager_OnWarningClicked(object sender, EventArgs e)
        {
                var closeMessage = "The layout is not loaded completely, some displays may not be shown. " +
                                     "Do you want to keep the layout as-is without the missing displays?\n\n" +
                                     "If you choose 'No', the layout changes won't be saved.";

                var result = MessageBox.Show(
                                closeMessage,
                                "Incomplete layout",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning,
                                MessageBoxResult.No);

                // Yes hides the warning, detaches this handler, lets the warning be shown again on
                // a later incomplete load, and clears IsLayoutLoadIncomplete. No, the default
                // button, leaves all of these as they are, so the warning stays visible and
                // clickable.
                if (result == MessageBoxResult.Yes)
                {
                    var dock = DockManager as Controls.AtomDockDx;
                    if (dock == null)
                    {
                        return;
                    }

                    dock.IsWarningVisible = false;
                    dock.OnWarningClicked -= DockManager_OnWarningClicked;
                    _warningShown = false;

                    // The user can close the application win frame by clicking "Yes"
                    IsLayoutLoadIncomplete = false;
                }
        }
        #endregion Event handlers

        #region Private methods
        /// <summary>
        /// For each ContentItem that is docked, not floating, at the top level, the body drops
        /// unnamed items and removes items whose name starts with dockitem in any case. It fills
        /// the remaining items into MAINDOCGROUP or, failing that, into the dock's DockPanel.
        /// Floating and nested items are not moved but still get a view.
        /// </summary>
        private void LoadLayoutContent()
        {
            var mainDock = ((Controls.AtomDockDx)DockManager).MainDock;
            mainDock.Dispatcher.BeginInvoke(() =>
            {
                var baseLayoutItems = mainDock.GetItems();
                if (baseLayoutItems != null)
                {
                    foreach (var baseLayoutItem in baseLayoutItems)
                    {
                        if (baseLayoutItem is ContentItem contentItem)
                        {
                            try
                            {
                                if (baseLayoutItem is { IsFloating: false })
                                {
                                    if (baseLayoutItem.LogicalParent == null || baseLayoutItem.LogicalParent == mainDock)
                                    {
                                        if (string.IsNullOrEmpty(baseLayoutItem.Name))
                                        {
                                            // An unnamed item is skipped before the view lookup,
                                            // so it neither gets a view nor is closed.
                                            continue;
                                        }

                                        // A content item has a DockItem named 'DockItem+{number}'
                                        if (!string.IsNullOrEmpty(baseLayoutItem.Name) && baseLayoutItem.Name.StartsWith("dockitem", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // A removed item also skips the view lookup below.
                                            mainDock.DockController?.RemoveItem(baseLayoutItem);
                                            continue;
                                        }

                                        if (mainDock.DockController != null)
                                        {
                                            if (mainDock.GetItem(MAINDOCGROUP) is { } element)
                                            {
                                                mainDock.DockController.Dock(contentItem, element, DockType.Fill);
                                            }
                                            else if (((Controls.AtomDockDx)DockManager).DockPanel is { } layoutPanel)
                                            {
                                                mainDock.DockController.Dock(contentItem, layoutPanel, DockType.Fill);
                                            }
                                        }
                                    }

                                }
                            }
                            catch (Exception ex)
                            {
                                // A docking failure is only logged; the view lookup below still
                                // runs for this item.
                                Logger.Warn(ex.Message);
                            }

                            // The item's Name is the persist string, split into view name and
                            // unique code by GetContentFromPersistString.
                            var view = (IViewBaseWpf)GetContentFromPersistString(contentItem.Name);
                            if (view != null)
                            {
                                view.CreateDockableContent(contentItem);
                            }
                            else
                            {
                                // View is not created then remove it from the layout panel
                                contentItem.Closed = true;
                            }
                        }
                    }
                }
            });
        }
        #endregion Private methods
    }
}
