using Atom.Core.EventArguments;
using System;
using System.Drawing;

namespace Atom.Mvp
{
    /// <summary>
    /// Cette interface permet de manipuler un layout control (ensemble des vues ouvertes dans une fenêtre ou un dockpanel)
    /// Le layout control intègre un ensemble de layouts qui sont accessibles à droite du layout control sous forme de tabulation.
    /// </summary>
    public interface ILayoutControl
    {
        #region Evènements

        /// <summary>
        /// L'évènement est déclenché au chargement du layout control
        /// </summary>
        event EventHandler ControlLoaded;

        /// <summary>
        /// L'évènement est déclenché lorsqu'un layout est ajouté au layout
        /// </summary>
        event EventHandler<EventArgsThreeParameters<Guid, string, string>> OnLayoutAdded;

        /// <summary>
        /// L'évènement est déclenché lorsqu'un layout est sélectionné
        /// </summary>
        event EventHandler<EventArgsOneParameter<Guid>> OnLayoutSelected;

        /// <summary>
        /// L'évènement est déclenché lorsque l'on veut savoir si l'on peut changer de layout courant
        /// </summary>
        event EventHandler<EventArgsOneParameterCancellable<Guid>> OnCanContinueAction;

        /// <summary>
        /// L'évènement est déclenché lorsqu'un layout est supprimé
        /// </summary>
        event EventHandler<EventArgsOneParameter<Guid>> OnLayoutRemoved;

        /// <summary>
        /// L'évènement est déclenché lorsqu'un layout est renommé
        /// </summary>
        event EventHandler<EventArgsTwoParameters<Guid, string>> OnLayoutRenamed;

        /// <summary>
        /// L'évènement est déclenché lorsque l'utilisateur clique sur le menu "Attribuer aux autres Tableaux de bords" dans
        /// les menus contextuels d'un layout
        /// </summary>
        event EventHandler<EventArgsOneParameter<Guid>> OnDuplicateLayoutAsked;

        /// <summary>
        /// L'évènement est déclenché lorsque l'ordre des layouts a changé
        /// </summary>
        event EventHandler<EventArgsOneParameter<Guid[]>> OnLayoutReorganized;

        /// <summary>
        /// L'évènement est déclenché lorsqu'un layout a changé d'état en responsive
        /// </summary>
        event EventHandler<EventArgsTwoParameters<Guid, bool>> OnLayoutHidden;

        /// <summary>
        /// L'évènement est déclenché lorsque la couleur du layout active a changé
        /// </summary>
        event EventHandler<EventArgsThreeParameters<Guid, Color, Color>> OnColorChanged;

        /// <summary>
        /// L'évènement est déclenché lorsque la vue active a changé dans le layout
        /// </summary>
        event EventHandler<IView> OnActiveViewChanged;

        #endregion

        #region Méthodes

        /// <summary>
        /// Ajoute un layout au component
        /// </summary>
        /// <param name="layoutId"></param>
        /// <param name="layoutName"></param>
        /// <param name="displayName"></param>
        /// <returns></returns>
        string AddLayout(Guid layoutId, string layoutName, string displayName);

        /// <summary>
        /// Ajoute un layout au component
        /// </summary>
        /// <param name="layoutId"></param>
        /// <param name="layoutName"></param>
        /// <param name="displayName"></param>
        /// <param name="isHidden"></param>
        /// <returns></returns>
        string AddLayout(Guid layoutId, string layoutName, string displayName, bool isHidden);

        /// <summary>
        /// Ajoute un layout au component
        /// </summary>
        /// <param name="layoutId"></param>
        /// <param name="layoutName"></param>
        /// <param name="displayName"></param>
        /// <param name="isHidden"></param>
        /// <param name="backColor"></param>
        /// <param name="foreColor"></param>
        /// <returns></returns>
        string AddLayout(Guid layoutId, string layoutName, string displayName, bool isHidden, Color backColor, Color foreColor, int index, bool isShared);

        /// <summary>
        /// Ferme toutes les vues
        /// </summary>
        /// <param name="clearLayoutTab">Efface toutes les onglets des layouts si true</param>
        void CloseAll(bool clearLayoutTab);

        /// <summary>
        /// Supprime un layout du component
        /// </summary>
        /// <param name="layoutId"></param>
        void RemoveLayout(Guid layoutId);

        /// <summary>
        /// Permet de renommer un layout du component
        /// </summary>
        /// <param name="layoutId"></param>
        /// <param name="newDisplayName"></param>
        void RenameLayout(Guid layoutId, string newDisplayName);

        /// <summary>
        /// Sélectionne un onglet du component par l'id du layout
        /// </summary>
        /// <param name="layoutId"></param>
        void SelectLayout(Guid layoutId);

        /// <summary>
        /// Suspend le dessin de la vue
        /// </summary>
        void SuspendDrawing();

        /// <summary>
        /// Suspend le layout de la vue
        /// </summary>
        void SuspendLayout();

        /// <summary>
        /// Relance le dessin de la vue
        /// </summary>
        void ResumeDrawing();

        /// <summary>
        /// Relance le layout de la vue
        /// </summary>
        void ResumeLayout();

        /// <summary>
        /// Rafraichit le layout
        /// </summary>
        void Refresh();

        #endregion
    }
}
