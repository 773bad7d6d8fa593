/*
 * Message argument carrying whether ribbon menus should be shown, together with a license level
 * given as a plain integer.
 */
namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class UpdateRibbonMenuVisibilityArgs
    {
        readonly bool _isVisible;

        public UpdateRibbonMenuVisibilityArgs(bool isVisible, int licenseLevel)
        {
            _isVisible = isVisible;
            LicenseLevel = licenseLevel;
        }

        public bool IsVisible => _isVisible;
        public int LicenseLevel { get; private set; }
    }
}
