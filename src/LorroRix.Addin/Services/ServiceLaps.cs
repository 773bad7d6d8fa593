/*
 * Loads laps, car results and car gaps, and writes each set into an Excel table. Every Get method
 * reads its data manager's cache first unless told to go to the server. When that read gives
 * nothing, it calls the web API and stores the reply back in the manager. Every Set method checks
 * its input, fetches through the matching Get method, and builds a TableDataObject from the row
 * type's wrapper mapping and the chosen fields. It then updates the table found by item id on the
 * sheet, or creates one at the context range.
 */
using Atom.Office.AddIn.Utils.ExcelHelpers;
using Microsoft.Office.Interop.Excel;
using NLog;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.ModelWrapper;
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.Services;

public class ServiceLaps(
    ILogger logger,
    LapDataManager lapDataManager,
    CarResultDataManager carResultDataManager,
    CarGapDataManager carGapDataManager,
    ServiceApiProxy serviceApiProxy)
{
    private readonly ILogger _logger = logger;
    private readonly LapDataManager _lapDataManager = lapDataManager;
    private readonly CarResultDataManager _carResultDataManager = carResultDataManager;
    private readonly CarGapDataManager _carGapDataManager = carGapDataManager;
    private readonly ServiceApiProxy _serviceApiProxy = serviceApiProxy;

    /// <summary>
    /// Returns cached laps for the car and session, or falls back to the server. Any exception is
    /// logged and gives an empty sequence instead.
    /// </summary>
    public IEnumerable<Lap> GetCarLaps(long carId, long sessionId, bool dataFromServer)
    {
        IEnumerable<Lap> laps = [];

        try
        {
            // When dataFromServer is true, laps stays empty, so the check below always forces the
            // server call.
            if (!dataFromServer) {
                laps = _lapDataManager.GetLaps(carId, sessionId);
            }

            if (laps == null || laps.Count() == 0)
            {
                // The server query uses only carId; sessionId matters only for the cache lookup.
                laps = _serviceApiProxy.LapsApi.Laps_GetCompletedLaps(carId);
                if (laps != null)
                {
                    // An empty reply is still stored; only a null reply is skipped, and that null
                    // is then returned to the caller.
                    _lapDataManager.SetValues(laps);
                }
            }

            return laps;
        }
        catch (Exception ex)
        {
            _logger.Warn($"{GetType().Name}.GetCarLaps err: {ex.Message}");
            return [];
        }
    }

    /// <summary>
    /// updateOnly lets a refresh rewrite tables that already exist without placing new ones.
    /// </summary>
    public void SetCarLapsInExcel(ExcelContext ctx, string itemId, long sessionId, long carId, IEnumerable<string> selectedFields, bool dataFromServer, bool updateOnly = false)
    {
        // Only carId is validated here; sessionId goes through unchecked.
        if (carId <= 0)
        {
            return;
        }

        if (ctx?.Worksheet == null || string.IsNullOrEmpty(itemId))
        {
            return;
        }

        // The ?? [] covers the null that GetCarLaps returns when the server replies with null.
        IEnumerable<Lap> laps = GetCarLaps(carId, sessionId, dataFromServer) ?? [];

        // The wrapper mapping defines the available columns, and selectedFields picks which of
        // them the table shows.
        TableDataObject<Lap> tableData = new TableDataObject<Lap>(itemId, laps, new LapWrapper().PropertiesMapping, selectedFields);

        var lo = OfficeInteropHelper.FindTableByItemId(ctx.Worksheet, itemId);
        if (lo == null)
        {
            // With updateOnly, a missing table is left absent rather than created.
            if (updateOnly)
            {
                return;
            }

            lo = OfficeInteropHelper.CreateTable<Lap>(ctx.Worksheet, ctx.Range, tableData);
        }
        else
        {
            OfficeInteropHelper.UpdataData(lo, tableData);
        }
    }

    public IEnumerable<CarResult> GetCarResults( long sessionId, bool dataFromServer)
    {
        IEnumerable<CarResult> carResults = [];

        try
        {
            if (!dataFromServer)
            {
                carResults = _carResultDataManager.GetCarResults(sessionId);
            }

            if (carResults == null || carResults.Count() == 0)
            {
                // No session id is sent; the server returns its current results whatever sessionId
                // was asked for.
                carResults = _serviceApiProxy.LapsApi.Laps_GetCurrentCarResults();
                if (carResults != null)
                {
                    // A null rank sorts last through int.MaxValue, so ranks 2, null, 1 become 1,
                    // 2, null. ToArray fixes that order before it is cached and returned.
                    carResults = carResults.OrderBy(x => x.Rank ?? int.MaxValue).ToArray();
                    _carResultDataManager.SetValues(carResults);
                }
            }

            return carResults;
        }
        catch (Exception ex)
        {
            _logger.Warn($"{GetType().Name}.GetCarResults err: {ex.Message}");
            return [];
        }
    }

    public void SetCarResultsInExcel(ExcelContext ctx, string itemId, long sessionId, IEnumerable<string> selectedFields, bool dataFromServer, bool updateOnly = false)
    {
        // Results are keyed by session, so sessionId is checked here instead of a car id.
        if (sessionId <= 0)
        {
            return;
        }

        if (ctx?.Worksheet == null || string.IsNullOrEmpty(itemId))
        {
            return;
        }

        IEnumerable<CarResult> carResults = GetCarResults(sessionId, dataFromServer) ?? [];

        TableDataObject<CarResult> tableData = new TableDataObject<CarResult>(itemId, carResults, new CarResultWrapper().PropertiesMapping, selectedFields);

        var lo = OfficeInteropHelper.FindTableByItemId(ctx.Worksheet, itemId);
        if (lo == null)
        {
            if (updateOnly)
            {
                return;
            }

            lo = OfficeInteropHelper.CreateTable<CarResult>(ctx.Worksheet, ctx.Range, tableData);
        }
        else
        {
            OfficeInteropHelper.UpdataData(lo, tableData);
        }
    }

    public IEnumerable<CarGap> GetCarGaps(long sessionId, bool dataFromServer)
    {
        IEnumerable<CarGap> carGaps = [];

        try
        {
            if (!dataFromServer)
            {
                carGaps = _carGapDataManager.GetCarGaps(sessionId);
            }

            if (carGaps == null || carGaps.Count() == 0)
            {
                // The server call takes no filter and returns every car's gaps lap by lap.
                carGaps = _serviceApiProxy.LapsApi.Laps_GetAllCarGapsLapByLap();
                if (carGaps != null)
                {
                    _carGapDataManager.SetValues(carGaps);
                }
            }

            return carGaps;
        }
        catch (Exception ex)
        {
            _logger.Warn($"{GetType().Name}.GetCarGaps err: {ex.Message}");
            return [];
        }
    }

    public void SetCarGapsInExcel(ExcelContext ctx, string itemId, long sessionId, IEnumerable<string> selectedFields, bool dataFromServer, bool updateOnly = false)
    {
        if (sessionId <= 0)
        {
            return;
        }

        if (ctx?.Worksheet == null || string.IsNullOrEmpty(itemId))
        {
            return;
        }

        IEnumerable<CarGap> carGaps = GetCarGaps(sessionId, dataFromServer) ?? [];

        TableDataObject<CarGap> tableData = new TableDataObject<CarGap>(itemId, carGaps, new CarGapWrapper().PropertiesMapping, selectedFields);

        var lo = OfficeInteropHelper.FindTableByItemId(ctx.Worksheet, itemId);
        if (lo == null)
        {
            if (updateOnly)
            {
                return;
            }

            lo = OfficeInteropHelper.CreateTable<CarGap>(ctx.Worksheet, ctx.Range, tableData);
        }
        else
        {
            OfficeInteropHelper.UpdataData(lo, tableData);
        }
    }
}
