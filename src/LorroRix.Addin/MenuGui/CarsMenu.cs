/*
 * Builds a ribbon menu that writes car rows into an Excel table, with one checkbox per property of
 * CarWrapper. Checkbox handlers edit _menuParameters.SelectedFields and may trigger an immediate
 * rewrite. The Get button always runs SetCarsInView. That method matches the active table to a
 * stored call item by the table's name, asks before switching sessions, and clears the rows when
 * the stored parameters differ. It passes the session's EventId to _serviceCars. Exceptions along
 * that write path are logged and swallowed. SetParameters and CreateCallItem move _menuParameters
 * to and from the JSON kept in call items.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using NLog;
using LorroRix.Addin.ModelWrapper;
using LorroRix.Addin.Properties;
using LorroRix.Addin.Services;
using LorroRix.Addin.Utils;
using LorroRix.Client.WebApiProxy;

namespace LorroRix.Addin.MenuGui;

public partial class CarsMenu : LorroRixMenuBase
{
    public CarsMenu(ILogger logger, MvpMsgManager mvpMsgManager, AddInService addInService, ServiceCars serviceCars, 
        ServiceSession serviceSession, bool isVisible) : 
        base(logger, mvpMsgManager, "CarsMenu", Resources.CarsMenuGui, isVisible, addInService)
    {
        _menuParameters = CarsMenuParameters.Default;
        _serviceCars = serviceCars;
        _serviceSession = serviceSession;

        _fieldsMappings = new Dictionary<string, string>();

        // Must run after _fieldsMappings exists, since it fills that map and rewrites
        // XmlMenuRender.
        GenerateFieldsCollection();

        MenuHandlers["btGetCars#onAction"] = arg => OnGetCars(arg);

        MenuHandlers["btGetCars#getImage"] = arg => GetButtonImage(arg);

        MenuHandlers["ckAutoUpdateCarsMenu#onAction"] = args => OnCkAutoUpdateClick(args);

        MenuHandlers["ckAutoUpdateCarsMenu#getPressed"] = args => GetPressedCkAutoUpdate(args);

        MenuHandlers["CarsMenu#getVisible"] = args => GetVisible(args);
    }

    public int OnGetCars(object[] args)
    {
        // Requests fresh data; checkbox-triggered refreshes pass false instead.
        return SetCarsInView(true);
    }

    public Image GetButtonImage(object[] arg)
    {
        return PathHelper.GetImage("Car_64x64.png");
    }

    public int OnCkAutoUpdateClick(object[] args)
    {
        // A non-bool state is only logged here, and the method still returns -1.
        switch (args[1])
        {
            case bool state:
            {
                _menuParameters.AutoUpdateEnabled = state;

                SendMenuCalled();

                break;
            }   
            default:
            {
                Logger.Warn("Wrong Arguments");
                break;
            }
        }

        return -1;
    }

    public bool GetPressedCkAutoUpdate(object[] args)
    {
        return _menuParameters.AutoUpdateEnabled;
    }

    public bool GetVisible(object[] args)
    {
        return IsVisible;
    }
    
    public bool OnMenuGetPressed(object[] arg)
    {
        var ribbonControl = arg[0] as IRibbonControl;

        // A missing ribbon control or an unmapped id counts as unchecked.
        if (ribbonControl != null && _fieldsMappings.TryGetValue(ribbonControl.Id, out var fieldName))
        {
            _menuParameters.SelectedFields ??= new List<string>();

            return _menuParameters.SelectedFields.Contains(fieldName);
        }

        // Otherwise
        return false;
    }

    public int OnMenuOnAction(object[] arg)
    {
        if (arg[0] is IRibbonControl ribbonControl)
        {
            // Non-bool states are ignored without a warning.
            switch (arg[1])
            {
                case bool state:
                {
                    if (_fieldsMappings.TryGetValue(ribbonControl.Id, out var fieldName))
                    {
                        _menuParameters.SelectedFields ??= new List<string>();

                        if (state)
                        {
                            // Guards against duplicates when the same checked event arrives twice.
                            if (!_menuParameters.SelectedFields.Contains(fieldName))
                            {
                                _menuParameters.SelectedFields.Add(fieldName);
                            }
                        }
                        else
                        {
                            _menuParameters.SelectedFields.Remove(fieldName);
                        }

                        // When CanDoUpdate is false the selection change is only kept in
                        // _menuParameters until the next refresh.
                        if (CanDoUpdate())
                        {
                            SetCarsInView(false);
                        }
                    }

                    break;
                }
            }
        }

        return -1;
    }

    public override bool IsLicenseLevelValid(int licenseLevel)
    {
        // Any license level of 0 or more enables this menu.
        return licenseLevel >= 0;
    }

    public override void SetParameters(string itemId, string jsonParameters)
    {
        CurrentItemId = itemId;
        
        // Empty JSON restores defaults, while JSON that deserializes to null keeps the current
        // state.
        if (string.IsNullOrEmpty(jsonParameters))
        {
            _menuParameters = CarsMenuParameters.Default;
        }
        else
        {
            var parameters = JsonConvert.DeserializeObject<CarsMenuParameters>(jsonParameters);

            if (parameters != null)
            {
                _menuParameters = parameters;
            }
        }
    }

    protected override string GetParametersJSON()
    {
        return JsonConvert.SerializeObject(_menuParameters);
    }

    protected override CallItem CreateCallItem()
    {
        var callItem = new LorroRixCallItem
        {
            MenuId = MenuId,
            ItemId = CurrentItemId,
            JsonParameters = GetParametersJSON(),
            AutoUpdateEnabled = _menuParameters.AutoUpdateEnabled,
            SessionId = _serviceSession.SessionId
        };

        return callItem;
    }

    #region Private Methods

    private int SetCarsInView(bool dataFromServer)
    {
        // An exception here is logged as a warning, and SendMenuCalled is skipped because it sits
        // inside the try.
        try
        {
            using (var excelContext = OfficeInteropHelper.GetCurrentContext(AddInService.App))
            {
                if (excelContext.Range == null || excelContext.Worksheet == null)
                    return -1; // not in an Excel range, can't do nothing

                var session = _serviceSession.GetSession();

                var nullableTable = excelContext.Range.ListObject;
                // Null outside a table; the name is the key used by the call-item lookup.
                CurrentItemId = nullableTable?.Name;

                if (AddInService.CallItemManager.GetCallItem(excelContext.GetWorkbookIDWithAddIfNotFound(), excelContext.GetWorksheetIDWithAddIfNotFound(), CurrentItemId) is LorroRixCallItem existingLorroRixCallItem)
                {
                    // Example: stored SessionId 3 with no current session compares 3 against 0 and
                    // opens the prompt; answering No returns without writing.
                    if (existingLorroRixCallItem.SessionId != (session?.Id ?? 0))
                    {
                        if (!DialogHelper.ShowModalYesNoDialog(AddInService.App, "Confirm auto data update",
                            $"The current workbook session changed to {session?.Name ?? "none"}.{Environment.NewLine}Do you want to update the data to match the new session ?"))
                        {
                            return -1;
                        }
                    }
                    
                    var existingParameters = JsonConvert.DeserializeObject<CarsMenuParameters>(existingLorroRixCallItem.JsonParameters);

                    // Compares the current parameters against those stored with the call item; a
                    // difference clears the old rows first.
                    if (!_menuParameters.Equals(existingParameters))
                    {
                        if (nullableTable != null) OfficeInteropHelper.ResetTableRows(nullableTable);
                    }
                }
                else
                {
                    // if CallItem is null the CurrentItemId field will contain a fresh unique id
                    CurrentItemId = CallItem.CreateUniqueId();
                }

                // Passes the session's EventId, or 0 without a session, rather than the session id
                // compared above.
                _serviceCars.SetCarsInExcel(excelContext, CurrentItemId, session?.EventId ?? 0, _menuParameters.SelectedFields, dataFromServer, false);
            }

            SendMenuCalled();
        }
        catch (Exception ex)
        {
            Logger.Warn($"{GetType().Name}.OnGetCars err: {ex.Message}");
        }

        return -1;
    }

    private void GenerateFieldsCollection()
    {
        var stringBuilder = new StringBuilder();

        var carWrapper = new CarWrapper();

        var index = 0;
        foreach (var prop in carWrapper.PropertiesNames)
        {
            // Ids start at 1, giving mnuCkCarsMenu1, mnuCkCarsMenu2 and so on in property order.
            index++;

            var id = $"mnuCk{nameof(CarsMenu)}{index}"; // an unique id for the view and the handlers

            stringBuilder.AppendLine($"<checkBox id=\"{id}\" label=\"{prop}\" onAction = 'CheckBoxOnAction' getPressed = 'CheckBoxGetPressed'/>");
            MenuHandlers[id + "#getPressed"] = arg => OnMenuGetPressed(arg);
            MenuHandlers[id + "#onAction"] = arg => OnMenuOnAction(arg);

            // Maps each generated id to its property name for the checkbox handlers.
            _fieldsMappings[id] = prop;
        }

        XmlMenuRender = XmlMenuRender.Replace("#FieldsCollection#", stringBuilder.ToString());
    }

    #endregion
}
