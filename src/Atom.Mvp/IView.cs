using Atom.Core.EventArguments;
using Atom.Core.Persistence;
using System;
using System.Collections.Generic;

namespace Atom.Mvp
{
    /// <summary>
    /// Interface décrivant toutes les fonctionnalitées des vues de l'application
    /// </summary>
    public interface IView : IDialogService
    {
        #region Events

        event EventHandler Load;

        event EventHandler Shown;

        #endregion

        string ViewName { get; set; }

        string TabText { get; set; }

        bool ReadOnlyView { get; set; }

        /// <summary>
        /// Mode in which the view was opened.
        /// </summary>
        ViewMode OpenViewMode { get; }

        bool IsViewLoaded { get; }

        /// <summary>
        /// Factor for scaling sizes given in pixels.
        /// </summary>
        float DpiScaleFactor { get; }

        void Show(ViewMode mode, IView parent = null);

        void CloseView();

        void ShowDockContent(object dockPanel);

        void DockViewAtPosition(ViewDockState viewDockState);

        void LoadOptions(AtomPersistenceData data);

        /// <summary>
        /// The callback receives the user's answer.
        /// </summary>
        void ShowUserProofWarningBox(string title, string message, Action<bool> callbackResponse);

        /// <summary>
        /// Set le droit d'accès de l'utilisateur aux particularité de la vue
        /// </summary>
        /// <param name="userLevel"></param>
        void SetViewAuthorization(MvpUserLevel userLevel);

        void RegisterPresenter(IPresenter myPresenter);

        void RefreshLocalization();

        /// <summary>
        /// Paired with LoadOptions for persistence.
        /// </summary>
        AtomPersistenceData SaveOptions();

        void SetWaitCursor(bool enabled);

        /// <summary>
        /// Keys are permission ids, values say whether the permission is granted.
        /// </summary>
        void SetPermissions(Dictionary<int, bool> permissions);

        /// <summary>
        /// Affiche les détails d'un warning / erreur venant du serveur ou du client
        /// </summary>
        /// <param name="title">Titre du messagebox à afficher</param>
        /// <param name="msg">Message</param>
        void DisplayWarningMessage(string title, string msg, int defaultWidth, int defaultHeight);

        /// <summary>
        /// Affiche le rapport
        /// </summary>
        /// <param name="title">Titre du messagebox à afficher</param>
        /// <param name="buttonText">Message</param>
        /// <param name="logs">Détails</param>
        void DisplayReport(string title, string buttonText, string logs, int defaultWidth = 600, int defaultHeight = 400);
    }
}
