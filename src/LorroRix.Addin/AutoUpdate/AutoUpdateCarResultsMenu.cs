/*
 * Rewrites a car-results worksheet during auto-update. When UpdateData runs, it screens the call
 * item and requires its session to match the one SessionDataManager currently holds. It then finds
 * the workbook and worksheet named by the item in the add-in's Excel application and has
 * ServiceLaps write the selected result fields there. A failure at any step is logged as a warning
 * and not rethrown.
 */
using System;
using Atom.Office.AddIn;
using Atom.Office.AddIn.AutoUpdate;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using NLog;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.MenuGui;
using LorroRix.Addin.Services;

namespace LorroRix.Addin.AutoUpdate
{
    public class AutoUpdateCarResultsMenu : AutoUpdateObject<CarResultsMenuParameters>
    {
        readonly ILogger _logger;
        private readonly AddInService _addInService;

        private readonly SessionDataManager _sessionDataManager;
        private readonly ServiceLaps _serviceLaps;
                
        public AutoUpdateCarResultsMenu(ILogger logger,
            ServiceLaps serviceLaps,
            SessionDataManager sessionDataManager,
            AddInService addInService)
        {
            _logger = logger;
            _serviceLaps = serviceLaps;
            _sessionDataManager = sessionDataManager;
            _addInService = addInService;
        }
        
        /// <summary>
        /// The sheet is skipped when the item has no id, is not a LorroRixCallItem, or belongs to a
        /// session other than the current one. This keeps sheets from older sessions from being
        /// overwritten.
        /// </summary>
        protected override void UpdateData(CallItem callItem, CarResultsMenuParameters parameters)
        {
            try
            {
                // The null-conditional also sends a null call item here. Parameters must exist
                // because their SelectedFields decide which result fields get written.
                if (string.IsNullOrEmpty(callItem?.ItemId) || parameters == null)
                {
                    return;
                }
                LorroRixCallItem lorroRixCallItem = callItem as LorroRixCallItem;
                if (lorroRixCallItem == null)
                {
                    return;
                }

                if (lorroRixCallItem.SessionId != _sessionDataManager.SessionId) return;
                
                // The Excel context is disposed as soon as the write returns, even when the write
                // throws.
                using (var excelContext = OfficeInteropHelper.FindContext(_addInService.App, callItem.WorkbookId, callItem.WorksheetId))
                {
                    this._serviceLaps.SetCarResultsInExcel(excelContext, lorroRixCallItem.ItemId, lorroRixCallItem.SessionId, parameters.SelectedFields, true, true);
                }
           
            }
            catch (Exception e)
            {
                // Only the exception message is logged, not its stack trace, and the refresh
                // simply ends for this item.
                _logger.Warn(this.GetType().Name + ".UpdateData err: " + e.Message);
            }

        }

    }
}
