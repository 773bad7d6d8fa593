/*
 * Lets the user pick a car number and a set of stint fields from a ribbon menu, then writes that
 * car's stints into an Excel table through the stints service. The constructor maps ribbon
 * callback keys to the methods here, and also builds one checkbox per StintWrapper property, which
 * it inserts into the menu XML. Every callback reads or changes the shared _menuParameters.
 * SetParameters and GetParametersJSON round-trip those parameters as JSON, and CreateCallItem
 * stores them with the session id. SetStintsInView finds the selected table and its stored call
 * item, asks before reloading if the session changed, clears the rows if the parameters changed,
 * then loads the stints and calls SendMenuCalled.
 */
using System;
using System.Collections.Generic;
using LorroRix.Addin.MenuGui;
using System.Linq;
using System.Text;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using NLog;
using Atom.Office.AddIn;
using Atom.Office.AddIn.MvpMessage;
using LorroRix.Addin.Services;
using LorroRix.Addin.Utils;
using LorroRix.Addin.Properties;
using Microsoft.Office.Interop.Excel;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using Atom.Office.AddIn.DataManager;
using Newtonsoft.Json;
using Microsoft.Extensions.DependencyInjection;
using LorroRix.Client.WebApiProxy;
using LorroRix.Addin.ModelWrapper;
using System.Drawing;

namespace LorroRix.Addin.MenuGui
{
    public partial class StintsMenu : LorroRixMenuBase
    {
        #region Ctor

        public StintsMenu(ILogger logger
                            , MvpMsgManager mvpMsgManager
                            , AddInService addInService
                            , ServiceCars serviceCars
                            , ServiceStints serviceStints
                            , ServiceSession serviceSession
                            , bool isVisible
                        )
                            : base(logger
                                , mvpMsgManager
                                , nameof(StintsMenu)
                                , Resources.StintsMenuGui
                                , isVisible
                                , addInService)
        {
            // Defaults hold until SetParameters replaces them with the stored parameters of a
            // selected item.
            _menuParameters = StintsMenuParameters.Default;

            _serviceCars = serviceCars;
            _serviceStints = serviceStints;
            _serviceSession = serviceSession;


            // The mapping must exist before GenerateFieldsCollection runs, because that method
            // fills it with checkbox ids and property names.
            _fieldsMappings = new Dictionary<string, string>();
            // Runs in the constructor so the menu XML already holds the generated checkboxes and
            // their handlers are registered.
            GenerateFieldsCollection();

            // Add handlers on MenuHandlers
            MenuHandlers["tbCarNumStintsMenu#onChange"] = (args) =>
            {
                // Each key joins a ribbon control id and a callback name with '#'.
                return OnChange(args);
            }
            ;
            MenuHandlers["tbCarNumStintsMenu#getText"] = (args) =>
            {
                return GetText(args);
            }
            ;
            MenuHandlers["btGetStints#onAction"] = (args) =>
             {
                 // The button always reloads from the server, and it throws if no car number has
                 // been entered.
                 return OnGetStints(args);
             }
            ;
            MenuHandlers["btGetStints#getImage"] = (args) =>
            {
                return GetButtonImage(args);
            }
            ;
            MenuHandlers["ckAutoUpdateStintsMenu#onAction"] = (args) =>
            {
                return OnCkAutoUpdateClick(args);
            }
            ;
            MenuHandlers["ckAutoUpdateStintsMenu#getPressed"] = (args) =>
            {
                return GetPressedCkAutoUpdate(args);
            }
            ;
            MenuHandlers["ckAutoUpdateStintsMenu#getEnabled"] = (args) =>
            {
                // The auto-update checkbox follows GetEnabledCkAutoUpdate, so it stays disabled
                // while the car number is empty.
                return GetEnabledCkAutoUpdate(args);
            }
            ;
            MenuHandlers["StintsMenu#getVisible"] = (args) =>
            {
                return GetVisible(args);
            }
            ;
        }

        #endregion

        #region Textbox Car Num

        public string GetText(object[] args)
        {
            // A null car number is shown as an empty textbox.
            return _menuParameters.CarNumber ?? string.Empty;
        }

        public int OnChange(object[] args)
        {
            // args[1] holds the new textbox text; any other type is logged and rejected.
            if (args[1] is string carNumber)
            {
                _menuParameters.CarNumber = carNumber;
                // The number is stored in every case, but a reload happens only when CanDoUpdate
                // allows it; SetStintsInView throws ArgumentException if the number is empty.
                return CanDoUpdate() ? SetStintsInView(dataFromServer: true) : -1;
            }
            else
            {
                Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }
        }

        #endregion

        #region Get Stints

        public int OnGetStints(object[] args)
        {
            return SetStintsInView(dataFromServer: true);
        }

        public Image GetButtonImage(object[] arg)
        {
            return PathHelper.GetImage(@"Run_64x64.png");
        }

        #endregion

        #region Checkbox Fields

        public bool OnMenuGetPressed(object[] arg)
        {
            // Controls missing from the mapping are reported as unchecked.
            if (arg[0] is IRibbonControl ctrl && _fieldsMappings.TryGetValue(ctrl.Id, out string field))
            {
                // SelectedFields can be null, for example after deserialization, so it is created
                // before Contains is called.
                _menuParameters.SelectedFields ??= new List<string>();
                return _menuParameters.SelectedFields.Contains(field);
            }

            return false;
        }

        public int OnMenuOnAction(object[] arg)
        {
            if (arg[0] is IRibbonControl ctrl && arg[1] is bool isChecked)
            {
                if (_fieldsMappings.TryGetValue(ctrl.Id, out string field))
                {
                    _menuParameters.SelectedFields ??= new List<string>();
                    if (isChecked)
                    {
                        // This check keeps the list free of duplicates: checking the same box
                        // twice still leaves one entry.
                        if (!_menuParameters.SelectedFields.Contains(field))
                            _menuParameters.SelectedFields.Add(field);
                    }
                    else
                    {
                        // Removing a field that is not in the list changes nothing.
                        _menuParameters.SelectedFields.Remove(field);
                    }

                    if (CanDoUpdate())
                    {
                        // Changing a field redraws from existing data (dataFromServer false)
                        // instead of fetching from the server.
                        SetStintsInView(dataFromServer: false);
                    }
                }
            }

            // Returns -1 on every path, including unknown controls or arguments of the wrong type.
            return -1;
        }
        #endregion

        #region CkAutoUpdate / AutoUpdateEnabled

        public int OnCkAutoUpdateClick(object[] args)
        {
            if (args[1] is bool chk)
            {
                _menuParameters.AutoUpdateEnabled = chk;
                // Only stores the flag and calls SendMenuCalled; no data is reloaded here.
                SendMenuCalled();
                return -1;
            }
            else
            {
                Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }
        }
        public bool GetPressedCkAutoUpdate(object[] args)
        {
            return _menuParameters.AutoUpdateEnabled;
        }
        public bool GetEnabledCkAutoUpdate(object[] args)
        {
            return !string.IsNullOrEmpty(_menuParameters.CarNumber);
        }

        #endregion

        #region Visible 

        public bool GetVisible(object[] args)
        {
            return IsVisible;
        }

        #endregion

        #region Other methods

        #region Public Methods 

        public override bool IsLicenseLevelValid(int licenseLevel)
        {
            // Levels 1 and up enable the menu; 0 and negative levels do not.
            return licenseLevel >= 1;
        }

        public override void SetParameters(string itemId, string jsonParameters)
        {
            // The item id is set even when the parameters below fall back to defaults.
            CurrentItemId = itemId;

            if (string.IsNullOrEmpty(jsonParameters))
            {
                // Null or empty JSON resets to defaults, so settings from a previous item do not
                // carry over.
                _menuParameters = StintsMenuParameters.Default;
            }
            else
            {
                var param = JsonConvert.DeserializeObject<StintsMenuParameters>(jsonParameters);
                // JSON "null" deserializes to null, and in that case the current parameters are
                // kept.
                if (param != null)
                {
                    _menuParameters = param;
                }
            }
        }
        #endregion

        #region Protected 

        protected override string GetParametersJSON()
        {
            return JsonConvert.SerializeObject(_menuParameters);
        }

        protected override CallItem CreateCallItem()
        {
            // The serialized parameters and session id stored here are what SetStintsInView later
            // reads back to detect a change of session or parameters.
            return new LorroRixCallItem
            {
                MenuId = MenuId,
                ItemId = CurrentItemId,
                JsonParameters = GetParametersJSON(),
                AutoUpdateEnabled = _menuParameters.AutoUpdateEnabled,
                SessionId = _serviceSession.SessionId
            };
        }

        #endregion

        #region Private 

        private void GenerateFieldsCollection()
        {
            var fieldsCollectionStr = new StringBuilder();
            var stintWrapper = new StintWrapper();
            // The counter starts at 1, so the first property gets the id mnuCkStintsMenu1, the
            // second mnuCkStintsMenu2, and so on.
            var i = 0;
            foreach (var propName in stintWrapper.PropertiesNames)
            {
                i++;
                var elementId = $"mnuCk{nameof(StintsMenu)}{i}";
                // Each checkbox is labeled with the raw property name.
                fieldsCollectionStr.AppendLine($"<checkBox id=\"{elementId}\" label=\"{propName}\" onAction = 'CheckBoxOnAction' getPressed = 'CheckBoxGetPressed'/>");

                // The closures call shared methods, which find their field through the control id
                // and _fieldsMappings.
                MenuHandlers[$"{elementId}#getPressed"] = (args) =>
                {
                    return OnMenuGetPressed(args);
                }
                ;
                MenuHandlers[$"{elementId}#onAction"] = (args) =>
                {
                    return OnMenuOnAction(args);
                }
                ;
                _fieldsMappings[elementId] = propName;
            }
            // Replaces the placeholder in the menu XML with all generated checkboxes at once.
            XmlMenuRender = XmlMenuRender.Replace("#FieldsCollection#", fieldsCollectionStr.ToString());
        }


        private int SetStintsInView(bool dataFromServer)
        {
            if (!string.IsNullOrEmpty(_menuParameters.CarNumber))
            {
                // The context is disposed before SendMenuCalled runs below.
                using (var context = OfficeInteropHelper.GetCurrentContext(AddInService.App))
                {
                    // Without a selected range or worksheet, the method returns early and
                    // SendMenuCalled is not called.
                    if (context.Range == null || context.Worksheet == null)
                        return -1;

                    Session? session = _serviceSession.GetSession();

                    // With no session, 0 is used both as the session id and, further down, as the
                    // event id.
                    long sessionId = session?.Id ?? 0;

                    // The item id is the name of the table under the selection, or null when the
                    // selection is outside a table.
                    CurrentItemId = context.Range.ListObject?.Name;

                    // Get the Call Item associated with the menu in the current worksheet.
                    if (AddInService.CallItemManager.GetCallItem(context.GetWorkbookIDWithAddIfNotFound(), context.GetWorksheetIDWithAddIfNotFound(), CurrentItemId) is LorroRixCallItem existingCallItem)
                    {
                        // If the user declines the dialog, nothing is loaded, though CurrentItemId
                        // has already been changed above.
                        if (existingCallItem.SessionId != sessionId)
                        {
                            if (!DialogHelper.ShowModalYesNoDialog(AddInService.App, "Confirm data update"
                                    , $"The current workbook session changed to {session?.Name ?? "none"}." + Environment.NewLine + "Do you want to update the data to match the new session ?"))
                            {
                                return -1;
                            }
                        }

                        // The stored parameters are compared with the current ones through
                        // StintsMenuParameters.Equals.
                        var existingCallItemParam = JsonConvert.DeserializeObject<StintsMenuParameters>(existingCallItem.JsonParameters);

                        if (!_menuParameters.Equals(existingCallItemParam))
                        {
                            // Purge existing rows
                            OfficeInteropHelper.ResetTableRows(context.Range.ListObject);
                        }
                    }
                    else
                    {
                        // With no matching call item, a fresh unique id starts a new item.
                        CurrentItemId = CallItem.CreateUniqueId(); //set new one
                    }

                    // If no car matches the number and event, nothing is written, but
                    // SendMenuCalled still runs.
                    var car = _serviceCars.GetCarByCarNumAndEventId(_menuParameters.CarNumber, session?.EventId ?? 0, dataFromServer);
                    if (car != null)
                    {
                        _serviceStints.SetCarStintsInExcel(context, CurrentItemId, sessionId, car.Id, _menuParameters.SelectedFields, dataFromServer, false);
                    }
                }

                SendMenuCalled();
                return -1;
            }
            else
            {
                // Reached whenever the car number is null or empty, including from OnChange and
                // OnGetStints.
                Logger.Warn("Wrong Arguments");
                throw new ArgumentException();
            }
        }
        #endregion

        #endregion

    }
}
