/*
 * Keeps a per-workbook list of call items (a menu's item, tagged with the workbook and worksheet
 * it ran on) in step with what is in Excel. The constructor subscribes this object to message
 * names, and OnMvpMsgreceived routes each message to saving, loading, pruning or deleting entries
 * in the shared CallItemManager. SaveUserCall writes the workbook's whole list back into the
 * workbook through SaveConfig, and LoadUserCalls reads it back with LoadConfig when a workbook
 * opens. The handler also refreshes the license and pushes a ribbon visibility message. When Excel
 * is closing, it releases the Excel COM application and disposes the add-in controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.MvpMsgArgs;
using Atom.Office.AddIn.Utils;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using ExcelDna.Integration;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using Excel = Microsoft.Office.Interop.Excel;

namespace Atom.Office.AddIn
{
    /// <summary>
    /// Represents a service that provides additional functionality for an Excel add-in.
    /// </summary>
    public class AddInService : IMvpMsgObject
    {
        #region private members
        private readonly NLog.ILogger _logger;
        private readonly MvpMsgManager _eventManager;
        private readonly CallItemManager _callItemManager;
        /// <summary>
        /// Taken once from ExcelDna at construction, then released and set to null when
        /// ExcelAppClosing is handled.
        /// </summary>
        private Excel.Application _app;
        #endregion

        #region construstor
        /// <summary>
        /// Represents a service that provides additional functionality for an Excel add-in.
        /// </summary>
        public AddInService(NLog.ILogger logger, MvpMsgManager eventManager, CallItemManager callItemManager)
        {
            _logger = logger;
            _callItemManager = callItemManager;
            _eventManager = eventManager;
            _app = (Excel.Application)ExcelDnaUtil.Application;

            // Each key is a type name, and OnMvpMsgreceived switches on the same nameof values, so
            // a renamed args type must match in both places. License validation and app closing
            // register with MsgPriority.Before, and the rest register with Normal.
            _eventManager.Subscribe(nameof(ValidateLicenseArg), this, MsgPriority.Before);
            _eventManager.Subscribe(nameof(SheetCellChangedArg), this, MsgPriority.Normal);
            _eventManager.Subscribe(nameof(SendMenuCalledArgs), this, MsgPriority.Normal);
            _eventManager.Subscribe(nameof(WorkbookOpenArg), this, MsgPriority.Normal);
            _eventManager.Subscribe(nameof(SheetDeletedArg), this, MsgPriority.Normal);
            _eventManager.Subscribe(nameof(ExcelAppClosing), this, MsgPriority.Before);

        }

        #endregion

        #region public properties
        /// <summary>
        /// Gets the Excel application instance associated with the Atom Add-In service.
        /// </summary>
        public Excel.Application App => _app;

        /// <summary>
        /// Gets the CallItemManager instance associated with the Atom Add-In service.
        /// The CallItemManager is responsible for managing call items in the Excel application.
        /// </summary>
        public CallItemManager CallItemManager => _callItemManager;
        #endregion
        #region public methods
        /// <summary>
        /// Saves the user call and updates the corresponding worksheets with the new call data.
        /// </summary>
        /// <param name="callArgs">The arguments for the send menu called event.</param>
        public void SaveUserCall(SendMenuCalledArgs? callArgs)
        {
            try
            {
                // A call without an ItemId cannot be matched to a table later, so it is ignored
                // rather than stored.
                if (callArgs == null || callArgs.CallItem?.ItemId == null)
                    return;
                // Both IDs come from whatever workbook and sheet are active. If the active sheet
                // is not a _Worksheet, such as a chart sheet, the cast yields null and the method
                // returns without saving.
                var workbookId = _app.ActiveWorkbook.GetWorkbookUniqueId();
                var worksheetId = (_app.ActiveSheet as Excel._Worksheet)?.GetWorksheetUniqueId();
                if (string.IsNullOrEmpty(workbookId) || string.IsNullOrEmpty(worksheetId))
                    return;

                // The IDs are stamped onto the item before AddOrReplace, so the manager stores it
                // under this workbook and sheet.
                var callItem = callArgs.CallItem;
                callItem.WorksheetId = worksheetId;
                callItem.WorkbookId = workbookId;
                _callItemManager.AddOrReplace(workbookId, callItem);
                // The full list for the workbook is serialized after every change, so the stored
                // config matches the manager at this point.
                _app.ActiveWorkbook.SaveConfig(_callItemManager.CallItems(workbookId));
            }
            catch (Exception ex)
            {
                // Errors are logged as warnings and not rethrown. Each public entry point here
                // follows this pattern, so Excel event flow is never interrupted.
                _logger.Warn(GetType().Name +".SaveUserCall err: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes the call items associated with the specified workbook ID from the call item manager,
        /// if the corresponding worksheet or ListObject (table) does not exist in the workbook.
        /// </summary>
        /// <param name="workbookId">The unique ID of the workbook.</param>
        public void PruneUserCalls(string workbookId)
        {
            try
            {
                var workbook = _app.GetWorkbookByUniqueId(workbookId);
                // If the workbook is not open or has no worksheets, the method prunes nothing.
                if (workbook?.Worksheets == null ) return;
                if (_callItemManager.TryGetValue(workbookId, out var callItems))
                {
                    if (callItems != null)
                    {
                        // Collects the calls whose sheet or table is gone; those are the ones
                        // deleted below.
                        var staleCalls = new List<CallItem>();
                        foreach (var item in callItems)
                        {
                            bool isActive = false;
                            // The lookup uses the item's own WorkbookId and WorksheetId, not the
                            // workbookId parameter. A call survives only if its worksheet still
                            // exists and still has a table matching its ItemId.
                            var worksheet = _app.GetWorksheetByUniqueId(item.WorkbookId, item.WorksheetId);
                            if (worksheet != null && worksheet.FindTableByItemId(item.ItemId) != null)
                            {
                                isActive = true;
                            }
                            if (!isActive) staleCalls.Add(item);
                        }
                        // Deletion waits until the loop ends, so the manager is not changed while
                        // its items are being enumerated.
                        if (staleCalls.Count > 0)
                        {
                            foreach (var call in staleCalls)
                            {
                                // This deletion changes only the in-memory manager; nothing is
                                // written back with SaveConfig here.
                                _callItemManager.Delete(workbookId,call);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name +".PruneUserCalls err: " + ex.Message);
            }
        }

        /// <summary>
        /// Loads the user calls for the specified workbook.
        /// </summary>
        /// <param name="workbookId">The ID of the workbook.</param>
        public void LoadUserCalls(string workbookId)
        {
            try
            {
                var workbook = _app.GetWorkbookByUniqueId(workbookId);
                if (workbook == null) return;
                var configResult = workbook.LoadConfig<SerializableCallItemManager>();
                // If loading fails, the manager is left as it was for this workbook.
                if (configResult.IsSuccess)
                    _callItemManager.Restore(workbookId, configResult.Value,false);
            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name + ".LoadUserCalls err: " + ex.Message);
            }
        }
        #endregion
        #region  IMvpMsgObject Members
        /// <summary>
        /// Handles the received Mvp message.
        /// </summary>
        /// <param name="message">The message received.</param>
        /// <param name="args">The arguments passed with the message.</param>
        public void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                switch (message)
                {
                    case nameof(ValidateLicenseArg):
                        // The controller comes from the service provider, and its license status
                        // is refreshed right away, before the ribbon update is queued.
                        var addinCrl = SimpleDependencyInjection.Instance.ServiceProvider.GetService<AddInControllerBase>();
                        addinCrl!.RefreshLicenseStatus();
                        // QueueAsMacro defers the send until Excel can run it in a macro context.
                        // The message string is the name RibbonControllerBase subscribes to as
                        // UpdateRibbonMenuVisibilityArgs, and it carries the license result's
                        // success flag and value.
                        ExcelAsyncUtil.QueueAsMacro(() =>
                        {
                            SendMvpMsg("UpdateRibbonMenuVisibilityArgs", new UpdateRibbonMenuVisibilityArgs(addinCrl!.IsValidLicense.IsSuccess, addinCrl.IsValidLicense.Value));
                        });
                        break;
                    case nameof(ExcelAppClosing):
                        // Collecting and running pending finalizers first lets other runtime
                        // wrappers let go of Excel objects before the application reference itself
                        // is released.
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        if (System.Runtime.InteropServices.Marshal.IsComObject(_app)) System.Runtime.InteropServices.Marshal.ReleaseComObject(_app);
                        // After this, any handler or method that touches _app throws, and the
                        // exception is logged by its catch block.
                        _app = null!;
                        var addInController = SimpleDependencyInjection.Instance.ServiceProvider.GetService<AddInControllerBase>();
                        if (addInController != null)
                        {
                            addInController.Dispose();
                        }
                        _logger.Info("Released App COM object.");
                        break;
                    case nameof(SheetCellChangedArg):
                        var save = false;
                        if (args is SheetCellChangedArg e)
                        {
                            // "$1:$1048576" is the A1 address of every row of a sheet, so a change
                            // covering the whole sheet drops all calls on that worksheet and marks
                            // the list to be saved.
                            if (e.Range.get_Address(Type.Missing, Type.Missing, Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing) == ("$1:$1048576"))
                            {
                                _callItemManager.DeleteByWorksheetId(e.WorkbookId, e.WorksheetId);
                                save = true;

                            }
                            else
                            {
                                // For smaller ranges, only calls whose table can no longer be
                                // found on this worksheet are removed. That path leaves save
                                // false, so those removals are not written to the workbook config.
                                var userItems = _callItemManager.GetCallItemByWorksheetId(e.WorkbookId, e.WorksheetId);
                                if (userItems != null && userItems.Count() > 0)
                                {
                                    var worksheet = _app.GetWorksheetByUniqueId(e.WorkbookId, e.WorksheetId);
                                    if (worksheet?.ListObjects != null)
                                    {
                                        foreach (var userItem in userItems)
                                        {
                                            if (worksheet.FindTableByItemId(userItem.ItemId) == null)
                                                _callItemManager.Delete(e.WorkbookId, userItem);
                                        }
                                    }
                                }
                            }
                            // The list of e.WorkbookId is written into whichever workbook is
                            // active.
                            if (save) _app.ActiveWorkbook.SaveConfig(_callItemManager.CallItems(e.WorkbookId));
                        }
                        break;
                    case nameof(SendMenuCalledArgs):
                        if (args is SendMenuCalledArgs callArgs)
                        {
                            SaveUserCall(callArgs);
                        }
                        break;
                    case nameof(WorkbookOpenArg):
                        if (args is WorkbookOpenArg workbookOpenArg)
                        {
                            LoadUserCalls(workbookOpenArg.WorkbookId);
                        }
                        break;
                    case nameof(SheetDeletedArg):
                        if (args is SheetDeletedArg sheetDeletedArg)
                        {
                            // A deleted sheet loses all its calls in memory; no SaveConfig
                            // follows.
                            _callItemManager.DeleteByWorksheetId(sheetDeletedArg.WorkbookId, sheetDeletedArg.WorksheetId);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name + ".OnMvpMsgreceived err: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends an MVP (Model-View-Presenter) message.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="args">The arguments associated with the message.</param>
        public void SendMvpMsg(string message, object args)
        {
            // Guards against a missing manager, so sending with no manager does nothing instead of
            // throwing.
            if (_eventManager != null)
            {
                _eventManager.Send(message, args);
            }
        }
        #endregion
    }
}
