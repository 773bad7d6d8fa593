using System;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;
using Worksheet = Microsoft.Office.Interop.Excel.Worksheet;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Atom.Office.AddIn.Utils.ExcelHelpers;

public class ExcelContext : IDisposable
{
    private bool _disposedValue;

    /// <summary>
    /// The context takes ownership of the passed COM objects and releases them on dispose; callers
    /// should not release them separately.
    /// </summary>
    public ExcelContext(Workbook workbook, Worksheet worksheet, Range range)
    {
        this.Workbook = workbook;
        this.Worksheet = worksheet;
        this.Range = range;
    }

    // private constructor
    private ExcelContext() { }

    // creates a new context without workbook, worksheet or range
    public static ExcelContext EmptyContext => new ExcelContext();

    public Workbook? Workbook { get; }

    public Worksheet? Worksheet { get; }

    public Range? Range { get; }

    /// <summary>
    /// Gets the full, qualified address of the first cell in the Excel Range of this context.
    /// </summary>
    /// <returns>
    /// The full qualified address (e.g., "Sheet1!A1") of the first cell in the range, or null when there is no range.
    /// </returns>
    public string? FirstCellAddress
    {
        get
        {
            // An empty context, or one built with a null range, yields null rather than throwing.
            if (Range == null) 
                return null;

            return OfficeInteropHelper.GetFirstCellAddress(Range);
        }
    }

    /// <summary>
    /// Calculates a unique identifier for the Excel workbook of this context.
    /// </summary>
    /// <returns>
    /// A string ID that uniquely identifies the workbook within the Excel application instance.
    /// </returns>
    public string? GetWorkbookIDWithAddIfNotFound()
    {
        // The WithAddIfNotFound variants pass true to the helper, the plain getters pass false;
        // both return null when the workbook or worksheet is missing.
        if (Workbook == null)
            return null;

        return OfficeInteropHelper.GetWorkbookUniqueId(Workbook, true);
    }

    public string? GetWorksheetIDWithAddIfNotFound()
    {
        if (this.Worksheet == null)
            return null;

        return OfficeInteropHelper.GetWorksheetUniqueId(Worksheet, true);
    }

    public string? GetWorkbookID()
    {
        if (Workbook == null)
            return null;

        return OfficeInteropHelper.GetWorkbookUniqueId(Workbook, false);
    }

    public string? GetWorksheetID()
    {
        if (Worksheet == null)
            return null;

        return OfficeInteropHelper.GetWorksheetUniqueId(Worksheet, false);
    }

    public void Dispose()
    {
        // See https://learn.microsoft.com/en-us/dotnet/fundamentals/code-analysis/quality-rules/ca1816 for why
        // we have SuppressFinalize here
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls do nothing after the first, so wrappers are never released twice.
        if (!_disposedValue)
        {
            if (disposing)
            {
                // Release order is range, worksheet, then workbook, the reverse of containment.
                // Each COM wrapper is released once, so later use of these properties after
                // Dispose fails; objects that are not COM wrappers have nothing to release.
                if (this.Range != null && System.Runtime.InteropServices.Marshal.IsComObject(this.Range))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Range);
                if (this.Worksheet != null && System.Runtime.InteropServices.Marshal.IsComObject(this.Worksheet))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Worksheet);
                if (this.Workbook != null && System.Runtime.InteropServices.Marshal.IsComObject(this.Workbook))
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.Workbook);
            }

            _disposedValue = true;
        }
    }
}
