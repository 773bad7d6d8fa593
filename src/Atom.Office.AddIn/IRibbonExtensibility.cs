/*
 * Declares the COM dual interface through which Office asks the add-in for its ribbon XML by
 * ribbon id.
 */
using System.Runtime.InteropServices;

namespace Atom.Office.AddIn
{
    [ComImport]
    [Guid(ComAPI.GstrIRibbonExtensibility)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRibbonExtensibility
    {
        [DispId(1)]
        string GetCustomUI(string ribbonID);
    }
}
