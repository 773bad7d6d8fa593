/*
 * Provides a ribbon menu where the user enters a car number and ticks lap fields, then writes that
 * car's laps for the current session into the selected Excel table. The constructor registers
 * ribbon callbacks in MenuHandlers, and GenerateFieldsCollection adds one checkbox per lap
 * property name. All user choices live in _menuParameters (car number, selected fields,
 * auto-update flag), which is serialized to JSON for call items and restored by SetParameters.
 * Editing the car number or toggling a field reloads only when CanDoUpdate finds a stored call
 * item for the selected table. The Get Laps button always goes through SetLapsInView, which checks
 * the session, may clear the table, loads the laps and then calls SendMenuCalled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Newtonsoft.Json;
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using NLog;
using LorroRix.Client.WebApiProxy;
using System.Drawing;
using System.Text;
using LorroRix.Addin.Utils;
using LorroRix.Addin.Properties;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using Atom.Office.AddIn.MvpMessage;
using LorroRix.Addin.Services;
using LorroRix.Addin.ModelWrapper;

namespace LorroRix.Addin.MenuGui
{
    public partial class LapsMenu : LorroRixMenuBase
    {
        public LapsMenu(ILogger logger, MvpMsgManager mvpMsgManager, AddInService addInService, ServiceCars serviceCars, ServiceLaps serviceLaps, ServiceSession serviceSession, Boolean isVisible) : base(logger, mvpMsgManager, "LapsMenu", LorroRix.Addin.Properties.Resources.LapsMenuGui, isVisible, addInService)
        {
            // Start from defaults; SetParameters later replaces these with the parameters stored
            // for a table.
            _menuParameters = LapsMenuParameters.Default;

            // Services
            this._serviceCars = serviceCars;
            this._serviceLaps = serviceLaps;
            this._serviceSession = serviceSession;

            // Builds all fields
            _fieldsMappings = new Dictionary<string, string>();
            // Must run after _fieldsMappings is created, because it fills that map, registers the
            // per-checkbox handlers and rewrites XmlMenuRender.
            GenerateFieldsCollection();

            // Binds Menu Items
            this.MenuHandlers[$"tbCarNumLapsMenu#onChange"] = arg => OnChange(arg);
            this.MenuHandlers[$"tbCarNumLapsMenu#getText"] = arg => GetText(arg);
            this.MenuHandlers[$"btGetLaps#onAction"] = arg => OnGetLaps(arg);
            this.MenuHandlers[$"btGetLaps#getImage"] = arg => GetButtonImage(arg);

            this.MenuHandlers[$"ckAutoUpdateLapsMenu#onAction"] = arg => OnCkAutoUpdateClick(arg);
            this.MenuHandlers[$"ckAutoUpdateLapsMenu#getPressed"] = arg => GetPressedCkAutoUpdate(arg);
            this.MenuHandlers[$"ckAutoUpdateLapsMenu#getEnabled"] = arg => GetEnabledCkAutoUpdate(arg);

            this.MenuHandlers[$"LapsMenu#getVisible"] = arg => GetVisible(arg);
        }

        #region Menu callbacks
        public string GetText(object[] args)
        {
            // A car number that was never set shows as an empty text box rather than null.
            return _menuParameters.CarNumber ?? string.Empty;
        }
        public Int32 OnChange(object[] args)
        {
            // args[1] carries the edited text; any non-string argument is logged and rejected with
            // an exception.
            if (args[1] is String carNumber)
            {
                _menuParameters.CarNumber = carNumber;

                // A new car number reloads only a table that already has a stored call item;
                // otherwise nothing is loaded and the first load needs the Get Laps button.
                if (CanDoUpdate())
                {
                    return SetLapsInView(true);
                }
            }
            else
            {
                this.Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }

            return -1;
        }

        public Int32 OnGetLaps(object[] args)
        {
            // Passes true for dataFromServer, the same as a car-number change.
            return SetLapsInView(true);
        }
        public Image GetButtonImage(object[] arg)
        {
            return PathHelper.GetImage("Lap_64x64.png");
        }

        /// <summary>
        /// Maps the checkbox id back to its field name; ids not in _fieldsMappings show as
        /// unchecked.
        /// </summary>
        public bool OnMenuGetPressed(object[] arg)
        {
            bool isChecked = false;

            var control = arg[0] as IRibbonControl;
            if (control != null && _fieldsMappings.TryGetValue(control.Id, out string fieldName))
            {
                // The list can be null after defaults or deserialization; creating it here keeps
                // the Contains call from hitting null.
                if (_menuParameters.SelectedFields == null) _menuParameters.SelectedFields = new List<string>();
                isChecked = _menuParameters.SelectedFields.Contains(fieldName);
            }

            return isChecked;
        }

        public Int32 OnMenuOnAction(object[] arg)
        {
            var control = arg[0] as IRibbonControl;

            // args[1] is the checkbox's new state; calls with other argument shapes are ignored
            // and still return -1.
            if (control != null && arg[1] is bool isChecked)
            {
                if (_fieldsMappings.TryGetValue(control.Id, out string fieldName))
                {
                    if (_menuParameters.SelectedFields == null) _menuParameters.SelectedFields = new List<string>();

                    if (isChecked)
                    {
                        // The check keeps a field name from being added twice when the same check
                        // event repeats.
                        if (!_menuParameters.SelectedFields.Contains(fieldName))
                        {
                            _menuParameters.SelectedFields.Add(fieldName);
                        }
                    }
                    else
                    {
                        _menuParameters.SelectedFields.Remove(fieldName);
                    }

                    if (CanDoUpdate())
                    {
                        // Passes dataFromServer = false, unlike the car-number and button paths,
                        // and ignores the result.
                        SetLapsInView(false);
                    }
                }
            }

            return -1;
        }

        public Int32 OnCkAutoUpdateClick(object[] args)
        {
            if (args[1] is bool pressed)
            {
                // CreateCallItem copies this flag into the call items it builds.
                _menuParameters.AutoUpdateEnabled = pressed;
                SendMenuCalled();
            }
            else
            {
                this.Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }

            return -1;
        }

        public bool GetPressedCkAutoUpdate(object[] args)
        {
            return _menuParameters.AutoUpdateEnabled;
        }

        public bool GetEnabledCkAutoUpdate(object[] args)
        {
            // The auto-update checkbox stays disabled until a car number has been entered.
            return !String.IsNullOrEmpty(_menuParameters.CarNumber);
        }

        public bool GetVisible(object[] args)
        {
            return this.IsVisible;
        }
        #endregion

        public override bool IsLicenseLevelValid(int licenseLevel)
        {
            // Any non-negative license level is accepted.
            return licenseLevel >= 0;
        }


        /// <summary>
        /// Empty JSON resets to defaults, but JSON that deserializes to null (for example the text
        /// "null") leaves the current parameters unchanged.
        /// </summary>
        public override void SetParameters(string itemId, string jsonParameters)
        {
            CurrentItemId = itemId;

            if (String.IsNullOrEmpty(jsonParameters))
            {
                _menuParameters = LapsMenuParameters.Default;
            }
            else
            {
                var menuParameters = JsonConvert.DeserializeObject<LapsMenuParameters>(jsonParameters);
                if (menuParameters != null)
                {
                    _menuParameters = menuParameters;
                }
            }
        }

        #region Protected / Private Methods
        protected override string GetParametersJSON()
        {
            // This JSON is what SetParameters reads back and what SetLapsInView deserializes to
            // compare with the current parameters.
            return JsonConvert.SerializeObject(_menuParameters);
        }

        protected override CallItem CreateCallItem()
        {
            // The session id is read from the service when the item is built, so the item records
            // the session in effect at that moment.
            return new LorroRixCallItem()
            {
                MenuId = MenuId,
                ItemId = CurrentItemId,
                JsonParameters = GetParametersJSON(),
                AutoUpdateEnabled = _menuParameters.AutoUpdateEnabled,
                SessionId = _serviceSession.SessionId
            };
        }

        private void GenerateFieldsCollection()
        {
            var lapViewModel = new LorroRix.Addin.ModelWrapper.LapWrapper();

            StringBuilder fieldCollectionSb = new StringBuilder();

            // Ids are numbered from 1 in PropertiesNames order; e.g. the second property gets
            // "mnuCkLapsMenu2". Selections are stored by field name, not id, so saved choices
            // still match if that order changes.
            Int32 fieldCounter = 0;
            foreach (string fieldName in lapViewModel.PropertiesNames)
            {
                fieldCounter++;

                string id = $"mnuCkLapsMenu{fieldCounter}";
                fieldCollectionSb.AppendLine($"<checkBox id=\"{id}\" label=\"{fieldName}\" onAction = 'CheckBoxOnAction' getPressed = 'CheckBoxGetPressed'/>");

                MenuHandlers[$"{id}#getPressed"] = arg => OnMenuGetPressed(arg);
                MenuHandlers[$"{id}#onAction"] = arg => OnMenuOnAction(arg);

                _fieldsMappings[id] = fieldName;
            }

            // Splices the generated checkboxes into the menu XML at its placeholder.
            this.XmlMenuRender = this.XmlMenuRender.Replace("#FieldsCollection#", fieldCollectionSb.ToString());
        }

        /// <summary>
        /// Sets the laps with history in view.
        /// </summary>
        private Int32 SetLapsInView(Boolean dataFromServer)
        {
            // An empty car number is logged and rejected with an exception, which OnGetLaps can
            // trigger when the box is empty.
            if (!String.IsNullOrEmpty(_menuParameters.CarNumber))
            {
                // The using block disposes the Excel context even on the early returns.
                using (ExcelContext context = OfficeInteropHelper.GetCurrentContext(this.AddInService.App))
                {
                    if (context.Range == null || context.Worksheet == null)
                    {
                        // With no selection or sheet, nothing is loaded and SendMenuCalled is
                        // skipped.
                        return -1;
                    }

                    Session? session = _serviceSession.GetSession();
                    // With no session the id is 0, and that value is compared with the stored
                    // item's SessionId.
                    Int64 sessionId = session?.Id ?? 0;

                    // The selected table's name becomes the item id; it is null when the selection
                    // is outside a table.
                    this.CurrentItemId = context.Range.ListObject?.Name;
                    // Uses the add-if-not-found id lookups, unlike CanDoUpdate, which uses plain
                    // GetWorkbookID and GetWorksheetID.
                    var currentSessionCallItem = this.AddInService.CallItemManager.GetCallItem(context.GetWorkbookIDWithAddIfNotFound(), context.GetWorksheetIDWithAddIfNotFound(), this.CurrentItemId) as LorroRixCallItem;

                    if (currentSessionCallItem != null)
                    {
                        // The table was filled for a different session, so the user must confirm;
                        // answering No leaves the table untouched.
                        if (currentSessionCallItem.SessionId != sessionId)
                        {
                            var app = AddInService.App;
                            String headerText = $"Confirm data update";
                            String message = $"The current workbook session changed to {session?.Name ?? "none"}." + Environment.NewLine
                                           + "Do you want to update the data to match the new session ?";

                            if (!DialogHelper.ShowModalYesNoDialog(app, headerText, message))
                            {
                                return -1;
                            }
                        }

                        // Changed parameters clear the table rows first, so rows and columns from
                        // the earlier selection are not mixed with the new ones.
                        var currentCallItemParams = JsonConvert.DeserializeObject<LapsMenuParameters>(currentSessionCallItem.JsonParameters);

                        //Clean range if something changed in the filters 
                        if (!this._menuParameters.Equals(currentCallItemParams))
                        {
                            OfficeInteropHelper.ResetTableRows(context.Range.ListObject);
                        }
                    }
                    else
                    {
                        // The selection is not a tracked table, so a fresh id is used and the laps
                        // are written as a new item.
                        this.CurrentItemId = CallItem.CreateUniqueId();
                    }

                    // Without a session, event id 0 is passed; an unknown car skips the write but
                    // still reaches SendMenuCalled.
                    var car = (!String.IsNullOrEmpty(_menuParameters.CarNumber)) ? _serviceCars.GetCarByCarNumAndEventId(_menuParameters.CarNumber, session?.EventId ?? 0, dataFromServer) : null;
                    if (car != null)
                    {
                        this._serviceLaps.SetCarLapsInExcel(context, this.CurrentItemId, sessionId, car.Id, _menuParameters.SelectedFields, dataFromServer, false);
                    }
                }

                this.SendMenuCalled();
                return -1;
            }
            else
            {
                this.Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }
        }
        #endregion
    }
}
