/*
 * Provides a ribbon menu for license errors. It shows the error message passed in at construction
 * and offers a reload button that sends a ValidateLicenseArg message through the MVP message
 * manager. It stores no parameters and builds no call item.
 */
using System;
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
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.MvpMsgArgs;

namespace LorroRix.Addin.MenuGui
{
    public partial class LicenseMenu : CustomRibbonMenuBase
    {
        #region Constructor
        public LicenseMenu(ILogger logger, MvpMsgManager mvpMsgManager, String errorMessage, AddInService addInService, Boolean isVisible) : base(logger, mvpMsgManager, "LicenseMenu", LorroRix.Addin.Properties.Resources.LicenseMenuGui, isVisible)
        {
            // The label text is fixed for the lifetime of this menu instance; GetLabel only
            // returns it.
            _errorMessage = errorMessage;
            _addInService = addInService;

            //Event listeners
            this.MenuHandlers[$"LicenseMenu#getVisible"] = arg => GetVisible(arg);

            // Binds Menu Items
            this.MenuHandlers[$"lbLicenseErr#getLabel"] = arg => GetLabel(arg);
            this.MenuHandlers[$"btReloadMenu#onAction"] = arg => OnReloadMenu(arg);
            this.MenuHandlers[$"btReloadMenu#getImage"] = arg => GetButtonImage(arg);
        }
        #endregion

        #region Menu callbacks
        public String GetLabel(object[] args)
        {
            return _errorMessage;
        }
        public Int32 OnReloadMenu(object[] args)
        {
            // The menu itself only posts the message; the receiver performs the license
            // validation.
            SendMvpMsg("ValidateLicenseArg", new ValidateLicenseArg());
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
            // Non-negative levels, including 0, pass, so this menu can still show when licensing
            // fails.
            return licenseLevel >= 0;
        }

        public override void SetParameters(string itemId, string jsonParameters)
        {
            //No implementation required for unregistered menu
        }

        protected override CallItem CreateCallItem()
        {
            //No implementation required for unregistered menu
            return null;
        }

        protected override string GetParametersJSON()
        {
            //No implementation required for unregistered menu
            return null;
        }
    }
}
