namespace Atom.Mvp
{
    ///<summary>
    /// Type de l'utilisateur utilisant l'ITspmPresenter.
    ///</summary>
    public enum MvpUserLevel
    {
        ///<summary>
        /// Utilisateur normal.
        ///</summary>
        User = 0,

        ///<summary>
        /// Utilisateur intermédiaire.
        ///</summary>
        SuperUser = 1,

        ///<summary>
        /// Administrateur.
        ///</summary>
        Admin = 2,

    }
}
