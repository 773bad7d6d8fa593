/*
 * Refreshes an auto-updating stints table for one car. UpdateData checks the call item and
 * parameters, checks that the item is a LorroRixCallItem from the current session, and checks that
 * the car number maps to a car in the current event. It then finds the table's own workbook and
 * worksheet and has the stints service write there. A failed check returns and leaves the table
 * unchanged.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.AutoUpdate;
using Atom.Office.AddIn.DataManager;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.MenuGui;
using LorroRix.Addin.Services;
using System;

namespace LorroRix.Addin.AutoUpdate
{
    /// <summary>
    /// Refreshes a stints table for one car. This has the same structure as the laps refresh, with
    /// stints instead of laps.
    /// </summary>
    public class AutoUpdateStintsMenu : AutoUpdateObject<StintsMenuParameters>
    {
        private readonly NLog.ILogger _logger;
        private readonly AddInService _addInService;
        private readonly ServiceCars _serviceCars;
        private readonly SessionDataManager _sessionDataManager;
        private readonly ServiceStints _serviceStints;

        public AutoUpdateStintsMenu(
            NLog.ILogger logger,
            ServiceStints serviceStints,
            ServiceCars serviceCars,
            SessionDataManager sessionDataManager,
            AddInService addInService
        )
        {
            _logger = logger;
            _serviceStints = serviceStints;
            _serviceCars = serviceCars;
            _sessionDataManager = sessionDataManager;
            _addInService = addInService;
        }

        protected override void UpdateData(CallItem callItem, StintsMenuParameters parameters)
        {
            try
            {
                // A null call item, an empty item id or missing parameters leaves nothing to
                // refresh.
                if (string.IsNullOrEmpty(callItem?.ItemId) || parameters == null)
                {
                    return;
                }

                // Only a LorroRixCallItem carries the session id that the next check compares.
                if (callItem is not LorroRixCallItem item)
                {
                    return;
                }

                // A table built for another session is left as it is.
                long currentSessionId = _sessionDataManager.SessionId;
                if (item.SessionId != currentSessionId)
                {
                    return;
                }

                // If the car number has no car in the current event, return and keep the old rows.
                LorroRix.Client.WebApiProxy.Car car = _serviceCars.GetCarByCarNumAndEventId(parameters.CarNumber, _sessionDataManager.EventId);
                if (car == null)
                {
                    return;
                }

                // The context comes from the ids stored with the item, not from the active sheet,
                // and is disposed once the stints are written.
                using (var context = Atom.Office.AddIn.Utils.ExcelHelpers.OfficeInteropHelper.FindContext(
                    _addInService.App,
                    callItem.WorkbookId,
                    callItem.WorksheetId
                ))
                {
                    // item.SessionId equals the current session here, because of the check above.
                    _serviceStints.SetCarStintsInExcel(
                        context,
                        item.ItemId,
                        item.SessionId,
                        car.Id,
                        parameters.SelectedFields,
                        true
                    );
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the caller sees no failure from
                // this refresh.
                _logger.Warn(this.GetType().Name + ".UpdateData err: " + ex.Message);
            }
        }
    }
}
