/*
 * Empty message argument that only signals a license check.
 */
namespace Atom.Office.AddIn.MvpMsgArgs
{
    public class ValidateLicenseArg
    {
        public ValidateLicenseArg()
        {
        }
    }
}
