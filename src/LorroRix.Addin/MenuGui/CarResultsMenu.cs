/*
 * Builds a ribbon menu that writes per-car result rows into an Excel table, with one checkbox per
 * property of CarResultWrapper. The constructor adds those checkboxes to the menu XML and
 * registers every callback in MenuHandlers. Checkbox toggles edit _menuParameters.SelectedFields,
 * and both the Get button and toggles go through SetCarResultsInView. That method links the active
 * table to a stored call item by the table's name and checks it for session and parameter changes.
 * It then hands the write to _serviceLaps. _menuParameters is the shared state that is serialized
 * into call items and restored by SetParameters.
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

public partial class CarResultsMenu : LorroRixMenuBase
{
    public CarResultsMenu(ILogger logger, MvpMsgManager mvpMsgManager, AddInService addInService, 
        ServiceCars serviceCars, ServiceLaps serviceLaps, ServiceSession serviceSession, bool isVisible) : 
        base(logger, mvpMsgManager, "CarResultsMenu", Resources.CarResultsMenuGui, isVisible, addInService)
    {
        _menuParameters = CarResultsMenuParameters.Default;
        _serviceCars = serviceCars;
        _serviceLaps = serviceLaps;
        _serviceSession = serviceSession;

        _fieldsMappings = new Dictionary<string, string>();

        // Must follow creation of _fieldsMappings, which it fills; it replaces the
        // #FieldsCollection# placeholder in XmlMenuRender, and if the placeholder is absent the
        // XML stays unchanged.
        GenerateFieldsCollection();

        // Keys are a control id, '#', then the callback name; the generated field checkboxes are
        // registered the same way.
        MenuHandlers["btGetCarResults#onAction"] = arg => OnGetCarResults(arg);

        MenuHandlers["btGetCarResults#getImage"] = arg => GetButtonImage(arg);

        MenuHandlers["ckAutoUpdateCarResultsMenu#onAction"] = args => OnCkAutoUpdateClick(args);
        
        MenuHandlers["ckAutoUpdateCarResultsMenu#getPressed"] = args => GetPressedCkAutoUpdate(args);

        MenuHandlers["CarResultsMenu#getVisible"] = args => GetVisible(args);
    }

    public int OnGetCarResults(object[] args)
    {
        // The button passes dataFromServer true, while checkbox toggles pass false.
        return SetCarResultsInView(true);
    }

    public Image GetButtonImage(object[] arg)
    {
        return PathHelper.GetImage("Leaderboard_64x64.png");
    }

    public bool OnMenuGetPressed(object[] arg)
    {
        var ribbonControl = arg[0] as IRibbonControl;

        // A non-ribbon argument or an id not in _fieldsMappings reports unchecked.
        if (ribbonControl != null && _fieldsMappings.TryGetValue(ribbonControl.Id, out var fieldName))
        {
            // Created lazily so parameters with no list still answer and later toggles can add to
            // it.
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
            // Only a bool state is handled; any other value falls through silently and still
            // returns -1.
            switch (arg[1])
            {
                case bool state:
                {
                    if (_fieldsMappings.TryGetValue(ribbonControl.Id, out var fieldName))
                    {
                        _menuParameters.SelectedFields ??= new List<string>();

                        if (state)
                        {
                            // The check keeps each field at most once, so a repeated checked event
                            // adds no duplicate; Remove on an absent field does nothing.
                            if (!_menuParameters.SelectedFields.Contains(fieldName))
                            {
                                _menuParameters.SelectedFields.Add(fieldName);
                            }
                        }
                        else
                        {
                            _menuParameters.SelectedFields.Remove(fieldName);
                        }

                        // CanDoUpdate from the base class decides whether a toggle rewrites the
                        // sheet at once.
                        if(CanDoUpdate())
                        {
                            SetCarResultsInView(false);
                        }   
                    }
                    break;
                }
            }
        }

        return -1;
    }

    public int OnCkAutoUpdateClick(object[] args)
    {
        // A non-bool state logs a warning and throws ArgumentException.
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
                throw new ArgumentException();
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

    public override bool IsLicenseLevelValid(int licenseLevel)
    {
        // Requires license level 2 or higher.
        return licenseLevel >= 2;
    }

    public override void SetParameters(string itemId, string jsonParameters)
    {
        CurrentItemId = itemId;

        // Null or empty JSON resets to defaults; JSON that deserializes to null keeps the current
        // parameters.
        if (string.IsNullOrEmpty(jsonParameters))
        {
            _menuParameters = CarResultsMenuParameters.Default;
        }
        else
        {
            var parameters = JsonConvert.DeserializeObject<CarResultsMenuParameters>(jsonParameters);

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
        // Takes the session id from _serviceSession.SessionId, whereas SetCarResultsInView
        // compares against GetSession()?.Id.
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

    private void GenerateFieldsCollection()
    {
        var stringBuilder = new StringBuilder();
        
        var carWrapper = new CarResultWrapper();

        var index = 0;

        foreach (var prop in carWrapper.PropertiesNames)
        {
            // Incremented before use, so ids start at 1: with two properties the checkboxes get
            // mnuCkCarResultsMenu1 and mnuCkCarResultsMenu2.
            index++;

            var id = $"mnuCk{nameof(CarResultsMenu)}{index}"; // an unique id for the view and the handlers

            stringBuilder.AppendLine($"<checkBox id=\"{id}\" label=\"{prop}\" onAction = 'CheckBoxOnAction' getPressed = 'CheckBoxGetPressed'/>");
            MenuHandlers[id + "#getPressed"] = arg => OnMenuGetPressed(arg);
            MenuHandlers[id + "#onAction"]   = arg => OnMenuOnAction(arg);

            // Lets the toggle handlers turn a control id back into the property name kept in
            // SelectedFields.
            _fieldsMappings[id] = prop;
        }

        XmlMenuRender = XmlMenuRender.Replace("#FieldsCollection#", stringBuilder.ToString());
    }

    #region Helper Methods

    private int SetCarResultsInView(bool dataFromServer)
    {
        // The context is disposed at the end of this block, before SendMenuCalled runs.
        using (var excelContext = OfficeInteropHelper.GetCurrentContext(AddInService.App))
        {
            if (excelContext.Range == null || excelContext.Worksheet == null)
                return -1; // not in an Excel range, can't do nothing

            var session = _serviceSession.GetSession();
            // With no session the id is 0, so a call item stored under session 5 raises the prompt
            // naming 'none'.
            var currentSessionId = session?.Id ?? 0;

            // Check if the excelContext has an existing CallItem
            var nullableTable = excelContext.Range.ListObject;
            // Null when the active cell is outside a table; the table name keys the lookup of the
            // stored call item.
            CurrentItemId = nullableTable?.Name;

            if (AddInService.CallItemManager.GetCallItem(excelContext.GetWorkbookIDWithAddIfNotFound(), excelContext.GetWorksheetIDWithAddIfNotFound(), CurrentItemId) is LorroRixCallItem existingLorroRixCallItem)
            {
                // Declining leaves the table untouched and skips SendMenuCalled.
                if (existingLorroRixCallItem.SessionId != currentSessionId &&
                    !DialogHelper.ShowModalYesNoDialog(AddInService.App, "Confirm data update", $"The current workbook session changed to {session?.Name ?? "none"}.{Environment.NewLine}Do you want to update the data to match the new session ?"))
                {
                    return -1;
                }

                var existingParameters = JsonConvert.DeserializeObject<CarResultsMenuParameters>(existingLorroRixCallItem.JsonParameters);

                // Rows written under different stored parameters are cleared before the new write.
                if (!_menuParameters.Equals(existingParameters))
                {
                     OfficeInteropHelper.ResetTableRows(nullableTable);
                }
            }
            else
            {
                // if CallItem is null the CurrentItemId field will contain a fresh unique id
                CurrentItemId = CallItem.CreateUniqueId();
            }

            // The final false is passed on every call from this menu.
            _serviceLaps.SetCarResultsInExcel(excelContext, CurrentItemId, currentSessionId, _menuParameters.SelectedFields, dataFromServer, false);
        }

        SendMenuCalled();

        return -1;
    }

    #endregion

    #endregion
}
