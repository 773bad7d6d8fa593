using Atom.Core.Persistence;
using Castle.MicroKernel;
using System;
using System.Collections.Generic;

namespace Atom.Mvp.Factory
{
    /// <summary>
    /// Interface pour l'usine des presenteurs
    /// </summary>
    public interface IViewFactory
    {
        IPresenter MainPresenter { get; }
        /// <summary>
        /// Separator between keyName and suffix when several instances of one view exist.
        /// </summary>
        string SuffixSeparator { get; }
        ILayoutControl DockPanel { get; set; }
        /// <summary>
        /// True between BeginSwitchingLayout and EndSwitchingLayout.
        /// </summary>
        bool IsSwithingLayout { get; }
        LayoutManagerBase LayoutManager { get; }
        IView CurrentActiveView { get; }

        void ShowDialog(string keyName, IView parent = null);

        void ShowDialog(string keyName, object param, IView parent = null);
        /// <summary>
        /// suffix tells apart several instances of the same registered view.
        /// </summary>
        void ShowDialog(string keyName, string suffix, object param, IView parent = null);

        void ShowSplash(string keyName, IView parent = null);

        void ShowSplash(string keyName, object param, IView parent = null);

        void ShowModal(string keyName, IView parent = null);

        void ShowModal(string keyName, object param, IView parent = null);

        void ShowAllwaysOnTop(string keyName, string suffix, object param);

        void ShowAllwaysOnTop(string keyName, string suffix);

        void ShowAllwaysOnTop(string keyName);

        /// <summary>
        /// Affiche la vue dans le panel des content
        /// </summary>
        void ShowDockContent(string keyName, string suffix);

        /// <summary>
        /// Affiche la vue dans le panel des content
        /// </summary>
        void ShowDockContent(string keyName, string suffix, object param);

        /// <summary>
        /// Affiche la vue dans le panel des content avec un préfix sur le nom pour qu'elle n'est pas d'impact sur les positions de vues affectées au system de verrouilleage des positions leurs layouts.
        /// ex. Pour les vues transversals.
        /// </summary>
        void ShowDockContent(string keyName, object param);

        /// <summary>
        /// Affiche la vue dans le panel des content
        /// </summary>
        void ShowDockContent(string keyName);


        /// <summary>
        /// Opens another instance instead of reusing an existing one.
        /// </summary>
        void ShowNewDockContent(string keyName);

        void ShowNewDockContent(string keyName, object param);

        IView GetView(string keyName, string suffix);

        IView GetView(string keyName);

        /// <summary>
        /// Unlike GetView, returns only a view that already exists.
        /// </summary>
        IView GetExistingView(string keyName, string suffix);
        void DockViewAtPosition(string keyName, string suffix, ViewDockState viewDockState);

        /// <summary>
        /// keyName is the key that every Show and Get call uses to find the view.
        /// </summary>
        void RegisterView(string keyName, Type presenterType, Type viewType, Type iViewType);

        void SetPresenter(string keyName, string suffix);

        void SetPresenter(string keyName);

        void RemoveListPresenter(IPresenter presenter);


        /// <summary>
        /// Actualise toutes les vues instanciées
        /// </summary>
        void RefreshAllView();

        /// <summary>
        /// Ferme la vue associée à la référence spécifié
        /// </summary>
        /// <param name="keyName"></param>
        void CloseView(string keyName);

        void CloseAllViews();

        bool Exist(string keyName);

        /// <summary>
        /// Calls should be paired with EndSwitchingLayout.
        /// </summary>
        void BeginSwitchingLayout();

        void EndSwitchingLayout();

        IList<IPresenter> GetAllPresenter(string keyName);

        IList<IPresenter> GetAllPresenter();

        /// <summary>
        /// param becomes the presenter's Param.
        /// </summary>
        IPresenter GetNewPresenter(string keyName, string suffix, object param);

        void RefreshLocalization();

        void SaveAndReorderLayout();

        AtomPersistenceData GetPersistenceData(string viewName);
    }
}
