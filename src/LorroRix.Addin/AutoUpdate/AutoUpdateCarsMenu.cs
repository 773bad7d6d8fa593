/*
 * Rewrites a stored cars table in Excel with current data. The refresh goes ahead only when the
 * call item has an id, parameters are present, the item is a LorroRixCallItem and it was recorded
 * under the session that is current now. It then resolves the workbook and worksheet context saved
 * on the item and has ServiceCars write the selected fields for the current event id. Every
 * failure is logged as a warning and swallowed.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.AutoUpdate;
using Atom.Office.AddIn.DataManager;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using NLog;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.MenuGui;
using LorroRix.Addin.Services;
using System;

namespace LorroRix.Addin.AutoUpdate
{
    public class AutoUpdateCarsMenu : AutoUpdateObject<CarsMenuParameters>
    {
        private readonly ILogger _logger;
        private readonly AddInService _addInService;
        private readonly ServiceCars _serviceCars;
        private readonly SessionDataManager _sessionDataManager;

        public AutoUpdateCarsMenu(
            ILogger logger,
            ServiceCars serviceCars,
            SessionDataManager sessionDataManager,
            AddInService addInService
        )
        {
            _logger = logger;
            _serviceCars = serviceCars;
            _sessionDataManager = sessionDataManager;
            _addInService = addInService;
        }

        /// <summary>
        /// Each guard below returns silently, so a call item that does not qualify leaves the sheet
        /// unchanged and raises no error.
        /// </summary>
        protected override void UpdateData(CallItem callItem, CarsMenuParameters parameters)
        {
            try
            {
                // check if ref is set or not
                if (string.IsNullOrEmpty(callItem?.ItemId) || parameters == null)
                {
                    return;
                }

                // Only LorroRixCallItem carries a SessionId, so call items of any other type
                // cannot be checked against the session and are skipped.
                if (callItem is not LorroRixCallItem item)
                {
                    return;
                }

                var currentSessionId = _sessionDataManager.SessionId;
                // A table built under another session is not rewritten with the current session's
                // cars.
                if (item.SessionId != currentSessionId)
                {
                    return;
                }

                // The context is found from the ids saved on the call item, not from the current
                // selection, and it is disposed once the write finishes.
                using (var context = Atom.Office.AddIn.Utils.ExcelHelpers.OfficeInteropHelper.FindContext(
                    _addInService.App,
                    callItem.WorkbookId,
                    callItem.WorksheetId
                ))
                {
                    _serviceCars.SetCarsInExcel(
                        context,
                        item.ItemId,
                        _sessionDataManager.EventId,
                        parameters.SelectedFields,
                        true
                    );
                }
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, so the caller never sees a failure.
                _logger.Warn(this.GetType().Name + ".UpdateData err: " + ex.Message);
            }
        }
    }
}
