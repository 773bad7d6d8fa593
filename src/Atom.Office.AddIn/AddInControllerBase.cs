/*
 * Acts as the Excel-DNA entry point for the add-in. It holds the Excel Application COM object and
 * sets the add-in up when AutoOpen runs. Setup builds the logger, fills and builds a shared static
 * service container, runs overridable hooks, checks the license and a possible new version, loads
 * ribbon COM add-ins supplied by subclasses, and finally subscribes to Excel application events.
 * The event handlers turn Excel events into named messages sent through MvpMsgManager.Instance,
 * carrying workbook and worksheet unique ids, and they log any exception as a warning. AutoClose
 * and Dispose undo the setup.
 */
using ExcelDna.Integration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.Utils;
using NLog;
using Atom.Office.AddIn.Logs;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.MvpMsgArgs;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using Atom.Office.AddIn.AutoUpdate;

namespace Atom.Office.AddIn
{
    public partial class AddInControllerBase : IExcelAddIn, IDisposable
    {
        /// <summary>
        /// Captures the running Excel Application through Excel-DNA and casts it to the interop
        /// type. The event handlers use it for ActiveSheet, ActiveWorkbook and Selection, and
        /// Dispose releases it.
        /// </summary>
        public AddInControllerBase()
        {
            _app = (Microsoft.Office.Interop.Excel.Application)ExcelDna.Integration.ExcelDnaUtil.Application;
        }

        /// <summary>
        /// Holds the result of the last ValidateLicense run. AutoOpen and RefreshLicenseStatus set
        /// it.
        /// </summary>
        public Result<int> IsValidLicense => _isValidLicense;

        /// <summary>
        /// Has to be set before AutoOpen, because AutoOpen passes _logFilePath to AddInLoggerConfig
        /// when it builds the logger.
        /// </summary>
        protected string LogFilePath { get => _logFilePath; set => _logFilePath = value; }

        /// <summary>
        /// Resets the shared container and clears the static flag, so a later AutoOpen registers
        /// everything again from scratch.
        /// </summary>
        public void AutoClose()
        {
            _ioc.Reset();
            UnsubscribeExelAppEvents();
            _autoOpenCompleted = false;
        }

        public void AutoOpen()
        {
            // Add-In vs RibbonCOM : AutoOpen is invoked twice (if the addin manager is started, as two add-in are installed at the same time), we prevent this here.
            if (_autoOpenCompleted)
                return;
            // Set before any work so a second AutoOpen call returns at once. The flag is static
            // and is cleared only by AutoClose, so if a later step throws, AutoOpen will not run
            // again until the add-in is closed.
            _autoOpenCompleted = true;

            // The logger is built first because InitializeServices registers this instance and
            // ValidateLicense writes to it.
            var loggerConfig = new AddInLoggerConfig(_logFilePath, "RCTADDINLOGFILE");
            _logger = loggerConfig.Logger;

            // The base InitializeServices ends by building the container. InitializeRibbons later
            // receives _ioc.ServiceProvider, so registrations have to be in place before this
            // build.
            InitializeServices(_ioc.ServiceCollection);
            InitializeProxyServices();
            InitializeKnownTypes();

            ValidateLicense();
            // The update dialog needs a successful license and a true CheckNewVersion. The base
            // CheckNewVersion returns false, so only an override can make the dialog appear.
            if (_isValidLicense.IsSuccess && CheckNewVersion())
                DialogHelper.ShowModalOkOnlyDialog(_app, "New version", "A new version of the LorroRix Add-in is available." + Environment.NewLine +
                                                                        "To perform the update:" + Environment.NewLine +
                                                                        "- close Excel" + Environment.NewLine +
                                                                        "- from LorroRix, run Tools/Install Excel Add-in");

            // Subclasses fill _ribbonAddIns here, and each entry is then loaded as a COM add-in.
            // The base hook adds nothing, so the loop does nothing unless it is overridden.
            InitializeRibbons(_ioc.ServiceProvider, _ribbonAddIns);
            foreach (var ribbonAddIn in _ribbonAddIns)
            {
                ExcelComAddInHelper.LoadComAddIn(ribbonAddIn);
            }

            _logger.Info("Add in loaded.");

            // Events are subscribed last, so the handlers only fire once the logger and services
            // exist.
            SubscribeExcelAppEvents();
        }
        /// <summary>
        /// Runs the license check again and calls SubscribeExcelAppEvents again. It does not
        /// rebuild services or ribbons.
        /// </summary>
        public void RefreshLicenseStatus()
        {
            ValidateLicense();
            SubscribeExcelAppEvents();
        }

        #region IDisposable implementation

        public void Dispose()
        {
            // On ne change pas ce code. Placez le code de nettoyage dans la méthode 'Dispose(bool disposing)'
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// The base version always fails with an empty message, so IsValidLicense is never a
        /// success unless a subclass overrides this method.
        /// </summary>
        protected virtual Result<int> CheckLicense()
        {
            return Result.Fail<int>(string.Empty); // No error message, as it will be displayed on LorroRix UI
        }

        protected virtual bool CheckNewVersion()
        {
            return false;
        }

        /// <summary>
        /// Registers this XLL in Excel's AddIns list and marks it installed, so Excel loads it at
        /// startup. If an entry with the same full name is already installed, nothing changes.
        /// </summary>
        protected virtual void InstallAddin()
        {
            try
            {
                // xlGetName returns the full path of the calling XLL. That path is compared with
                // each AddIn.FullName.
                var addinFullName = (string)XlCall.Excel(XlCall.xlGetName);
                var excelApp = (Microsoft.Office.Interop.Excel.Application)ExcelDnaUtil.Application;
                if (excelApp.AddIns != null)
                {
                    var doInstall = true;
                    Microsoft.Office.Interop.Excel.AddIn preInstalledAddIn = null;
                    foreach (Microsoft.Office.Interop.Excel.AddIn preInstalledItem in excelApp.AddIns)
                    {
                        if (preInstalledItem.FullName == addinFullName)
                        {
                            preInstalledAddIn = preInstalledItem;
                            // A match that is not yet installed is kept so that it can be reused.
                            // Adding it a second time would create a duplicate entry.
                            if (!preInstalledItem.Installed)
                                break;

                            doInstall = false;
                            break;
                        }
                    }

                    if (doInstall)
                    {
                        if (excelApp.Workbooks == null || excelApp.Workbooks.Count == 0)
                            excelApp.Workbooks.Add(Type.Missing); // Add empty workbook so that excel does not show the open file dialog
                        // An existing entry is only switched to Installed. A new entry is added
                        // with CopyFile set to false, so Excel points at the file where it is now.
                        if (preInstalledAddIn != null)
                            preInstalledAddIn.Installed = true; // Force auto open : for the moment, LorroRix does not use ribbon buttons, so the "install" will never be activated.
                                                                // Auto open can be changed to false here, using addin.AutoLoad = value
                        else
                            excelApp.AddIns.Add(addinFullName, false).Installed = true; // Force auto open : for the moment, LorroRix does not use ribbon buttons, so the "install" will never be activated
                                                                                        // Auto open can be changed to false here, using addin.AutoLoad = value
                    }
                }
            }
            catch (Exception exn)
            {
                // Installation is best-effort. Any failure, including COM errors, is logged as a
                // warning and swallowed.
                _logger.Warn("Addin install error: " + exn.Message);
            }
        }

        /// <summary>
        /// Runs only once, guarded by _disposedValue. With disposing true and an application
        /// present, it closes the add-in, then lets pending finalizers run, then releases the
        /// Application RCW. With disposing false, only the flag is set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    if (_app != null)
                    {
                        AutoClose();
                        GC.Collect();
                        // Collecting and waiting for finalizers lets COM wrappers that are no
                        // longer referenced be released before the Application itself.
                        GC.WaitForPendingFinalizers();
                        if (Marshal.IsComObject(_app)) Marshal.ReleaseComObject(_app);
                    }
                    _app = null;
                }
                _disposedValue = true;
            }
        }

        /// <summary>
        /// Registers the logger instance, the message manager instance and three singleton types,
        /// then builds the container. _logger must already be assigned, which AutoOpen does before
        /// calling here.
        /// </summary>
        protected virtual void InitializeServices(ServiceCollection serviceCollection)
        {
            serviceCollection.AddSingleton<NLog.ILogger>(_logger);
            serviceCollection.AddSingleton(MvpMsgManager.Instance);
            serviceCollection.AddSingleton<CallItemManager>();
            serviceCollection.AddSingleton<AddInService>();
            serviceCollection.AddSingleton<Atom.Office.AddIn.AutoUpdate.ServiceAutoUpdate>();
            _ioc.Build();
        }

        protected virtual void InitializeProxyServices()
        { }

        protected virtual void InitializeRibbons(ServiceProvider serviceProvider, List<ExcelComAddIn> ribbonAddIns)
        {

        }

        protected virtual void InitializeKnownTypes() { }

        /// <summary>
        /// Stores whatever CheckLicense returns. On failure it logs the fixed text, but the stored
        /// result keeps CheckLicense's own message. For example, the base version returns Fail(""),
        /// so IsValidLicense holds an empty message while the log shows the generic sentence.
        /// </summary>
        private void ValidateLicense()
        {
            var errorInvalidLicense = "You doesn't own the minimum license level required to use the Excel Add In.";
            _isValidLicense = Result.Fail<int>(errorInvalidLicense);
            try
            {
                _isValidLicense = CheckLicense();
                if (!_isValidLicense.IsSuccess)
                    _logger.Info(errorInvalidLicense);
            }
            catch (Exception e)
            {
                // An exception replaces the generic message with one pointing the user at
                // LorroRix.
                _isValidLicense = Result.Fail<int>("Error raised when checking the license. Please check LorroRix is started.");
                _logger.Warn("CheckLicense : " + e.Message);

            }
        }

        #region Excel Events

        /// <summary>
        /// Non-worksheet sheets, such as charts, fail the cast and send nothing. For worksheets,
        /// the parent workbook id and the sheet id are sent as "SheetDeletedArg".
        /// </summary>
        private void AppSheetBeforeDelete(object worksheet)
        {
            try
            {
                var ws = worksheet as Microsoft.Office.Interop.Excel._Worksheet;
                if (ws?.Parent is Microsoft.Office.Interop.Excel.Workbook wb)
                {
                    MvpMsgManager.Instance.Send("SheetDeletedArg",
                        new SheetDeletedArg(
                            OfficeInteropHelper.GetWorkbookUniqueId(wb, false),
                            OfficeInteropHelper.GetWorksheetUniqueId(ws, false)));
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"{GetType().Name}.AppSheetBeforeDelete err: {e.Message}");
            }
        }

        /// <summary>
        /// A null workbook or an empty id sends nothing.
        /// </summary>
        private void AppWorkbookOpen(Microsoft.Office.Interop.Excel.Workbook workbook)
        {
            try
            {
                var workbookId = workbook != null ? OfficeInteropHelper.GetWorkbookUniqueId(workbook, false) : null;
                if (!String.IsNullOrEmpty(workbookId))
                {
                    MvpMsgManager.Instance.Send("WorkbookOpenArg", new WorkbookOpenArg(workbookId));
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"{GetType().Name}.AppWorkbookOpen err: {e.Message}");
            }
        }

        /// <summary>
        /// cancel is never set, so the save always goes ahead. The handler only announces
        /// "WorkbookSavingArg".
        /// </summary>
        private void AppWorkbookBeforeSave(Microsoft.Office.Interop.Excel.Workbook wb, bool saveAsUI, ref bool cancel)
        {
            try
            {
                var workbookId = wb != null ? OfficeInteropHelper.GetWorkbookUniqueId(wb, false) : null;
                if (!String.IsNullOrEmpty(workbookId))
                {
                    MvpMsgManager.Instance.Send("WorkbookSavingArg", new WorkbookSavingArg(workbookId));
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"{GetType().Name}.AppWorkbookOpen err: {e.Message}");
            }
        }

        /// <summary>
        /// Changes are ignored while MenuCallScope.MenuIsCalling is true. The worksheet is taken
        /// from target.Parent instead of the ws argument, and the message is sent only when both
        /// ids are non-empty.
        /// </summary>
        private void AppSheetChange(object ws, Microsoft.Office.Interop.Excel.Range target)
        {
            try
            {
                if (MenuCallScope.MenuIsCalling)
                    return;
                if ((target?.Parent as Microsoft.Office.Interop.Excel._Worksheet) is Microsoft.Office.Interop.Excel._Worksheet excelWorksheet)
                {
                    var workbookUid = OfficeInteropHelper.GetWorkbookUniqueId(excelWorksheet.Parent as Microsoft.Office.Interop.Excel.Workbook, false);
                    var worksheetUid = OfficeInteropHelper.GetWorksheetUniqueId(excelWorksheet, false);
                    if (!String.IsNullOrEmpty(workbookUid) && !String.IsNullOrEmpty(worksheetUid))
                    {
                        MvpMsgManager.Instance.Send("SheetCellChangedArg", new SheetCellChangedArg(target, workbookUid, worksheetUid));
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"{GetType().Name}.AppSheetChange err: {e.Message}");
            }
        }

        /// <summary>
        /// Only acts for the active sheet, and takes the workbook id from ActiveWorkbook. Unlike
        /// AppSheetChange, it does not check whether the ids are empty.
        /// </summary>
        private void AppSheetSelectionChange(object ws, Microsoft.Office.Interop.Excel.Range target)
        {
            try
            {
                if (MenuCallScope.MenuIsCalling)
                    return;
                if (ws is Microsoft.Office.Interop.Excel._Worksheet excelWorksheet && excelWorksheet == _app.ActiveSheet)
                {
                    MvpMsgManager.Instance.Send("SheetSelectionChangedArg", new SheetSelectionChangedArg(target, OfficeInteropHelper.GetWorkbookUniqueId(_app.ActiveWorkbook, false), OfficeInteropHelper.GetWorksheetUniqueId(excelWorksheet, false)));
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"{GetType().Name}.AppSheetSelectionChange err: {e.Message}");
            }
        }

        /// <summary>
        /// Activating a sheet sends the same "SheetSelectionChangedArg" message, carrying the
        /// current selection. If the selection is not a Range, for example a shape, r is null and
        /// null is sent.
        /// </summary>
        private void App_SheetActivate(object sh)
        {
            try
            {
                if (MenuCallScope.MenuIsCalling)
                    return;
                if (sh is Microsoft.Office.Interop.Excel._Worksheet excelWorksheet && excelWorksheet == _app.ActiveSheet)
                {
                    var r = _app.Selection as Microsoft.Office.Interop.Excel.Range;
                    MvpMsgManager.Instance.Send("SheetSelectionChangedArg", new SheetSelectionChangedArg(r, OfficeInteropHelper.GetWorkbookUniqueId(_app.ActiveWorkbook, false), OfficeInteropHelper.GetWorksheetUniqueId(excelWorksheet, false)));
                }
            }
            catch (Exception e)
            {
                _logger.Warn($"{GetType().Name}.App_SheetActivate err: {e.Message}");
            }
        }

        #endregion // Excel Events

        private Logger _logger;
        private Microsoft.Office.Interop.Excel.Application _app;
        private bool _disposedValue;
        private string _logFilePath;
        private Result<int> _isValidLicense;
        private List<ExcelComAddIn> _ribbonAddIns = new List<ExcelComAddIn>();

        /// <summary>
        /// Static, so every instance shares one container. AutoClose resets it.
        /// </summary>
        private static readonly SimpleDependencyInjection _ioc = SimpleDependencyInjection.Instance;
        /// <summary>
        /// Static guard against a repeated AutoOpen. Only AutoClose clears it.
        /// </summary>
        private static bool _autoOpenCompleted = false;
    }
}
