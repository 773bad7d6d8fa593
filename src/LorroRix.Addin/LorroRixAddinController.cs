/*
 * Wires the LorroRix add-in into the shared add-in base. It builds a daily log path, checks the
 * license and server version through the web API proxy, and registers data managers, services, the
 * ribbon and the auto-update menus in the DI container. It then points the proxy at the configured
 * port and hands the ribbon and the auto-update objects to the base. InitializeProxyServices and
 * InitializeRibbons resolve services that InitializeServices registers, so registration has to run
 * first.
 */
using Atom.Office.AddIn;
using Atom.Office.AddIn.AutoUpdate;
using Atom.Office.AddIn.Utils;
using ExcelDna.Integration;
using Microsoft.Extensions.DependencyInjection;
using LorroRix.Addin.AutoUpdate;
using LorroRix.Addin.DataManager;
using LorroRix.Addin.Services;
using System.Collections.Generic;
using System.IO;
using LorroRix.Addin.Utils;
using System;

namespace LorroRix.Addin
{
    public class LorroRixAddinController : AddInControllerBase
    {
        public LorroRixAddinController() : base()
        {
            var fileDate = DateTime.Now.ToString("yyyyMMdd");
            // One log file per calendar day. The date is taken once, at construction, so a
            // long-running session keeps writing to the file named after the day it started.
            LogFilePath = Path.Combine(PathHelper.GetAppLocalPath(), "Logs\\AddInLog_" + fileDate + ".txt");
        }

        protected override Result<int> CheckLicense()
        {
            var serviceApiProxy = SimpleDependencyInjection.Instance.ServiceProvider.GetService<ServiceApiProxy>();
            var code = serviceApiProxy.LicenseApi.License_GetLicense();

            // A license code of 0 is rejected. Any other value, negative ones included, counts as
            // valid and is passed back as the result value.
            if (code == 0)
            {
                return Result.Fail<int>("Starter license is not allowed to access the addin."); // license is error, inform the user
            }
            else
            {
                return Result.Ok<int>(code); // license is valid
            }
        }

        protected override bool CheckNewVersion()
        {
            try
            {
                var serviceApiProxy = SimpleDependencyInjection.Instance.ServiceProvider.GetService<ServiceApiProxy>();
                var result = serviceApiProxy.LicenseApi.License_GetExcelAddinVersion();
                if (string.IsNullOrEmpty(result))
                {
                    return false;
                }

                var assembly = this.GetType().Assembly;
                var version = assembly.GetName().Version.ToString();

                // The server value arrives as a quoted JSON string, so the surrounding quotes are
                // trimmed before splitting on dots.
                var currentVersion = result.Trim('"').Split('.');
                var thisVersion = version.Split('.');

                for (int i = 0; i < 3; i++)
                {
                    // A part that is not a number, or a version with fewer than three parts,
                    // throws here and is caught below as "no new version".
                    var serverPart = int.Parse(currentVersion[i]);
                    var localPart = int.Parse(thisVersion[i]);
                    if (serverPart > localPart)
                    {
                        return true;
                    }
                    if (serverPart < localPart)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        // 繼承類別需要override這個函數來註冊服務
        protected override void InitializeServices(ServiceCollection serviceCollection)
        {
            //1. DataManager Ref.
            serviceCollection.AddSingleton<CarDataManager>();
            serviceCollection.AddSingleton<LapDataManager>();
            serviceCollection.AddSingleton<SessionDataManager>();
            serviceCollection.AddSingleton<StintDataManager>();
            serviceCollection.AddSingleton<CarResultDataManager>();
            serviceCollection.AddSingleton<CarGapDataManager>();

            //2. Service Ref
            serviceCollection.AddSingleton<ServiceConfig>();
            serviceCollection.AddSingleton<ServiceApiProxy>();
            serviceCollection.AddSingleton<ServiceCars>();
            serviceCollection.AddSingleton<ServiceLaps>();
            serviceCollection.AddSingleton<ServiceStints>();
            serviceCollection.AddSingleton<ServiceSession>(); // Excel Services

            //3. Excel Ref
            serviceCollection.AddSingleton<LorroRixRibbonController>(); // Ribbon Controller

            // Registers this already-built controller instance so services that depend on
            // AddInControllerBase receive the running controller.
            serviceCollection.AddSingleton<AddInControllerBase>(this);
            serviceCollection.AddSingleton<IDoAutoUpdateCondition, DoAutoUpdateCondition>();
            // The auto-update menus are transient, so each GetRequiredService call in
            // InitializeRibbons creates a fresh instance.
            serviceCollection.AddTransient<AutoUpdateLapsMenu>();
            serviceCollection.AddTransient<AutoUpdateCarsMenu>();
            serviceCollection.AddTransient<AutoUpdateStintsMenu>();
            serviceCollection.AddTransient<AutoUpdateCarResultsMenu>();
            serviceCollection.AddTransient<AutoUpdateCarGapsMenu>();

            base.InitializeServices(serviceCollection);
        }

        protected override void InitializeProxyServices()
        {
            var service = SimpleDependencyInjection.Instance.ServiceProvider.GetService<ServiceApiProxy>();
            var config = SimpleDependencyInjection.Instance.ServiceProvider.GetService<ServiceConfig>();
            // Creating ServiceConfig here loads the saved config, and the proxy clients are then
            // rebuilt against that port, 9000 unless the file says otherwise.
            service.SetPort(config.Config.PortNumber);
        }

        protected override void InitializeRibbons(ServiceProvider serviceProvider, List<ExcelComAddIn> ribbonAddIns)
        {
            //List of RibbonControl
            var ribbon_Controller = serviceProvider.GetRequiredService<LorroRixRibbonController>();
            // Passes on the license state kept by the base so the ribbon can react to it.
            ribbon_Controller.IsValidLicense = IsValidLicense;
            ribbonAddIns.Add(ribbon_Controller);

            var serviceAutoUpdate = serviceProvider.GetRequiredService<ServiceAutoUpdate>();
            // The keys are the names under which the auto-update service tracks each menu. The
            // shared condition lets every menu refresh only while a session exists.
            serviceAutoUpdate.RegisterAutoUpdateObjects(new Dictionary<string, IAutoUpdate>
            {
               {"LapsMenu", serviceProvider.GetRequiredService<AutoUpdateLapsMenu>() },
               {"StintsMenu", serviceProvider.GetRequiredService<AutoUpdateStintsMenu>() },
               {"CarResultsMenu", serviceProvider.GetRequiredService<AutoUpdateCarResultsMenu>() },
               {"CarGapsMenu", serviceProvider.GetRequiredService<AutoUpdateCarGapsMenu>() },
               {"CarsMenu", serviceProvider.GetRequiredService<AutoUpdateCarsMenu>() }
            }, serviceProvider.GetRequiredService<IDoAutoUpdateCondition>());
        }

        protected override void InitializeKnownTypes()
        {
            // Registers the derived call item as a known type with KnowTypesRegister.
            KnowTypesRegister.Instance.AddKnownType(typeof(LorroRixCallItem));
        }
    }
}
