using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Atom.Core.Persistence;

namespace Atom.Mvp.Factory
{
    /// <summary>
    /// Represents an abstract base class for creating and managing views in a Windows application.
    /// </summary>
    public abstract partial class ViewFactoryWin : ViewFactoryBase, IViewFactory
    {
        #region Variables

        /// <summary>
        /// A concurrent dictionary containing the presenters in windows and their corresponding keys.
        /// </summary>
        /// <remarks>
        /// The `ViewFactoryWin` class utilizes this dictionary to store and retrieve presenters based on their keys.
        /// The concurrent dictionary is thread-safe, allowing multiple threads to access and modify the dictionary concurrently.
        /// </remarks>
        private readonly ConcurrentDictionary<string, IPresenter> _dictionaryOfPresenters;

        /// <summary>
        /// Represents a manager class for handling the layout of a view in a Windows application.
        /// </summary>
        private LayoutManagerBase _layoutManager;

        /// <summary>
        /// Represents the main presenter for the window.
        /// </summary>
        private IPresenter _mainPresenter;

        /// <summary>
        /// Represents a value indicating whether the settings are being changed.
        /// </summary>
        private bool _isChangingSettings;

        /// <summary>
        /// Indicates whether the current view is switching the layout or is deactivated.
        /// </summary>
        private bool _isSwitchingOrDeactivateLayout;

        /// <summary>
        /// Represents the active view.
        /// </summary>
        /// <remarks>
        /// The active view is the one that is currently displayed and available for user interaction.
        /// </remarks>
        private IView _activeView;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ViewFactoryWin class.
        /// </summary>
        protected ViewFactoryWin()
            : base()
        {
            // Presenters are keyed by view name: keyName alone, or keyName + SuffixSeparator +
            // suffix.
            _dictionaryOfPresenters = new ConcurrentDictionary<string, IPresenter>();
        }

        #endregion

        #region Delegate

        /// <summary>
        /// A delegate representing a task that runs in the GUI thread.
        /// </summary>
        protected delegate void GuiThreadTask();

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the DockPanel.
        /// </summary>
        /// <value>
        /// The DockPanel.
        /// </value>
        public ILayoutControl DockPanel
        {
            get => LayoutManager.DockManager;
            set
            {
                LayoutManager.DockManager = value;
                // Handlers are attached on each non-null set and never detached, so assigning the
                // same dock manager twice fires each event twice.
                if (value is not null)
                {
                    LayoutManager.DockManager.OnActiveViewChanged += ActiveViewHandle;
                    LayoutManager.DockManager.OnCanContinueAction += CanContinueAction;
                }
            }
        }

        /// <summary>
        /// Gets the main presenter for the window.
        /// </summary>
        public IPresenter MainPresenter => _mainPresenter;

        /// <summary>
        /// Gets the suffix separator used for view factory.
        /// </summary>
        public virtual string SuffixSeparator => "[Said]";

        /// <summary>
        /// Gets a value indicating whether the factory view is currently changing windows layout.
        /// </summary>
        public bool IsSwithingLayout => _isSwitchingOrDeactivateLayout;

        /// <summary>
        /// Gets or sets the layout manager for the ViewFactoryWin.
        /// </summary>
        public LayoutManagerBase LayoutManager
        {
            get => _layoutManager;
            protected set => _layoutManager = value;
        }

        /// <summary>
        /// Gets the current active view.
        /// </summary>
        public IView CurrentActiveView => _activeView;

        #endregion

        #region Methods / Actions

        /// <summary>
        /// Runs the specified task in the GUI thread.
        /// </summary>
        /// <param name="doWork">The task to run.</param>
        protected abstract void DoInGuiThread(GuiThreadTask doWork);

        /// <summary>
        /// Begins the process of switching layout.
        /// </summary>
        public void BeginSwitchingLayout()
        {
            _isSwitchingOrDeactivateLayout = true;
        }

        /// <summary>
        /// Ends the process of switching layout.
        /// </summary>
        public void EndSwitchingLayout()
        {
            _isSwitchingOrDeactivateLayout = false;
        }

        /// <summary>
        /// Shows a dialog with the specified key name and optional parent view.
        /// </summary>
        /// <param name="keyName">The key name of the dialog to show.</param>
        /// <param name="parent">The optional parent view of the dialog.</param>
        public void ShowDialog(string keyName, IView? parent = null)
        {
            ShowDialog(keyName, null, parent);
        }

        /// <summary>
        /// Shows a dialog with the specified key name and optional parent view.
        /// </summary>
        /// <param name="keyName">The key name of the dialog to show.</param>
        /// <param name="param">The parameter passed to initialize the presenter.</param>
        /// <param name="parent">The optional parent view of the dialog.</param>
        public void ShowDialog(string keyName, object? param, IView? parent = null)
        {
            // An empty suffix makes CreatePresenter use keyName alone as the lookup key.
            ShowDialog(keyName, string.Empty, param, parent);
        }

        /// <summary>
        /// Shows a dialog window with the specified key name, suffix, parameter, and parent view.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <param name="suffix">The suffix of the view.</param>
        /// <param name="param">The parameter to be passed to the view.</param>
        /// <param name="parent">The optional parent view.</param>
        public virtual void ShowDialog(string keyName, string? suffix, object? param, IView? parent = null)
        {
            GuiThreadTask task = delegate
            {
                var presenter = CreatePresenter(keyName, suffix, param);
                // Without an explicit parent the main presenter's view owns the dialog; if no main
                // presenter is set, null is passed.
                TryShowDialog(presenter, parent ?? MainPresenter?.ViewInterface);
            };
            // Creation and showing are marshalled to the GUI thread because views are UI controls.
            DoInGuiThread(task);
        }

        /// <summary>
        /// Shows the splash screen with the specified key name and optional parent view.
        /// </summary>
        /// <param name="keyName">The key name of the splash screen.</param>
        /// <param name="parent">The optional parent view.</param>
        public void ShowSplash(string keyName, IView? parent = null)
        {
            ShowSplash(keyName, null, parent);
        }

        /// <summary>
        /// Shows the splash screen with the specified key name and optional parent view.
        /// </summary>
        /// <param name="keyName">The key name of the splash screen.</param>
        /// <param name="param">The parameter used to initialize the presenter.</param>
        /// <param name="parent">The optional parent view.</param>
        public virtual void ShowSplash(string keyName, object? param, IView? parent = null)
        {
            GuiThreadTask task = delegate
            {
                var presenter = CreatePresenter(keyName, string.Empty, param);
                TryShowDialog(presenter, parent ?? MainPresenter?.ViewInterface);
            };
            DoInGuiThread(task);
        }

        /// <summary>
        /// Shows a modal dialog with the specified key name and optional parent view.
        /// </summary>
        /// <param name="keyName">The key name of the dialog.</param>
        /// <param name="parent">The optional parent view of the dialog.</param>
        public void ShowModal(string keyName, IView? parent = null)
        {
            ShowModal(keyName, null, parent);
        }

        /// <summary>
        /// Shows a modal dialog with the specified key name and optional parent view.
        /// </summary>
        /// <param name="keyName">The key name of the dialog.</param>
        /// <param name="param">The parameter passed to initialize the presenter.</param>
        /// <param name="parent">The optional parent view.</param>
        public virtual void ShowModal(string keyName, object? param, IView? parent = null)
        {
            GuiThreadTask task = delegate
            {
                var presenter = CreatePresenter(keyName, string.Empty, param);
                TryShowModal(presenter, parent ?? MainPresenter?.ViewInterface);
            };
            DoInGuiThread(task);
        }

        /// <summary>
        /// Shows a view that is always on top with the specified key name, suffix, and parameter.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <param name="suffix">The suffix of the view.</param>
        /// <param name="param">The parameter to be passed to the view.</param>
        public virtual void ShowAllwaysOnTop(string keyName, string suffix, object param)
        {
            GuiThreadTask task = delegate
            {
                var p = CreatePresenter(keyName, suffix, param);
                TryShowAllwaysOnTop(p);
            };
            DoInGuiThread(task);
        }

        /// <summary>
        /// Shows a view that is always on top with the specified key name and suffix.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <param name="suffix">The suffix of the view (optional).</param>
        public void ShowAllwaysOnTop(string keyName, string? suffix)
        {
            // Passes null as param; ShowAllwaysOnTop then assigns that null to the presenter's
            // Param.
            ShowAllwaysOnTop(keyName, suffix, null!);
        }

        /// <summary>
        /// Shows a view that is always on top.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        public void ShowAllwaysOnTop(string keyName)
        {
            ShowAllwaysOnTop(keyName, string.Empty, null!);
        }

        /// <summary>
        /// Shows a dock content with the specified key name and suffix.
        /// </summary>
        /// <param name="keyName">The key name of the dock content.</param>
        /// <param name="suffix">The suffix of the dock content.</param>
        public void ShowDockContent(string keyName, string suffix)
        {
            ShowDockContent(keyName, suffix, null);
        }

        /// <summary>
        /// Shows a dock content with the specified key name, suffix, and parameter.
        /// </summary>
        /// <param name="keyName">The key name of the dock content.</param>
        /// <param name="suffix">The suffix of the dock content.</param>
        /// <param name="param">The parameter used to initialize the presenter.</param>
        public virtual void ShowDockContent(string keyName, string suffix, object? param)
        {
            GuiThreadTask task = delegate
            {
                var p = CreatePresenter(keyName, suffix, param);
                TryShowDockContent(p, MainPresenter?.ViewInterface);
            };
            DoInGuiThread(task);
        }

        /// <summary>
        /// Shows a new dock content window with the specified key name.
        /// </summary>
        /// <param name="keyName">The key name of the dock content window.</param>
        public void ShowDockContent(string keyName)
        {
            ShowDockContent(keyName, string.Empty, null);
        }

        /// <summary>
        /// Shows a new dock content window with the specified key name and parameter.
        /// </summary>
        /// <param name="keyName">The key name of the dock content window.</param>
        /// <param name="param">The parameter to be passed to the dock content window.</param>
        public void ShowDockContent(string keyName, object param)
        {
            ShowDockContent(keyName, string.Empty, param);
        }

        /// <summary>
        /// Shows a new dock content with the specified key name.
        /// </summary>
        /// <param name="keyName">The key name of the dock content.</param>
        public void ShowNewDockContent(string keyName)
        {
            ShowNewDockContent(keyName, null);
        }

        /// <summary>
        /// Shows a new dock content based on the specified key name and parameter.
        /// </summary>
        /// <param name="keyName">The key name of the content.</param>
        /// <param name="param">The parameter to be passed to the content.</param>
        public virtual void ShowNewDockContent(string keyName, object param)
        {
            // Finds the first free numeric suffix, e.g. with "Map[Said]0" and "Map[Said]1" taken
            // it picks 1→ indice 2, key "Map[Said]2".
            int indice = 0;
            var freeKeyName = keyName + SuffixSeparator + indice;
            // A key mapped to a null presenter counts as free.
            while (_dictionaryOfPresenters.TryGetValue(freeKeyName, out IPresenter p) && p is not null)
            {
                indice++;
                freeKeyName = keyName + SuffixSeparator + indice;
            }

            // The suffix is passed on, and CreatePresenter rebuilds the same key from it; a
            // concurrent call may pick the same index before either is registered.
            ShowDockContent(keyName, indice.ToString(), param);
        }

        /// <summary>
        /// Retrieves the view associated with the specified key name and suffix.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <param name="suffix">The suffix of the view.</param>
        /// <returns>The view associated with the specified key name and suffix; otherwise, null.</returns>
        public IView? GetView(string keyName, string suffix)
        {
            IPresenter p = null;
            GuiThreadTask task = delegate
            {
                // p is captured by the delegate, so the result is only visible afterwards if
                // DoInGuiThread runs the task before returning.
                p = CreatePresenter(keyName, suffix, null);
            };
            DoInGuiThread(task);
            return p?.ViewInterface;
        }

        /// <summary>
        /// Gets the view with the specified key name.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <returns>The view with the specified key name; otherwise, null.</returns>
        public IView? GetView(string keyName)
        {
            return GetView(keyName, string.Empty);
        }

        /// <summary>
        /// Retrieves the existing view with the specified key name and suffix.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <param name="suffix">The suffix of the view.</param>
        /// <returns>The existing view with the specified key name and suffix; otherwise, null.</returns>
        public IView? GetExistingView(string keyName, string? suffix)
        {
            // Key building must match CreatePresenter, otherwise existing views are not found.
            var checkName = keyName;
            if (!string.IsNullOrEmpty(suffix))
            {
                checkName = keyName + SuffixSeparator + suffix;
            }

            IPresenter? presenter = null;
            try
            {
                // Looks up only; unlike GetView this never creates a presenter.
                if (_dictionaryOfPresenters.TryGetValue(checkName, out presenter) && presenter is not null)
                {
                    return presenter.ViewInterface;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Docks a view at the specified position.
        /// </summary>
        /// <param name="keyName">The key name of the view.</param>
        /// <param name="suffix">The suffix of the view.</param>
        /// <param name="viewDockState">The dock state of the view.</param>
        public virtual void DockViewAtPosition(string keyName, string? suffix, ViewDockState viewDockState)
        {
            // Unknown state or empty key are ignored rather than raising.
            if ((viewDockState == ViewDockState.Unknown) || string.IsNullOrEmpty(keyName))
            {
                return;
            }

            GetExistingView(keyName, suffix)?.DockViewAtPosition(viewDockState);
        }

        /// <summary>
        /// Sets the presenter for the view factory windows.
        /// </summary>
        /// <param name="keyName">The key name of the presenter.</param>
        /// <param name="suffix">The suffix of the presenter.</param>
        public void SetPresenter(string keyName, string suffix)
        {
            // It is an internal creation presenter so no need to protect the view.
            _isChangingSettings = true;
            // The flag suppresses theming and Param assignment in CreatePresenter for the main
            // presenter.
            _mainPresenter = CreatePresenter(keyName, suffix, null);
            _isChangingSettings = false;
        }

        /// <summary>
        /// Sets the main presenter for the view factory windows.
        /// </summary>
        /// <param name="keyName">The key name of the presenter.</param>
        public void SetPresenter(string keyName)
        {
            SetPresenter(keyName, string.Empty);
        }

        /// <summary>
        /// Refreshes all views by calling the Refresh method of each presenter in the dictionary of presenters.
        /// </summary>
        public void RefreshAllView()
        {
            var list = _dictionaryOfPresenters.Values;
            foreach (IPresenter p in list)
            {
                p?.Refresh();
            }
        }

        /// <summary>
        /// Refreshes the localization for all ViewFactoryWin objects.
        /// </summary>
        public void RefreshLocalization()
        {
            var list = _dictionaryOfPresenters.Values;
            foreach (IPresenter p in list)
            {
                // A null presenter is skipped, but a presenter whose ViewInterface is null throws
                // here.
                p?.ViewInterface.RefreshLocalization();
            }
        }

        /// <summary>
        /// Removes a presenter from the list of presenters in the view factory.
        /// </summary>
        /// <param name="presenter">The presenter to be removed.</param>
        public void RemoveListPresenter(IPresenter presenter)
        {
            var keysToDelete = string.Empty;
            // Removes only the first key mapped to this presenter; any further keys for the same
            // instance remain.
            foreach (var key in _dictionaryOfPresenters.Keys)
            {
                if (_dictionaryOfPresenters.TryGetValue(key, out IPresenter tmp) && tmp == presenter)
                {
                    keysToDelete = key;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(keysToDelete))
            {
                _dictionaryOfPresenters.TryRemove(keysToDelete, out _);
            }
        }

        /// <summary>
        /// Closes the view with the specified key name.
        /// </summary>
        /// <param name="keyName">The key name of the view to be closed.</param>
        public void CloseView(string keyName)
        {
            // Only an exact key is closed: a suffixed view needs keyName + SuffixSeparator +
            // suffix.
            if (_dictionaryOfPresenters.TryGetValue(keyName, out IPresenter p) && p is not null)
            {
                GuiThreadTask task = delegate
                {
                    TryCloseView(p);
                };
                DoInGuiThread(task);
            }
        }

        /// <summary>
        /// Closes all open views.
        /// </summary>
        public void CloseAllViews()
        {
            LayoutManager.CloseAllViews();
        }

        /// <summary>
        /// Determines whether a key exists in the view factory.
        /// </summary>
        /// <param name="keyName">The key name to check.</param>
        /// <returns>True if the key exists; otherwise, false.</returns>
        public bool Exist(string keyName)
        {
            if (_dictionaryOfPresenters.ContainsKey(keyName))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets all presenters with the specified key name.
        /// </summary>
        /// <param name="keyName">The key name to search for.</param>
        /// <returns>A list of presenters with the specified key name.</returns>
        public IList<IPresenter> GetAllPresenter(string keyName)
        {
            var result = new List<IPresenter>();
            foreach (var key in _dictionaryOfPresenters.Keys)
            {
                // Matches "Map" and its suffixed copies such as "Map[Said]0", not "MapEditor".
                if ((key == keyName || key.StartsWith(keyName + SuffixSeparator, StringComparison.Ordinal)) && _dictionaryOfPresenters.TryGetValue(key, out IPresenter p))
                {
                    result.Add(p);
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all the presenters in the view factory.
        /// </summary>
        /// <returns>A list of all the presenters.</returns>
        public IList<IPresenter> GetAllPresenter()
        {
            var result = new List<IPresenter>();
            var presenters = _dictionaryOfPresenters.Values;
            foreach (var p in presenters)
            {
                result.Add(p);
            }

            return result;
        }

        /// <summary>
        /// Gets a new presenter for the specified key name and suffix.
        /// </summary>
        /// <param name="keyName">The key name of the presenter.</param>
        /// <param name="suffix">The suffix of the presenter.</param>
        /// <param name="param">The parameter used to initialize the presenter.</param>
        /// <returns>The newly created presenter.</returns>
        public IPresenter GetNewPresenter(string keyName, string suffix, object param)
        {
            return CreatePresenter(keyName, suffix, param);
        }

        /// <summary>
        /// Saves the current layout and reorders the views in the layout.
        /// </summary>
        public void SaveAndReorderLayout()
        {
            LayoutManager.SaveAndReorderLayout();
        }

        /// <summary>
        /// Gets the persistence data for the specified view.
        /// </summary>
        /// <param name="viewName">The name of the view.</param>
        /// <returns>The persistence data for the specified view.</returns>
        public AtomPersistenceData GetPersistenceData(string viewName)
        {
            return LayoutManager.GetPersistenceData(viewName);
        }

        /// <summary>
        /// Sets the theme for the specified presenter.
        /// </summary>
        /// <param name="p">The presenter to set the theme for.</param>
        protected virtual void SetTheme(IPresenter p)
        {
        }

        /// <summary>
        /// Creates a presenter with the specified key name and suffix.
        /// </summary>
        /// <param name="keyName">The key name of the presenter.</param>
        /// <param name="sufix">The suffix of the presenter.</param>
        /// <param name="param">The parameter used to initialize the presenter.</param>
        /// <returns>The created presenter.</returns>
        protected virtual IPresenter CreatePresenter(string keyName, string? sufix, object? param)
        {
            var checkName = keyName;
            if (!string.IsNullOrEmpty(sufix))
            {
                checkName = keyName + SuffixSeparator + sufix;
            }

            var presenter = default(IPresenter);
            try
            {
                // An existing presenter for the name is reused, so repeated Show calls with the
                // same key and suffix reach one instance.
                if (!_dictionaryOfPresenters.TryGetValue(checkName, out presenter) || presenter is null)
                {
                    // Resolved by keyName alone, so all suffixed copies come from the same
                    // registration.
                    presenter = _kernel.Resolve<IPresenter>(keyName + PresenterTag);
                    // The view is named by the full key so it can find its own entry later.
                    presenter.ViewInterface.ViewName = checkName;
                    // If another thread added the key meanwhile, this presenter replaces it.
                    _dictionaryOfPresenters.AddOrUpdate(checkName, presenter, (s, p) => presenter);
                }

                // Param and theme are applied on every call, including reuse, so showing again
                // overwrites the earlier Param.
                if (presenter is not null && !_isChangingSettings)
                {
                    SetTheme(presenter);
                    presenter.Param = param;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged and the method returns whatever presenter it has,
                // possibly null; callers must check.
                Logger.Warn(ex.Message);
            }

            return presenter;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Handles the activation of a view.
        /// </summary>
        /// <param name="s">The source of the event.</param>
        /// <param name="v">The view that was activated.</param>
        private void ActiveViewHandle(object s, IView v)
        {
            _activeView = v;
            (MainPresenter as IPresenterMain)?.ActiveViewChanged(v);
        }

        private void CanContinueAction(object s, Atom.Core.EventArguments.EventArgsOneParameterCancellable<Guid> e)
        {
            if (e is null)
            {
                return;
            }

            var list = GetAllPresenter();
            if (list is not null)
            {
                // One presenter refusing cancels the switch; exceptions from a presenter are
                // swallowed so it cannot block the check.
                foreach (var presenter in list)
                {
                    try
                    {
                        if (presenter is not null && !(presenter.CanSwitchLayout()))
                        {
                            e.Cancel();
                            return;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        #endregion
    }
}
