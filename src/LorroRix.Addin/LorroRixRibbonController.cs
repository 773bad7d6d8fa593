/*
 * Builds and drives the add-in's ribbon. The constructor keeps the services and subscribes to
 * "ProxyConfigChanged", and that message triggers a session reload. BuildRibbonMenu adds the
 * license, config, refresh, cars, laps, car-results, car-gaps and stints menus, then sets their
 * visibility from the license check. The license menu is shown only when the license check fails.
 * Every other menu is shown only when the check succeeds and the menu accepts the license level.
 * On ribbon load, the config menu is seeded with the configured port number before the session is
 * loaded.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.DataManager;
using Atom.Office.AddIn.MvpMessage;
using Atom.Office.AddIn.Utils.ExcelHelpers;
using ExcelDna.Integration.CustomUI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using NLog;
using LorroRix.Addin.MenuGui;
using LorroRix.Addin.MvpMsgArgs;
using LorroRix.Addin.Services;
using LorroRix.Addin.Utils;
using System;

namespace LorroRix.Addin
{
    public partial class LorroRixRibbonController : RibbonControllerBase
    {
        public LorroRixRibbonController(
            AddInService addInService,
            ILogger logger,
            MvpMsgManager mvpMsgManager,
            CallItemManager callItemManager,
            ServiceCars serviceCars,
            ServiceLaps serviceLaps,
            ServiceStints serviceStints,
            ServiceApiProxy serviceApiProxy,
            ServiceConfig serviceConfig,
            ServiceSession serviceSession
        ) : base("LorroRix", "lorrorixribbon01", logger, mvpMsgManager, callItemManager)
        {
            _serviceCars = serviceCars;
            _serviceLaps = serviceLaps;
            _serviceStints = serviceStints;
            _serviceApiProxy = serviceApiProxy;
            _addInService = addInService;
            _serviceConfig = serviceConfig;
            _serviceSession = serviceSession;

            // subscribe to events
            this.EventManager.Subscribe("ProxyConfigChanged", this, MsgPriority.Major);
        }

        public override void OnMvpMsgreceived(string message, Object args)
        {
            // The base handler runs first, and the reload happens after it.
            base.OnMvpMsgreceived(message, args);

            // The reload needs both the message name and a ProxyConfigChanged payload. A matching
            // name with any other payload type is ignored.
            if (message == "ProxyConfigChanged" && args is ProxyConfigChanged msgArgs)
            {
                this.LoadInitialData();
            }
        }

        /// <summary>
        /// The license menu is built visible on IsFailure and every other menu on IsSuccess. The
        /// visibility pass at the end then refines this per menu by license level.
        /// </summary>
        protected override void BuildRibbonMenu()
        {
            // license menu
            this.Menus.Add(new LicenseMenu(
                Logger,
                EventManager,
                IsValidLicense.ErrorMsg,
                _addInService,
                IsValidLicense.IsFailure
            ));

            // config menu
            this.Menus.Add(new ConfigMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            // refresh menu
            this.Menus.Add(new RefreshMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            this.Menus.Add(new CarsMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceCars,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            this.Menus.Add(new LapsMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceCars,
                _serviceLaps,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            this.Menus.Add(new CarResultsMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceCars,
                _serviceLaps,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            this.Menus.Add(new CarGapsMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceLaps,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            this.Menus.Add(new StintsMenu(
                Logger,
                EventManager,
                _addInService,
                _serviceCars,
                _serviceStints,
                _serviceSession,
                IsValidLicense.IsSuccess
            ));

            // This pass applies each menu's license-level check. For example, CarGapsMenu needs
            // level 2 or higher, so at level 1 it is hidden even though the license check
            // succeeded.
            this.UpdateRibbonMenusVisibility(IsValidLicense.IsSuccess, IsValidLicense.Value);
        }

        protected override void OnLoadRibbon()
        {
            // The config menu is restored before the session is loaded. Each step catches its own
            // exceptions, so a failure in the first does not stop the second.
            this.RestoreConfigMenu();
            this.LoadInitialData();
        }

        protected override void UpdateRibbonMenusVisibility(bool isVisible, int licenseLevel)
        {
            // With no menus there is nothing to show or hide, and the ribbon is not invalidated.
            if (this.Menus == null)
            {
                return;
            }

            try
            {
                foreach (var menu in this.Menus)
                {
                    // The license menu uses the opposite rule to the others. A valid license
                    // (isVisible true) hides it, and an invalid one shows it so the license
                    // problem can be addressed.
                    if (menu.MenuId == "LicenseMenu")
                    {
                        if (isVisible)
                        {
                            menu.HideMenu();
                        }
                        else
                        {
                            menu.ShowMenu();
                        }
                        continue;
                    }
                    else
                    {
                        // Both conditions must hold. If the license check fails, every menu except
                        // the license menu is hidden, whatever the level.
                        if (isVisible && menu.IsLicenseLevelValid(licenseLevel))
                        {
                            menu.ShowMenu();
                        }
                        else
                        {
                            menu.HideMenu();
                        }
                        continue;
                    }
                }

                // The ribbon is invalidated once, after every menu's state has been set, rather
                // than once per menu.
                this.InvalidateRibbonUI();
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + ".UpdateRibbonMenusVisibility err: " + ex.Message);
            }
        }

        private void LoadInitialData()
        {
            try
            {
                // The returned session is not used here. Failures, such as an unreachable proxy,
                // only produce a warning.
                _serviceSession.GetSession();
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + ".LoadInitialData err: " + ex.Message);
            }
        }

        private void RestoreConfigMenu()
        {
            try
            {
                foreach (var menu in this.Menus)
                {
                    // Menus are matched by id, so their position in Menus does not matter.
                    if (menu.MenuId != "ConfigMenu")
                    {
                        continue;
                    }

                    // The port number is the only setting copied from the configuration into the
                    // menu.
                    var parameters = new ConfigMenuParameters()
                    {
                        PortNumber = _serviceConfig.Config.PortNumber,
                    };

                    var str = JsonConvert.SerializeObject(parameters);
                    // A null item id means the parameters are not tied to any table. The loop
                    // stops after the first ConfigMenu.
                    menu.SetParameters(null, str);
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(this.GetType().Name + ".LoadConfig err: " + ex.Message);
            }
        }
    }
}
