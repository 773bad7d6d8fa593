using Atom.Core.EventArguments;
using Atom.Core.Persistence;
using Atom.Mvp.Factory;
using NLog;
using System.Collections.Generic;

namespace Atom.Mvp
{
    /// <summary>
    /// Interface décrivant TOUTES les fonctions des presentateurs de l'application
    /// </summary>
    public interface IPresenter
    {
        /// <summary>
        /// The view driven by this presenter.
        /// </summary>
        IView ViewInterface { get; }

        IViewFactory ViewManager { get; }

        /// <summary>
        /// Argument passed when the view is opened; ResetParam clears it.
        /// </summary>
        object Param { get; set; }

        NLog.Logger Logger { get; }

        /// <summary>
        /// True while the view is closing, so work started on the view can be skipped.
        /// </summary>
        bool IsClosingView { get; }

        void ShowDockContent(object dockPanel);

        void ShowView(ViewMode mode, IView parent = null);

        void Refresh();

        /// <summary>
        /// Runs OnViewReady only once the view reports that it is ready.
        /// </summary>
        void CheckAndExecuteOnViewReady();

        /// <summary>
        /// Execute insure que IViewReady.ViewReady est bien appelé
        /// </summary>
        void OnViewReady();

        void ResetParam();

        /// <summary>
        /// Options saved under formName; RemovePersistenceData discards them.
        /// </summary>
        AtomPersistenceData GetPersistenceData(string formName);

        void RemovePersistenceData(string formName);

        void CloseView();

        /// <summary>
        /// Links the view to this presenter; IView.RegisterPresenter links the other way.
        /// </summary>
        void RegisterView(IView myView);

        /// <summary>
        /// Releases the presenter's resources.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Envoi un signal lorsque la vue est actif
        /// </summary>
        /// <param name="e"></param>
        void ViewFormActivated(ObjectEventArgs e);

        /// <summary>
        /// Envoi un signal lorsque la vue est inactif
        /// </summary>
        /// <param name="e"></param>
        void ViewFormDeActivate(ObjectEventArgs e);

        /// <summary>
        /// Lets the presenter refuse a close request, for example while changes are pending.
        /// </summary>
        bool ViewCanClose();

        /// <summary>
        /// Demande à ce que le présentateur soit fermé
        /// </summary>
        void ViewCloseAsked();

        /// <summary>
        /// Déclenchement du chargement des options de la vue
        /// </summary>
        void ViewLoadOption();

        /// <summary>
        /// Récupère la liste des droits pour un ensemble de clé passée en paramètre. Les droits sont stockées dans les rubriques DeniedPermissions et AcceptedPermissions
        /// </summary>
        /// <param name="permissions"></param>
        /// <returns></returns>
        Dictionary<int, bool> GetPermissions(IEnumerable<int> permissions, object context);

        /// <summary>
        /// Permet de charger les options du présentateur
        /// </summary>
        /// <param name="persistenceData"></param>
        void LoadOptions(AtomPersistenceData persistenceData);

        /// <summary>
        /// Indique si la clé associée au message a été cachée
        /// </summary>
        /// <param name="key">Clé unique du message</param>
        /// <returns></returns>
        bool IsHiddenConfirmationMessage(string key);

        /// <summary>
        /// Ajoute la clé dans la liste des clés cachées
        /// </summary>
        /// <param name="key">Clé unique du message</param>
        void SaveHiddenConfirmationMessage(string key);

        /// <summary>
        /// Permet de savoir si les présentateurs qui gèrent les layouts peuvent eux-aussi en changer
        /// </summary>
        /// <returns></returns>
        bool CanSwitchLayout();
    }
}
