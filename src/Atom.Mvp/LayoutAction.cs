namespace Atom.Mvp
{
    /// <summary>
    /// Liste des actions possibles pour le layout
    /// </summary>
    public enum LayoutAction
    {
        /// <summary>
        /// Signale que le layout vient d'être chargé
        /// </summary>
        LayoutLoaded,

        /// <summary>
        /// Signale le changement de layout
        /// </summary>
        LayoutSelected,

        /// <summary>
        /// Signale le changement le nom d'un layout
        /// </summary>
        LayoutRenamed,

        /// <summary>
        /// Signale la création d'un layout
        /// </summary>
        LayoutCreated,

        /// <summary>
        /// Signale la suppression d'un layout
        /// </summary>
        LayoutDeleted,

        /// <summary>
        /// Signale le clic sur un layout pour le déplacer
        /// </summary>
        LayoutMoved,

        /// <summary>
        /// Signale que l'on veut cacher un layout
        /// </summary>
        LayoutHidden,

        /// <summary>
        /// Signale que l'on veut afficher un layout
        /// </summary>
        LayoutShown,

        /// <summary>
        /// Signale le changement de couleur du layout actif
        /// </summary>
        LayoutColorChanged,

        /// <summary>
        /// Indique une sauvegarde des layouts suite à l'arret du processus de veille
        /// </summary>
        LayoutSaved
    }
}
