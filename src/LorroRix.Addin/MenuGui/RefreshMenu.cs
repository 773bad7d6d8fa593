/*
 * Provides a ribbon refresh button that rebinds every call item on the active sheet to the current
 * session. After the user confirms, it loads the sheet's items, sets each item's SessionId, saves
 * it back with AddOrReplace, and sends all of them in one RefreshCallItemsArgs message. The menu
 * does not fetch data itself; it only updates and broadcasts the items. No parameters are kept, so
 * SetParameters and GetParametersJSON do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Excel = Microsoft.Office.Interop.Excel;
using Office = Microsoft.Office.Core;
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using NLog;
using System.Drawing;
using LorroRix.Addin.Utils;
using LorroRix.Addin.Properties;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using LorroRix.Addin.Services;
using LorroRix.Client.WebApiProxy;
using Atom.Office.AddIn.MvpMsgArgs;
using Atom.Office.AddIn.MvpMessage;

namespace LorroRix.Addin.MenuGui
{
    public partial class RefreshMenu : CustomRibbonMenuBase
    {
        public RefreshMenu(ILogger logger, MvpMsgManager mvpMsgManager, AddInService addInService, ServiceSession serviceSession, Boolean isVisible) : base(logger, mvpMsgManager, "RefreshMenu", LorroRix.Addin.Properties.Resources.RefreshMenuGui, isVisible)
        {
            _addInService = addInService;
            _serviceSession = serviceSession;

            this.MenuHandlers[$"btRefreshSheet#onAction"] = arg => OnRefreshClick(arg);
            this.MenuHandlers[$"btRefreshSheet#getImage"] = arg => GetButtonImage(arg);

            this.MenuHandlers[$"RefreshMenu#getVisible"] = arg => GetVisible(arg);
        }

        #region Menu callbacks

        public int OnRefreshClick(object[] args)
        {
            // Unlike the other menus, this context is not wrapped in a using block.
            ExcelContext context = OfficeInteropHelper.GetCurrentContext(_addInService.App);
            if (context.Worksheet == null)
            {
                // With no active sheet, the click does nothing and no dialog is shown.
                return -1;
            }

            //Ask the user to confirm the refresh of the active sheet
            if (DialogHelper.ShowModalYesNoDialog(_addInService.App, "Confirm refresh", $"The current sheet data will be updated according to the current session.{Environment.NewLine}Do you want to continue ?"))
            {
                string currentWorkbookId = context.GetWorkbookID();
                string currentWorksheetId = context.GetWorksheetID();
                // Collects every call item stored for this sheet, one per tracked table.
                var callItems = _addInService.CallItemManager.GetCallItemByWorksheetId(currentWorkbookId, currentWorksheetId);

                // An empty sheet makes the confirmed refresh a no-op.
                if (callItems != null && callItems.Count() > 0)
                {
                    var currentSession = _serviceSession.GetSession();
                    // Without a current session, nothing is changed or sent even though the user
                    // confirmed.
                    if (currentSession != null)
                    {
                        var updatedCallItems = new List<CallItem>();
                        // Items on the sheet are assumed to be LorroRixCallItem; any other type
                        // would fail the cast in this loop.
                        foreach (LorroRixCallItem lorroRixCallItem in callItems)
                        {
                            // Each item is moved to the current session; e.g. items saved under
                            // session 12 become session 15 when 15 is current.
                            lorroRixCallItem.SessionId = currentSession.Id.Value;
                            updatedCallItems.Add(lorroRixCallItem);

                            // Saves the changed item back so the new SessionId is kept in the
                            // store.
                            _addInService.CallItemManager.AddOrReplace(currentWorkbookId, lorroRixCallItem);
                        }

                        // One message carries all updated items, so any listener refreshes the
                        // whole sheet at once.
                        SendMvpMsg("RefreshCallItemsArgs", new RefreshCallItemsArgs(updatedCallItems));
                    }
                }
            }

            return -1;
        }

        public Image GetButtonImage(object[] arg)
        {
            return PathHelper.GetImage("Refresh_64x64.png");
        }

        public Boolean GetVisible(object[] args)
        {
            return this.IsVisible;
        }
        #endregion

        public override bool IsLicenseLevelValid(int licenseLevel)
        {
            //no validation required
            return licenseLevel >= 0;
        }

        public override void SetParameters(string itemId, string jsonParameters)
        {
            //No implementation required for RefreshMenu
        }

        protected override string GetParametersJSON()
        {
            //No implementation required for RefreshMenu
            return null;
        }

        protected override CallItem CreateCallItem()
        {
            // The item gets only MenuId and null JsonParameters, with no item id or session id.
            var lorroRixCallItem = new LorroRixCallItem()
            {
                MenuId = MenuId,
                JsonParameters = GetParametersJSON()
            };

            return lorroRixCallItem;
        }
    }
}
