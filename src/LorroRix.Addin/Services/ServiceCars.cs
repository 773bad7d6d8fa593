/*
 * Fetches race cars either from the local CarDataManager store or from the server, and writes them
 * into an Excel table that is found by, or created for, an item id.
 */
using Atom.Office.AddIn.Utils.ExcelHelpers;
using Microsoft.Office.Interop.Excel;
using NLog;
using LorroRix.Addin.DataManager;
using LorroRix.Client.WebApiProxy;
using System;
using System.Collections.Generic;

namespace LorroRix.Addin.Services
{
    public class ServiceCars
    {
        private readonly ILogger _logger;
        private readonly CarDataManager _carDataManager;
        private readonly ServiceApiProxy _serviceApiProxy;

        public ServiceCars(ILogger logger, CarDataManager carDataManager, ServiceApiProxy serviceApiProxy)
        {
            _logger = logger;
            _carDataManager = carDataManager;
            _serviceApiProxy = serviceApiProxy;

        }

        /// <summary>
        /// Looks in the local store first unless fromApi is set. Otherwise, or on a local miss, it
        /// asks the server by car number alone and accepts the result only if its event matches.
        /// </summary>
        public Car GetCarByCarNumAndEventId(string carNumber, long eventId, bool fromApi = false)
        {
            // 先從本地資料庫取得Car資料
            var car = fromApi ? null : _carDataManager.GetCarByCarNumberAndEventId(carNumber, eventId);
            if (car == null)
            {
                // 如果本地資料庫沒有Car資料，則從Server取得
                car = _serviceApiProxy.CarsApi.Cars_GetCarByCarNumber(carNumber);
                // A server car with no EventId counts as event 0. For eventId 12 that car is
                // rejected and the method returns null. A car taken from the server is returned
                // without being stored locally.
                if (car == null || car.EventId.GetValueOrDefault() != eventId)
                {
                    return null;
                }
            }

            return car;
        }

        public void SetCarsInExcel(ExcelContext ctx, string itemId, long eventId, IEnumerable<string> selectedFields, bool dataFromServer, bool updateOnly = false)
        {
            try
            {
                // A null context, a context with no worksheet, or an empty itemId makes the call
                // do nothing.
                if (ctx?.Worksheet != null && !string.IsNullOrEmpty(itemId))
                {
                    IEnumerable<Car> carItems = null;
                    if (dataFromServer)
                    {
                        // A null server response becomes an empty list, which is still passed to
                        // SetValues. This branch uses the full server list with no eventId filter.
                        carItems = _serviceApiProxy.CarsApi.Cars_GetCars() ?? new List<Car>();
                        if (carItems != null)
                        {
                            // update 本機資料
                            _carDataManager.SetValues(carItems);
                        }
                    }
                    else
                    {
                        // 取得本機資料
                        carItems = _carDataManager.GetAllCarsByEventId(eventId);
                    }

                    // 設定資料
                    var tableData = new TableDataObject<Car>(itemId, carItems, new ModelWrapper.CarWrapper().PropertiesMapping, selectedFields);
                    var excelTable = ctx.Worksheet.FindTableByItemId(itemId);
                    // updateOnly lets auto-update refresh an existing table without recreating one
                    // the user has deleted.
                    if (excelTable == null) // Create a table
                    {
                        if (updateOnly)
                        {
                            return;
                        }

                        // A new table is anchored at the context range.
                        excelTable = ctx.Worksheet.CreateTable(ctx.Range, tableData);
                    }
                    else // Update table
                    {
                        excelTable.UpdataData(tableData);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from the API, the data manager or Excel are logged only. The sheet keeps
                // whatever it showed before.
                _logger.Warn($"{GetType().Name}.SetCarsInExcel err: {ex.Message}");
            }
        }
    }
}
