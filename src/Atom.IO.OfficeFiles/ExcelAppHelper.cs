/*
 * Detects Excel by checking HKEY_CLASSES_ROOT for the Excel.Application ProgID key.
 */
using Microsoft.Win32;

namespace Atom.IO.OfficeFiles;

public static class ExcelAppHelper
{
    public static bool IsExcelInstalled() => Registry.ClassesRoot.OpenSubKey("Excel.Application") is not null;
}
