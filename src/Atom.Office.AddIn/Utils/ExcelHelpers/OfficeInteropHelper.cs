/*
 * Extension helpers over Excel interop that give workbooks and worksheets a lasting GUID and find
 * them again by it. They also build and refill ListObject tables from a TableDataObject, and
 * package a workbook, sheet and range into an ExcelContext. The GUID is stored as a custom
 * property; lookups scan every open workbook, then the sheets of the matching one, comparing that
 * property's value. Table writers turn each item of data.Data into one row, calling each column's
 * valFunc, restricted to SelectedColumns when that set is non-empty, in the order of data.Columns.
 * FindContext only succeeds for ids written earlier by the GetXUniqueId methods with
 * addIdIfNotfound set.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using Excel = Microsoft.Office.Interop.Excel;

namespace Atom.Office.AddIn.Utils.ExcelHelpers;


public static class OfficeInteropHelper
{
    /// <summary>
    /// Property names under which the GUIDs are stored; the lookups below compare against these
    /// exact strings.
    /// </summary>
    static string worksheetIdKey = "Trackside.WorksheetIdKey";
    static string workbookIdKey = "Trackside.WorkbookIdKey";

    /// <summary>
    /// Returns null for a null sheet, a Guid.Empty string when CustomProperties is null, the stored
    /// string when present, or a new GUID when addIdIfNotfound is set; otherwise null, so callers
    /// must handle both null and the empty-GUID text.
    /// </summary>
    public static string GetWorksheetUniqueId(this Microsoft.Office.Interop.Excel._Worksheet worksheet, bool addIdIfNotfound = false)
    {
        if (worksheet == null)
            return null;

        string id = Guid.Empty.ToString();
        if (worksheet?.CustomProperties == null)
            return id;

        foreach (dynamic prop in worksheet.CustomProperties)
        {
            if (prop?.Name == worksheetIdKey)
            {
                // A property with this name whose value is not a string fails the pattern and is
                // treated as missing.
                if (prop?.Value as string  is { } s)
                    return s;

                if (addIdIfNotfound)
                {
                    id = Guid.NewGuid().ToString();
                    // Overwrites the existing non-string property in place instead of adding a
                    // second one with the same name.
                    prop.Value = id;
                    return id;
                }
                return null;
            }
        }

        if (addIdIfNotfound)
        {
            id = Guid.NewGuid().ToString();
            // Worksheet custom properties take only a name and value, unlike the workbook document
            // properties below.
            worksheet.CustomProperties.Add(worksheetIdKey, id);
            return id;
        }

        return null;
    }

    /// <summary>
    /// Same contract as GetWorksheetUniqueId, but the id lives in the workbook's
    /// CustomDocumentProperties.
    /// </summary>
    public static string GetWorkbookUniqueId(this Microsoft.Office.Interop.Excel.Workbook workbook, bool addIdIfNotfound = false)
    {
        if (workbook == null)
            return null;

        string id = Guid.Empty.ToString();
        if (workbook?.CustomDocumentProperties == null)
            return id;

        foreach (dynamic prop in workbook.CustomDocumentProperties)
        {
            if (prop?.Name == workbookIdKey)
            {
                if (prop?.Value as string is { } s)
                    return s;

                if (addIdIfNotfound)
                {
                    id = Guid.NewGuid().ToString();
                    prop.Value = id;
                    return id;
                }
                return null;
            }
        }

        if (addIdIfNotfound)
        {
            id = Guid.NewGuid().ToString();
            // Document properties need an explicit type; LinkToContent false stores the value
            // itself rather than a link to a cell.
            workbook.CustomDocumentProperties.Add(
                        Name: workbookIdKey,
                        LinkToContent: false,
                        Type: MsoDocProperties.msoPropertyTypeString,
                        Value: id);
            return id;
        }

        return null;
    }

    /// <summary>
    /// Resolves the workbook first, so a worksheet id only matches inside the workbook with the
    /// given id. COM exceptions raised here are not caught.
    /// </summary>
    public static Excel.Worksheet GetWorksheetByUniqueId(this Excel.Application app, string workbookId, string worksheetId)
    {
        if (string.IsNullOrEmpty(worksheetId) || app?.Worksheets == null)
            return null;

        var workbook = GetWorkbookByUniqueId(app, workbookId);
        if (workbook?.Worksheets == null)
            return null;

        foreach (Excel.Worksheet ws in workbook.Worksheets)
        {
            if (ws?.CustomProperties != null)
            {
                foreach (dynamic prop in ws.CustomProperties)
                {
                    if (prop?.Name == worksheetIdKey)
                    {
                        // A matching key with a different value does not stop the scan; the loop
                        // moves on to the next sheet.
                        if (prop?.Value as string == worksheetId)
                        {
                            return ws;
                        }
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first workbook, in Workbooks order, whose id property equals workbookId. Any
    /// exception during the scan also yields null, so a failure looks the same as not found.
    /// </summary>
    public static Excel.Workbook GetWorkbookByUniqueId(this Excel.Application app, string workbookId)
    {
        try
        {
            if (string.IsNullOrEmpty(workbookId) || app?.Workbooks == null)
                return null;

            foreach (Excel.Workbook wb in app.Workbooks)
            {
                if (wb?.CustomDocumentProperties != null)
                {
                    foreach (dynamic prop in wb.CustomDocumentProperties)
                    {
                        if (prop?.Name == workbookIdKey)
                        {
                            if (prop?.Value as string == workbookId)
                            {
                                return wb;
                            }
                        }
                    }
                }
            }
            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static string GetFirstCellAddress(this Excel.Range range)
    {
        if (range == null)
            return null;

        try
        {
            // Cells[1,1] is relative to the range, so for B3:D5 this gives the absolute address
            // "$B$3".
            return range.Cells[1, 1]?.Address;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <param name="withHeaders">表格有标题</param>

    public static Excel.ListObject CreateTable<T>(this Excel.Worksheet ws, Excel.Range startRange, TableDataObject<T> data, bool withHeaders = true)
    {
        // Returns null for a null sheet or start range; data itself is not null-checked before its
        // properties are read.
        if (ws == null || startRange == null)
            return null;

        var Cell1 = startRange.Cells[1, 1];
        int headerCount = withHeaders ? 1 : 0;
        // Empty data still reserves one body row for the table; with headers and RowCount 0 the
        // source range is two rows tall.
        int rowCount = data.RowCount == 0 ? 1 : data.RowCount;
        int colCount = data.ColCount;
        bool useSelectedColumns = false;
        if (data.SelectedColumns != null && data.SelectedColumns.Count() > 0)
        {
            useSelectedColumns = true;
            // The selection sets the table width; with ColCount 5 and two selected keys, the table
            // has 2 columns.
            colCount = data.SelectedColumns.Count();
        }


        using (new MenuCallScope())
        {
            // resize （headerrows， colsCount）
            var resizedRange = Cell1.Resize[rowCount + headerCount, colCount];
            // The source range starts at startRange's top-left cell: with headers, 3 rows and 4
            // columns from B2 it is B2:E5.
            var table = ws.ListObjects.Add(
                SourceType: Excel.XlListObjectSourceType.xlSrcRange,
                XlListObjectHasHeaders: withHeaders ? Excel.XlYesNoGuess.xlYes : Excel.XlYesNoGuess.xlNo,
                Source: resizedRange);
            // FindTableByItemId later matches tables by this name.
            table.Name = data.ItemId;

            //写入数据
            if (data.Data != null && data.Columns != null)
            {
                if (withHeaders)
                {
                    // 写入标题
                    int iCol = 0;
                    object[] titles = new object[colCount];
                    foreach (var column in data.Columns)
                    {
                        // Titles follow the order of data.Columns, not the order of
                        // SelectedColumns.
                        if (!useSelectedColumns || data.SelectedColumns.Contains(column.Key))
                        {
                            titles[iCol++] = column.Key;
                        }

                    }
                    table.Range.Rows[1].Value = titles;
                }

                //写入数据

                int iRow = 0;
                // One array row per item, in enumeration order, written in a single COM assignment
                // below rather than cell by cell.
                object[,] objectData = new object[data.RowCount, colCount];
                foreach (var item in data.Data)
                {
                    int iCol = 0;
                    foreach (var column in data.Columns)
                    {
                        if (!useSelectedColumns || data.SelectedColumns.Contains(column.Key))
                        {
                            objectData[iRow, iCol++] = column.Value.valFunc(item);
                        }
                    }
                    iRow++;
                }

                if (table.DataBodyRange != null)
                {
                    table.DataBodyRange.Value = objectData;
                }

            }

            // Runs after the values are written so the widths fit the new content.
            table.Range.Columns.AutoFit();

            return table;
        }
    }

    /// <summary>
    /// 根据新的数据更新 Table
    /// </summary>
    public static void UpdataData<T>(this ListObject table, TableDataObject<T> data)
    {
        // 首先确定是否已经有Table
        if (table?.ListRows == null || data?.Data == null || data.Columns == null)
        {
            return;
        }

        // Whether to write titles follows the existing table's header row, not a parameter.
        int headerCount = table.HeaderRowRange != null ? 1 : 0;
        int rowCount = data.RowCount == 0 ? 1 : data.RowCount;
        int colCount = data.ColCount;
        bool useSelectedColumns = false;
        if (data.SelectedColumns != null && data.SelectedColumns.Count() > 0)
        {
            useSelectedColumns = true;
            colCount = data.SelectedColumns.Count();
        }


        using (new MenuCallScope())
        {
            // 如果行数列数不一致，先调整
            if (data.RowCount != table.ListRows.Count || colCount != table.ListColumns.Count)
            {
                // 如果新表比原表小，需要先删除一部分
                if (data.RowCount < table.ListRows.Count)
                {
                    // Deletes from the bottom one row per pass, re-reading Count each time: 10
                    // rows and RowCount 7 deletes rows 10, 9 and 8. Clear first removes contents
                    // and formats.
                    while (table.ListRows.Count - data.RowCount > 0)
                    {
                        var lastRow = table.ListRows.Count;
                        table.ListRows[lastRow].Range.Clear();
                        table.ListRows[lastRow].Delete();
                    }
                }
                if (colCount < table.ListColumns.Count)
                {
                    // Same trimming for columns, removing them from the right.
                    while (table.ListColumns.Count - colCount > 0)
                    {
                        var lastCol = table.ListColumns.Count;
                        table.ListColumns[lastCol].Range.Clear();
                        table.ListColumns[lastCol].Delete();
                    }
                }

                // resize （headerrows， colsCount）
                var resizedRange = table.Range.Resize[rowCount + headerCount, colCount];
                // Growth happens here: a headed table with 2 rows given 5 items is resized to 6
                // rows from its current top-left cell.
                table.Resize(resizedRange);
            }


            // 写入标题
            if (headerCount > 0)
            {
                int iCol = 0;
                object[] titles = new object[colCount];
                foreach (var column in data.Columns)
                {
                    if (!useSelectedColumns || data.SelectedColumns.Contains(column.Key))
                    {
                        titles[iCol++] = column.Key;
                    }

                }
                // Rewrites the header row even when the size was unchanged, so titles always match
                // the current columns.
                table.Range.Rows[1].Value = titles;
            }

            //写入数据

            object[,] objectData = new object[data.RowCount, colCount];
            int iRow = 0;
            foreach (var item in data.Data)
            {
                int iCol = 0;
                foreach (var column in data.Columns)
                {
                    if (!useSelectedColumns || data.SelectedColumns.Contains(column.Key))
                    {
                        objectData[iRow, iCol++] = column.Value.valFunc(item);
                    }
                }
                iRow++;
            }

            if (table.DataBodyRange != null)
            {
                // Replaces the whole body in one assignment, as CreateTable does.
                table.DataBodyRange.Value = objectData;
            }
        }
    }

    /// <summary>
    /// Adds one ListRow per item at the end of the table and writes it cell by cell, one COM call
    /// per cell. Unlike the other table writers, it does not run inside a MenuCallScope.
    /// </summary>
    public static void AppendData<T>(this Excel.ListObject table, TableDataObject<T> data)
    {
        // 首先确定是否已经有Table
        if (table?.ListRows == null || data?.Data == null || data.Columns == null)
        {
            return;
        }


        bool useSelectedColumns = false;
        if (data.SelectedColumns != null && data.SelectedColumns.Count() > 0)
        {
            useSelectedColumns = true;
        }

        foreach (var item in data.Data)
        {
            var listRow = table.ListRows.Add();
            int iCol = 1;
            foreach (var column in data.Columns)
            {
                if (!useSelectedColumns || data.SelectedColumns.Contains(column.Key))
                {
                    // Cells[1, iCol] is relative to the new row, so columns are filled from the
                    // table's first column regardless of which keys were skipped.
                    listRow.Range.Cells[1, iCol++].Value = column.Value.valFunc(item);
                }
            }
        }
    }

    public static Excel.ListObject FindTableByItemId(this Excel.Worksheet ws, string itemId)
    {
        if (ws?.ListObjects == null || string.IsNullOrEmpty(itemId))
            return null;

        foreach (Excel.ListObject table in ws.ListObjects)
        {
            // Case-insensitive, and the first table in ListObjects order wins.
            if (table.Name != null && table.Name.Equals(itemId, StringComparison.InvariantCultureIgnoreCase))
                return table;
        }
        return null;
    }

    public static Excel.ListObject FindTableByRange(this Excel.Worksheet ws, string rangeAddress)
    {
        if (ws?.ListObjects == null || string.IsNullOrEmpty(rangeAddress))
            return null;

        // An address the sheet cannot parse raises a COM exception, which is not caught here.
        var range = ws.Range[rangeAddress];

        // Null when the range is not part of a table.
        return range?.ListObject;
    }

    public static Excel.ListObject ResetTableRowsByRange(this Excel.Worksheet ws, string rangeAddress)
    {
        var table = ws.FindTableByRange(rangeAddress);
        // Called on a null table it returns null, since ResetTableRows reaches members only
        // through null-conditionals.
        return table.ResetTableRows();
    }

    public static Excel.ListObject ResetTableRows(this Excel.ListObject table)
    {
        using (new MenuCallScope())
        {
            // Clears header and body contents and formats but keeps the table object and its row
            // count.
            table?.HeaderRowRange?.Rows?.Clear();
            table?.DataBodyRange?.Rows?.Clear();
            return table;
        }
    }

    public static ExcelContext GetCurrentContext(this Excel.Application app)
    {
        // A null application gives the shared EmptyContext, while FindContext's missing-id case
        // builds a fresh context of nulls.
        if (app == null)
            return ExcelContext.EmptyContext;

        // When the active sheet is a chart sheet, the cast yields null and the context has no
        // worksheet.
        return new ExcelContext(app.ActiveWorkbook, app.ActiveSheet as Excel.Worksheet, app.ActiveCell);
    }
    public static ExcelContext FindContext(this Excel.Application app, string workbookId, string worksheetId, string rangeAddress = null)
    {
        if (string.IsNullOrEmpty(workbookId) || string.IsNullOrEmpty(worksheetId))
            return new ExcelContext(null, null, null);

        var ws = app.GetWorksheetByUniqueId(workbookId, worksheetId);

        // The range is null when no address is given or the sheet was not found.
        var range = string.IsNullOrEmpty(rangeAddress) ? null : ws?.Range[rangeAddress];

        // The workbook comes from the sheet's Parent, so it is null whenever the sheet lookup
        // failed.
        return new ExcelContext(ws?.Parent as Excel.Workbook, ws, range);
    }



}
