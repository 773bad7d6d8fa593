using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.MvpMsgArgs;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using NLog;
using System;
using System.Collections.Generic;

namespace Atom.Office.AddIn
{
    /// <summary>
    /// Base for one pluggable ribbon menu: supplies its XML fragment, callback handlers keyed
    /// "controlId#callbackName", and the call item recorded when it runs.
    /// </summary>
    public abstract class CustomRibbonMenuBase : IMvpMsgObject
    {
        #region private members
        /// <summary>
        /// Placeholder in the menu XML replaced by the menu id, so control ids in the fragment can
        /// be made unique per menu.
        /// </summary>
        private const string MenuIdTag = "#MenuID#";
        private readonly ILogger _logger;
        private readonly MvpMsgManager _eventManager;
        private readonly string _menuId;
        private bool _isVisible = true;

        #endregion

        #region  contructor
        public CustomRibbonMenuBase(ILogger logger, MvpMsgManager mvpMsgManager, string menuId, string xmlMenuRender, bool isVisible)
        {
            // The id is used to match stored calls back to this menu, so it must be non-empty and
            // unique among menus.
            if (string.IsNullOrWhiteSpace(menuId))
            {
                throw new ArgumentNullException("menuId can't be empty and must be unique");
            }
            _logger = logger;
            _eventManager = mvpMsgManager;
            _menuId = menuId;
            // A null render stays null, and it then contributes only an empty line to the ribbon
            // XML.
            XmlMenuRender = xmlMenuRender?.Replace(MenuIdTag, _menuId);
            MenuHandlers = new Dictionary<string, Func<object[], object?>>();
            _isVisible = isVisible;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the logger instance associated with the Excel add-in menu.
        /// </summary>
        public ILogger Logger => _logger;

        /// <summary>
        /// Gets the event manager instance associated with the MVP message.
        /// </summary>
        public MvpMsgManager EventManager => _eventManager;

        /// <summary>
        /// Gets or sets the XML render code for the Excel add-in menu.
        /// </summary>
        public string XmlMenuRender { get; set; }

        /// <summary>
        /// Gets the unique identifier of the menu.
        /// </summary>
        public string MenuId => _menuId;

        /// <summary>
        /// Gets the dictionary of menu handlers.
        /// </summary>
        public Dictionary<string, Func<object[], object?>> MenuHandlers { get; }

        /// <summary>
        /// Gets or sets the unique identifier of the current item, found in the user configuration.
        /// </summary>
        protected string CurrentItemId { get; set; }

        /// <summary>
        /// Gets a value indicating whether the menu is visible.
        /// </summary>
        protected bool IsVisible => _isVisible;
        #endregion
        #region public methods
        /// <summary>
        /// Sends the menu called event with the specified call item.
        /// </summary>
        public void SendMenuCalled()
        {
            // The call item is built by the derived menu at send time and is recorded against the
            // active sheet by the add-in service.
            _eventManager.Send(nameof(SendMenuCalledArgs), new SendMenuCalledArgs(CreateCallItem()));
        }

        /// <summary>
        /// Determines whether the specified license level is valid.
        /// </summary>
        /// <param name="licenseLevel">The license level to check.</param>
        /// <returns>
        /// <c>true</c> if the specified license level is valid; otherwise, <c>false</c>.
        /// </returns>
        public virtual bool IsLicenseLevelValid(int licenseLevel)
        {
            // Defaults to rejecting every level; derived menus must override to be shown under any
            // license.
            return false;
        }

        /// <summary>
        /// Shows the custom Excel ribbon Menu.
        /// </summary>
        public void ShowMenu()
        {
            _isVisible = true;
        }

        /// <summary>
        /// Hides the Excel ribbon menu.
        /// </summary>
        public void HideMenu()
        {
            _isVisible = false;
        }
        #endregion public methods

        #region IMvpMsgObject members
        /// <summary>
        /// Handles the received Mvp message.
        /// </summary>
        /// <param name="message">The message received.</param>
        /// <param name="args">The arguments passed with the message.</param>
        public virtual void OnMvpMsgreceived(string message, object args)
        {
            // Empty by default; derived menus override to react to messages.
            try
            {
            }
            catch(Exception ex)
            {
                Logger.Warn(GetType().Name +".OnMvpMsgreceived err " + ex.Message);
            }
        }

        /// <summary>
        /// Sends an MVP (Model-View-Presenter) message.
        /// </summary>
        /// <param name="message">The message to be sent.</param>
        /// <param name="args">The arguments associated with the message.</param>
        public void SendMvpMsg(string message, object args)
        {
            EventManager.Send(message, args);
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Sets the parameters for the custom Excel ribbon menu.
        /// </summary>
        /// <param name="itemId">The unique identifier of the item.</param>
        /// <param name="jsonParameters">The JSON parameters for the menu.</param>
        public abstract void SetParameters(string itemId, string jsonParameters);

        /// <summary>
        /// Gets the parameters in JSON format.
        /// </summary>
        /// <returns>The parameters in JSON format.</returns>
        protected abstract string GetParametersJSON();

        /// <summary>
        /// Creates a new instance of the CallItem class.
        /// </summary>
        /// <returns>A new instance of the CallItem class.</returns>
        protected abstract CallItem CreateCallItem();

        #endregion

    }
}
