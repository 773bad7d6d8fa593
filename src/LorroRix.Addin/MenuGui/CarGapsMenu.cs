/*
 * A ribbon menu that writes car gap data into the active Excel table. At construction it generates
 * one checkbox per CarGapWrapper property into the menu XML and maps each generated control id to
 * its property name. Checkbox toggles add or remove that name in SelectedFields and, when
 * CanDoUpdate allows, rewrite the table without requesting server data. The get-gaps button
 * rewrites it with server data. SetCarGapsInView identifies the table by its ListObject name,
 * reuses or creates the call item id, confirms a session change, resets rows when the parameters
 * differ, then writes through ServiceLaps and signals SendMenuCalled. Parameters round-trip as
 * JSON through GetParametersJSON and SetParameters.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using ExcelDna.Integration.CustomUI;
using Newtonsoft.Json;
using NLog;
using LorroRix.Addin.ModelWrapper;
using LorroRix.Addin.Properties;
using LorroRix.Addin.Services;
using LorroRix.Addin.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace LorroRix.Addin.MenuGui
{
    public partial class CarGapsMenu : LorroRixMenuBase
    {
        public CarGapsMenu(
            ILogger logger,
            MvpMsgManager mvpMsgManager,
            AddInService addInService,
            ServiceLaps serviceLaps,
            ServiceSession serviceSession,
            bool isVisible
        ) : base(logger, mvpMsgManager, "CarGapsMenu", Resources.CarGapsMenuGui, isVisible, addInService)
        {
            // The menu starts from the default parameters until SetParameters loads saved ones.
            _menuParameters = CarGapsMenuParameters.Default;
            _serviceLaps = serviceLaps;
            _serviceSession = serviceSession;
            _fieldsMappings = new Dictionary<string, string>();
            // This runs after _fieldsMappings is created because it fills that map, and it edits
            // the XmlMenuRender text available at this point.
            GenerateFieldsCollection();

            // add handlers
            MenuHandlers["btGetCarGaps#onAction"] = arg => this.OnGetCarGaps(arg);
            // Handler keys follow "controlId#callbackName". The checkbox keys are generated the
            // same way in GenerateFieldsCollection.
            MenuHandlers["btGetCarGaps#getImage"] = arg => this.GetButtonImage(arg);
            MenuHandlers["ckAutoUpdateCarGapsMenu#onAction"] = arg => this.OnCkAutoUpdateClick(arg);
            MenuHandlers["ckAutoUpdateCarGapsMenu#getPressed"] = arg => this.GetPressedCkAutoUpdate(arg);
            MenuHandlers["CarGapsMenu#getVisible"] = arg => this.GetVisible(arg);
        }

        public int OnGetCarGaps(object[] args)
        {
            // The button passes true for dataFromServer, unlike checkbox toggles, which pass
            // false.
            return this.SetCarGapsInView(true);
        }

        public Image GetButtonImage(object[] arg)
        {
            return PathHelper.GetImage("Gap_64x64.png");
        }

        public bool OnMenuGetPressed(object[] arg)
        {
            // arg[0] is the ribbon control. Controls that are not generated field checkboxes
            // report unpressed.
            if (arg[0] is IRibbonControl control)
            {
                if (_fieldsMappings.TryGetValue(control.Id, out string fieldName))
                {
                    // A null list, as deserialized JSON can produce, is replaced with an empty one
                    // so Contains cannot throw.
                    if (_menuParameters.SelectedFields == null)
                    {
                        _menuParameters.SelectedFields = new();
                    }

                    return _menuParameters.SelectedFields.Contains(fieldName);
                }
            }

            return false;
        }

        public int OnMenuOnAction(object[] arg)
        {
            if (arg[0] is IRibbonControl control)
            {
                // arg[1] carries the new checked state. Calls without a bool there change nothing.
                if (arg[1] is bool pressed)
                {
                    if (_fieldsMappings.TryGetValue(control.Id, out string fieldName))
                    {
                        if (_menuParameters.SelectedFields == null)
                        {
                            _menuParameters.SelectedFields = new();
                        }

                        if (pressed)
                        {
                            // The Contains check keeps SelectedFields free of duplicates when the
                            // same box is reported pressed twice.
                            if (!_menuParameters.SelectedFields.Contains(fieldName))
                            {
                                _menuParameters.SelectedFields.Add(fieldName);
                            }
                        }
                        else
                        {

                            _menuParameters.SelectedFields.Remove(fieldName);
                        }

                        // The rewrite after a toggle uses dataFromServer false, and only when the
                        // base CanDoUpdate allows it.
                        if (CanDoUpdate())
                        {
                            this.SetCarGapsInView(false);
                        }
                    }
                }
            }

            return -1;
        }

        public int OnCkAutoUpdateClick(object[] args)
        {
            // The toggle is stored and then signalled with SendMenuCalled. A non-bool args[1] is
            // logged and raises ArgumentException.
            if (args[1] is bool pressed)
            {
                _menuParameters.AutoUpdateEnabled = pressed;
                this.SendMenuCalled();
                return -1;
            }

            Logger.Warn("Wrong Arguments");
            throw new ArgumentException();
        }

        public bool GetPressedCkAutoUpdate(object[] args)
        {
            return _menuParameters.AutoUpdateEnabled;
        }

        public bool GetVisible(object[] args)
        {
            return this.IsVisible;
        }

        public override bool IsLicenseLevelValid(int licenseLevel)
        {
            // For example, license level 1 gives false, so the controller hides this menu, while
            // levels 2 and above give true.
            return licenseLevel >= 2;
        }

        public override void SetParameters(string itemId, string jsonParameters)
        {
            this.CurrentItemId = itemId;

            // Null or empty JSON resets to the defaults. JSON that deserializes to null, such as
            // "null", leaves the current parameters unchanged.
            if (String.IsNullOrEmpty(jsonParameters))
            {
                _menuParameters = CarGapsMenuParameters.Default;
                return;
            }

            CarGapsMenuParameters? parameters = JsonConvert.DeserializeObject<CarGapsMenuParameters>(jsonParameters);
            if (parameters != null)
            {
                _menuParameters = parameters;
            }
        }

        protected override string GetParametersJSON()
        {
            return JsonConvert.SerializeObject(_menuParameters);
        }

        protected override CallItem CreateCallItem()
        {
            // The call item records the current parameters as JSON and the session id at creation
            // time. The auto-update refreshes use that session id to skip stale tables.
            var callItem = new LorroRixCallItem()
            {
                MenuId = this.MenuId,
                ItemId = this.CurrentItemId,
                JsonParameters = this.GetParametersJSON(),
                AutoUpdateEnabled = _menuParameters.AutoUpdateEnabled,
                SessionId = _serviceSession.SessionId,
            };

            return callItem;
        }

        private void GenerateFieldsCollection()
        {
            StringBuilder sb = new StringBuilder();
            CarGapWrapper carGapWrapper = new CarGapWrapper();
            // The counter starts at 1, so the ids run mnuCkCarGapsMenu1, mnuCkCarGapsMenu2 and so
            // on, in PropertiesNames order.
            int i = 0;
            foreach (var propName in carGapWrapper.PropertiesNames)
            {
                i++;
                string Id = string.Concat("mnuCk", "CarGapsMenu", i.ToString());
                // Every generated checkbox names the same two callbacks. The per-control handlers
                // are keyed by id, so Id must match in the XML, in MenuHandlers and in
                // _fieldsMappings.
                sb.AppendLine($"<checkBox id=\"{Id}\" label=\"{propName}\" onAction = 'CheckBoxOnAction' getPressed = 'CheckBoxGetPressed'/>");

                MenuHandlers[Id + "#getPressed"] = args => this.OnMenuGetPressed(args);
                MenuHandlers[Id + "#onAction"] = args => this.OnMenuOnAction(args);
                _fieldsMappings[Id] = propName;
            }

            // The "#FieldsCollection#" placeholder in the menu XML is replaced with the generated
            // checkboxes.
            this.XmlMenuRender = this.XmlMenuRender.Replace("#FieldsCollection#", sb.ToString());
        }

        private int SetCarGapsInView(bool dataFromServer)
        {
            using (var context = OfficeInteropHelper.GetCurrentContext(this.AddInService.App))
            {
                // Nothing is written without a selected range and worksheet.
                if (context.Range == null || context.Worksheet == null)
                {
                    return -1;
                }

                var session = _serviceSession.GetSession();
                // When there is no session, sessionId is 0, and the dialog below names the session
                // "none".
                long sessionId = session?.Id ?? 0;

                // The name of the table under the selection serves as the call item id. Outside a
                // table it is null, and a new id is created below.
                string? cachedId = context.Range.ListObject?.Name;
                this.CurrentItemId = cachedId;

                LorroRixCallItem? callItem = this.AddInService.CallItemManager.GetCallItem(context.GetWorkbookIDWithAddIfNotFound(), context.GetWorksheetIDWithAddIfNotFound(), CurrentItemId) as LorroRixCallItem;
                if (callItem != null)
                {
                    if (callItem.SessionId != sessionId)
                    {
                        // Answering No aborts before anything is written and skips SendMenuCalled.
                        if (!DialogHelper.ShowModalYesNoDialog(AddInService.App, "Confirm data update", $"The current workbook session changed to {session?.Name ?? "none"}.{Environment.NewLine}Do you want to update the data to match the new session ?"))
                        {
                            return -1;
                        }
                    }

                    // check parameters
                    var callItemParams = JsonConvert.DeserializeObject<CarGapsMenuParameters>(callItem.JsonParameters);
                    // If the saved parameters differ from the current ones, the table's rows are
                    // reset before the new data is written.
                    if (!_menuParameters.Equals(callItemParams))
                    {
                        OfficeInteropHelper.ResetTableRows(context.Range.ListObject);
                    }
                }
                else
                {
                    // No existing call item is found for this location, so a fresh unique id is
                    // generated.
                    this.CurrentItemId = Atom.Office.AddIn.DataManager.CallItem.CreateUniqueId();
                }

                _serviceLaps.SetCarGapsInExcel(
                    context,
                    this.CurrentItemId,
                    sessionId,
                    _menuParameters.SelectedFields,
                    dataFromServer,
                    false
                );
            }

            // This is reached only after a write. It happens outside the using block, once the
            // Excel context has been disposed.
            this.SendMenuCalled();

            return -1;
        }
    }
}
