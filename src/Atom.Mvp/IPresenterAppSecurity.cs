namespace Atom.Mvp
{
    /// <summary>
    /// Presenter of the licence dialog shown at startup when the security check fails.
    /// </summary>
    public interface IPresenterAppSecurity
    {
        /// <summary>
        /// Checks the licence again (after an activation).
        /// </summary>
        bool CheckSecurity();

        void CloseView(bool isSecuritySuccess);
    }
}
