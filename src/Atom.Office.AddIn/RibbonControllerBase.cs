using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.MvpMsgArgs;
using Atom.Office.AddIn.Utils;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using Microsoft.Office.Core;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace Atom.Office.AddIn
{
    /// <summary>
    /// Acts as the Excel COM add-in, provides the ribbon XML built from the registered menus and
    /// forwards every ribbon callback to the menu that registered a handler for it.
    /// </summary>
    public abstract class RibbonControllerBase : ExcelComAddIn, IRibbonExtensibility, IDisposable, IMvpMsgObject
    {
        #region private members
        private readonly ILogger _logger;
        private readonly MvpMsgManager _eventManager;
        private readonly CallItemManager _callItemManager;
        private List<CustomRibbonMenuBase> _menus;
        private IRibbonUI _ribbonUi;
        private string _ribbonLabel;
        private string _ribbonTabId;
        private bool _disposedValue;
        #endregion
        public RibbonControllerBase(string label, string ribbonId, ILogger logger, MvpMsgManager mvpMsgManager, CallItemManager callItemManager)
        {
            _eventManager = mvpMsgManager;
            _logger = logger;
            _callItemManager = callItemManager;
            _ribbonLabel = label;
            _ribbonTabId = ribbonId;
            _menus = new List<CustomRibbonMenuBase>();
            //events subscribtions:
            _eventManager.Subscribe(nameof(SheetSelectionChangedArg), this, MsgPriority.Normal);
            // These subscriptions are what connect selection changes and license-driven visibility
            // to the ribbon.
            _eventManager.Subscribe(nameof(UpdateRibbonMenuVisibilityArgs), this, MsgPriority.Normal);
        }
        #region abstract members
        /// <summary>
        /// Build all ribbon menus
        /// </summary>
        protected abstract void BuildRibbonMenu();
        #endregion
        #region  protected properties
        /// <summary>
        /// Gets the list of CustomRibbonMenuBase objects representing the ribbon menus.
        /// </summary>
        protected List<CustomRibbonMenuBase> Menus => _menus;

        /// <summary>
        /// Gets the logger instance for this ribbon controller.
        /// </summary>
        protected ILogger Logger => _logger;

        /// <summary>
        /// Gets the event manager instance for this ribbon controller.
        /// </summary>
        protected MvpMsgManager EventManager => _eventManager;

        #endregion

        #region IRibbonExtensibility Members
        /// <summary>
        /// Gets the custom UI XML for the ribbon.
        /// </summary>
        /// <param name="ribbonID">The ID of the ribbon.</param>
        /// <returns>The custom UI XML for the ribbon.</returns>
        public string GetCustomUI(string ribbonID)
        {
            // Menus are built here rather than in the constructor, so Menus stays empty until
            // Excel asks for the ribbon.
            BuildRibbonMenu();
            // The onLoad name must match RibbonLoaded, and tab id and label are inserted unescaped
            // into single-quoted attributes, so they must not contain quotes.
            return $"<customUI onLoad='RibbonLoaded' xmlns='http://schemas.microsoft.com/office/2009/07/customui' >\r\n                   <ribbon>\r\n                     <tabs>\r\n                      <tab id='{_ribbonTabId}' label='{_ribbonLabel ?? "Custom Menu"}'>\r\n                        {BuildMenusUI()}\r\n                      </tab>\r\n                    </tabs>\r\n                  </ribbon>\r\n                </customUI>";
        }

        /// <summary>
        /// Called when the application begins shutting down.
        /// </summary>
        /// <param name="custom">An array of custom objects.</param>
        public override void OnBeginShutdown(ref Array custom)
        {
            _logger.Info("Excel is closing.");
            // Broadcasts shutdown so the add-in service releases the Excel application object.
            SendMvpMsg(nameof(ExcelAppClosing), new ExcelAppClosing());
        }

        /// <summary>
        /// Loads the custom UI for the ribbon.
        /// </summary>
        /// <param name="ribbonUi">The IRibbonUI object representing the ribbon.</param>
        public void RibbonLoaded(IRibbonUI ribbonUi)
        {
            // The ribbon handle is kept so later selection or visibility changes can invalidate
            // it; before load, invalidation does nothing.
            _ribbonUi = ribbonUi;
            OnLoadRibbon();
        }

        #endregion
        #region  IMvpMsgObject Members
        /// <summary>
        /// Handles the received Mvp message.
        /// </summary>
        /// <param name="message">The message received.</param>
        /// <param name="args">The arguments passed with the message.</param>
        public virtual void OnMvpMsgreceived(string message, object args)
        {
            try
            {
                if (string.IsNullOrEmpty(message)) return;
                switch (message)
                {
                    case nameof(SheetSelectionChangedArg):
                        if (args is not SheetSelectionChangedArg selectionArg) break;
                        UpdateRibbonMenu(selectionArg);
                        break;
                    case nameof(UpdateRibbonMenuVisibilityArgs):
                        if (args is UpdateRibbonMenuVisibilityArgs ribbonVisibilityArg)
                        {
                        UpdateRibbonMenusVisibility(ribbonVisibilityArg.IsVisible, ribbonVisibilityArg.LicenseLevel);
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name +".OnMvpMsgreceived err: " + ex.Message);
            }
        }

        /// <summary>
        /// Sends an MVP (Model-View-Presenter) message.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="args">The arguments associated with the message.</param>
        public virtual void SendMvpMsg(string message, object args)
        {
            if (_eventManager != null)
            {
                _eventManager.Send(message, args);
            }
        }
        #endregion

        #region menu events dispatch handlers
        /// <summary>
        /// Called when a button is clicked in the ribbon menu
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public void ButtonOnAction(IRibbonControl control)
        {
            CallMenuCallback(control.Id, "onAction", new object[] { control });
        }

        /// <summary>
        /// Called when a combo box asks for its item count
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public int ComboBoxGetItemCount(IRibbonControl control)
        {
            // An unmatched control or a failed handler gives -1; a handler must return an int,
            // since any other type makes the cast throw.
            return (int)(CallMenuCallback(control.Id, "getItemCount", new object[] { control }) ?? -1);
        }

        /// <summary>
        /// Called when a combo box asks for an item label
        /// </summary>
        /// <param name="control">the ribbon control</param>
        /// <param name="index">th selected index</param>
        public string ComboBoxGetItemLabel(IRibbonControl control, int index)
        {
            // Handlers returning a non-string yield null here rather than an error.
            return (CallMenuCallback(control.Id, "getItemLabel", new object[] { control, index }) ?? string.Empty) as string;
        }

        /// <summary>
        /// Called when a combo box asks for its text
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public string ComboBoxGetText(IRibbonControl control)
        {
            return (CallMenuCallback(control.Id, "getText", new object[] { control }) ?? string.Empty) as string;
        }

        /// <summary>
        /// Called when a combo box item is clicked in the ribbon menu
        /// </summary>
        /// <param name="control">the ribbon control</param>
        /// <param name="arg">combo box change data argument</param>
        public void ComboBoxOnChange(IRibbonControl control, string arg)
        {
            CallMenuCallback(control.Id, "onChange", new object[] { control, arg });
        }

        /// <summary>
        /// Called when a check box is clicked in the ribbon menu
        /// </summary>
        /// <param name="control">the ribbon control</param>
        /// <param name="state">the check state</param>
        public void CheckBoxOnAction(IRibbonControl control, bool state)
        {
            CallMenuCallback(control.Id, "onAction", new object[] { control, state });
        }

        /// <summary>
        /// Called when a check box asks for its check state
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public bool CheckBoxGetPressed(IRibbonControl control)
        {
            // Missing handlers report unpressed; GetEnabled and GetVisible likewise default to
            // false, so a control without a handler is disabled or hidden.
            return (bool)(CallMenuCallback(control.Id, "getPressed", new object[] { control }) ?? false);
        }

        /// <summary>
        /// Called when a editbox asks for its text
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public string EditBoxGetText(IRibbonControl control)
        {
            return (CallMenuCallback(control.Id, "getText", new object[] { control }) ?? string.Empty) as string;
        }

        /// <summary>
        /// Called when a editbox data changed 
        /// </summary>
        /// <param name="control">the ribbon control</param>
        /// <param name="arg">data changed</param>
        public void EditBoxOnChange(IRibbonControl control, string arg)
        {
            CallMenuCallback(control.Id, "onChange", new object[] { control, arg });
        }

        /// <summary>
        /// Called when a gets a control status
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public bool GetEnabled(IRibbonControl control)
        {
            return (bool)(CallMenuCallback(control.Id, "getEnabled", new object[] { control }) ?? false);
        }

        /// <summary>
        /// Called when a button ask for their image
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public Image GetImage(IRibbonControl control)
        {
            return CallMenuCallback(control.Id, "getImage", new object[] { control }) as Image;
        }

        /// <summary>
        /// Called when a control asks for its label
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public string LabelControlGetLabel(IRibbonControl control)
        {
            return (CallMenuCallback(control.Id, "getLabel", new object[] { control }) ?? string.Empty) as string;
        }

        /// <summary>
        /// Called when a gets a control visibility
        /// </summary>
        /// <param name="control">the ribbon control</param>
        public bool GetVisible(IRibbonControl control)
        {
            return (bool)(CallMenuCallback(control.Id, "getVisible", new object[] { control }) ?? false);
        }

        #endregion

        #region IDisposable members
        /// <summary>
        /// Releases all resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the RibbonControllerBase and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                // Only marks the object disposed; there is nothing to release yet.
                _disposedValue = true;
            }
        }
        #endregion
        #region protected virtual methods
        /// <summary>
        /// Called when the Ribbon loads. 
        /// Override this method to provide custom initialization behavior.
        /// </summary>
        protected virtual void OnLoadRibbon()
        {
        }


        /// <summary>
        /// Updates the visibility of the ribbon menus.
        /// </summary>
        /// <param name="isVisible">true to show the ribbon menus; false to hide the ribbon menus.</param>
        /// <param name="licenseLevel">The license level used to control the visibility of the ribbon menus.</param>
        protected virtual void UpdateRibbonMenusVisibility(bool isVisible, int licenseLevel)
        {

        }
        #endregion
        #region protected methods
        /// <summary>
        /// Invalidates the UI of the Ribbon.
        /// </summary>
        protected void InvalidateRibbonUI()
        {
            // Makes Excel re-query every callback, so handlers must reflect current state at that
            // point.
            _ribbonUi?.Invalidate();
        }
        #endregion
        #region private methods

        /// <summary>
        /// Builds the UI for the menus.
        /// </summary>
        /// <returns>The UI for the menus.</returns>
        private string BuildMenusUI()
        {
            var strXML = new StringBuilder();

            if (_menus != null)
            {
                foreach (var menu in _menus)
                {
                    strXML.AppendLine(menu.XmlMenuRender);
                }
            }
            return strXML.ToString();
        }

        /// <summary>
        /// Calls the menu callback with the specified ribbon control ID and callback name.
        /// </summary>
        /// <param name="ribbonControlId">The ID of the ribbon control.</param>
        /// <param name="callbackName">The name of the callback to be called.</param>
        /// <param name="args">The optional arguments to be passed to the callback.</param>
        /// <returns>The result of the callback, or null if the callback is not found.</returns>
        private object? CallMenuCallback(string ribbonControlId, string callbackName, params object[] args)
        {
            try
            {
                foreach (var menu in _menus)
                {
                    // The first menu with a handler under this key wins, so keys must be unique
                    // across menus.
                    if (menu.MenuHandlers.TryGetValue(ribbonControlId + "#" + callbackName, out var handler))
                    {
                        if (handler != null)
                        {
                            // The scope marks that a menu handler is running until it returns,
                            // including across nested calls.
                            using (var menuCallScope = new MenuCallScope())
                                return handler.Invoke(args);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Handler exceptions are logged and turned into a null result, which each caller
                // maps to its default.
                _logger.Warn(GetType().Name + ".CallMenuCallback err: " + ex.Message);
            }
            // Null also means no menu registered this control and callback pair.
            return null;
        }

        /// <summary>
        /// Updates the Ribbon menu based on the selected worksheet.
        /// </summary>
        /// <param name="arg">The selection change arguments.</param>
        private void UpdateRibbonMenu(SheetSelectionChangedArg? arg)
        {
            if (arg == null)
                return;
            try
            {
                // The table name under the selection identifies which recorded call, if any,
                // applies.
                var listName = arg.Range?.ListObject?.Name;
                var callItem = _callItemManager.GetCallItem(arg.WorkbookId, arg.WorksheetId, listName);
                if (callItem == null)
                {
                        // Outside a recorded table every menu is reset with null parameters, so
                        // SetParameters must accept nulls.
                        foreach (var menu in _menus)
                        {
                            menu.SetParameters(null, null);
                        }
                        _ribbonUi?.Invalidate();
                    return;
                }
                foreach (var menu in _menus)
                {
                    // Only the menu that produced the table is loaded with its saved parameters,
                    // and its tab is brought forward.
                    if (menu.MenuId == callItem.MenuId)
                    {
                        menu.SetParameters(callItem.ItemId, callItem.JsonParameters);
                        _ribbonUi?.ActivateTab(_ribbonTabId);
                        _ribbonUi?.Invalidate();
                        break;

                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(GetType().Name +".UpdateRibbonMenu err: " + ex.Message);
            }
        }
        #endregion
    }

}
