/*
 * Loads a car's stints and writes them into an Excel table. GetCarStints reads the stint data
 * manager's cache unless dataFromServer is set. On an empty or null result it calls the web API
 * and stores the reply in the manager, and any exception is logged and returns an empty sequence.
 * SetCarStintsInExcel builds a table from StintWrapper's mapping and the chosen fields. It then
 * updates the table found by item id, or creates one at the context range unless updateOnly is
 * set.
 */
using Atom.Office.AddIn.Utils.ExcelHelpers;
using Microsoft.Office.Interop.Excel;
using NLog;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.ModelWrapper;
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.Services;

public class ServiceStints(
    ILogger logger,
    StintDataManager stintDataManager,
    ServiceApiProxy serviceApiProxy)
{
    private readonly ILogger _logger = logger;
    private readonly StintDataManager _stintDataManager = stintDataManager;
    private readonly ServiceApiProxy _serviceApiProxy = serviceApiProxy;

    public IEnumerable<Stint> GetCarStints(long carId, long sessionId, bool dataFromServer)
    {
        IEnumerable<Stint> stints = [];

        try
        {
            if (!dataFromServer) {
                stints = _stintDataManager.GetStints(carId, sessionId);
            }

            if (stints == null || stints.Count() == 0)
            {
                // The server query uses only carId; sessionId only selects the cached stints.
                stints = _serviceApiProxy.StintsApi.Stint_GetStints2(carId);
                if (stints != null)
                {
                    // An empty reply is stored as well; a null reply is not stored and is returned
                    // as null.
                    _stintDataManager.SetValues(stints);
                }
            }

            return stints;
        }
        catch (Exception ex)
        {
            _logger.Warn($"{GetType().Name}.GetCarStints err: {ex.Message}");
            return [];
        }
    }

    public void SetCarStintsInExcel(ExcelContext ctx, string itemId, long sessionId, long carId, IEnumerable<string> selectedFields, bool dataFromServer, bool updateOnly = false)
    {
        // Only carId is validated; a zero or negative id writes nothing.
        if (carId <= 0)
        {
            return;
        }

        if (ctx?.Worksheet == null || string.IsNullOrEmpty(itemId))
        {
            return;
        }

        // The ?? [] catches the null that GetCarStints passes on from a null server reply.
        IEnumerable<Stint> stints = GetCarStints(carId, sessionId, dataFromServer) ?? [];

        TableDataObject<Stint> tableData = new TableDataObject<Stint>(itemId, stints, new StintWrapper().PropertiesMapping, selectedFields);

        var lo = OfficeInteropHelper.FindTableByItemId(ctx.Worksheet, itemId);
        if (lo == null)
        {
            // With updateOnly, a table missing from the sheet is not recreated.
            if (updateOnly)
            {
                return;
            }

            lo = OfficeInteropHelper.CreateTable<Stint>(ctx.Worksheet, ctx.Range, tableData);
        }
        else
        {
            OfficeInteropHelper.UpdataData(lo, tableData);
        }
    }
}
