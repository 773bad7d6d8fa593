/*
 * Provides a base for LorroRix menus that need AddInService: it keeps the service, exposes it, and
 * adds the shared CanDoUpdate check against stored call items for the selected table.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using ExcelDna.Integration;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;
using NLog;
using System;

namespace LorroRix.Addin.MenuGui
{
	public abstract partial class LorroRixMenuBase : Atom.Office.AddIn.CustomRibbonMenuBase
	{
        public LorroRixMenuBase(ILogger logger, Atom.Office.AddIn.MvpMessage.MvpMsgManager mvpMsgManager, String menuId, String xmlMenuRender, Boolean isVisible, AddInService addInService)
               : base(logger, mvpMsgManager, menuId, xmlMenuRender, isVisible)
        {
            // The Excel application and the call item store used by derived menus are reached
            // through this service.
            _addInService = addInService;
        }

        #region Getters
        public AddInService AddInService { get { return _addInService; } }
        #endregion

        #region Protected Methods
        /// <summary>
        /// True only when the selection is in a table that already has a stored LorroRix call item;
        /// menus use this to update existing tables without creating new ones.
        /// </summary>
        protected virtual Boolean CanDoUpdate()
        {
            using (ExcelContext context = OfficeInteropHelper.GetCurrentContext(_addInService.App))
            {
                if (context.Range == null || context.Worksheet == null)
                {
                    return false;
                }

                // CurrentItemId is overwritten as a side effect even when false is returned, and
                // becomes null when the selection is outside a table.
                this.CurrentItemId = context.Range.ListObject?.Name;
                // A stored item of another call item type also yields false because of the
                // as-cast.
                return (this._addInService.CallItemManager.GetCallItem(context.GetWorkbookID(), context.GetWorksheetID(), this.CurrentItemId) as LorroRixCallItem) != null;
            }
        }
        #endregion
    }
}
