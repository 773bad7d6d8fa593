/*
 * Rewrites a stored laps table in Excel for one car. The checks mirror the cars refresh: the call
 * item needs an id, parameters must be present, the item must be a LorroRixCallItem, and its
 * session must match the current one. The car number stored in the parameters is then resolved to
 * a car within the current event. ServiceLaps writes that car's laps with the selected fields into
 * the workbook and worksheet saved on the item. Any exception is logged and swallowed.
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
    public class AutoUpdateLapsMenu : AutoUpdateObject<LapsMenuParameters>
    {
        private readonly NLog.ILogger _logger;
        private readonly AddInService _addInService;
        private readonly ServiceCars _serviceCars;
        private readonly SessionDataManager _sessionDataManager;
        private readonly ServiceLaps _serviceLaps;

        public AutoUpdateLapsMenu(
            NLog.ILogger logger,
            ServiceLaps serviceLaps,
            ServiceCars serviceCars,
            SessionDataManager sessionDataManager,
            AddInService addInService
        )
        {
            _logger = logger;
            _serviceLaps = serviceLaps;
            _serviceCars = serviceCars;
            _sessionDataManager = sessionDataManager;
            _addInService = addInService;
        }

        protected override void UpdateData(CallItem callItem, LapsMenuParameters parameters)
        {
            try
            {
                // A missing item id or missing parameters ends the refresh with nothing written.
                if (string.IsNullOrEmpty(callItem?.ItemId) || parameters == null)
                {
                    return;
                }

                if (callItem is not LorroRixCallItem item)
                {
                    return;
                }

                // A table recorded under another session is left as it is.
                long currentSessionId = _sessionDataManager.SessionId;
                if (item.SessionId != currentSessionId)
                {
                    return;
                }

                // The parameters store a car number, not an id, so the car is looked up by that
                // number within the current event. If the car is not found, nothing is written.
                LorroRix.Client.WebApiProxy.Car car = _serviceCars.GetCarByCarNumAndEventId(parameters.CarNumber, _sessionDataManager.EventId);
                if (car == null)
                {
                    return;
                }

                using (var context = Atom.Office.AddIn.Utils.ExcelHelpers.OfficeInteropHelper.FindContext(
                    _addInService.App,
                    callItem.WorkbookId,
                    callItem.WorksheetId
                ))
                {
                    // Passing item.SessionId is the same as passing the current session, since the
                    // check above has already matched them.
                    _serviceLaps.SetCarLapsInExcel(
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
                // Only the message is logged, not the stack trace, and the exception does not
                // propagate.
                _logger.Warn(this.GetType().Name + ".UpdateData err: " + ex.Message);
            }
        }
    }
}
