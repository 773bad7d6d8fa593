using DevExpress.Mvvm;
using DevExpress.Xpf.Core;
using System;
using System.Windows;
using Atom.Core;
using System.Reflection;

namespace LorroRix.Client.View.Helpers
{
    public static class SplashScreenHelper
    {
        public static void ShowSplashScreen()
        {
            // images\LorroRix\LorroRix-logo.png
            Uri logoUri = new Uri($@"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName().Name};component/images/LorroRix/LorroRix-logo.png");

            DXSplashScreenViewModel model = new DXSplashScreenViewModel()
            {
                Copyright = "Version " + AtomAssemblyInfo.AssemblyVersion + System.Environment.NewLine + AtomAssemblyInfo.AssemblyCopyright,
                IsIndeterminate = true,
                Status = "LorroRix ...",
                Title = "Willkomen!",
                Subtitle = "Sie verwenden die neueste Version von LorroRix.",
                Logo = logoUri
            };

            SplashScreenManager manager = SplashScreenManager.Create( () => new  Window() , model);
            // The splash is shown with no owner window, centred on the screen, with input blocking
            // set to None.
            manager.Show(null, WindowStartupLocation.CenterScreen, true, DevExpress.Xpf.Core.InputBlockMode.None, 60000);
        }

        public static void CloseSplashScreen()
        {
            // Closes every splash screen opened through the manager, not just the one shown here.
            SplashScreenManager.CloseAll(false);
        }
    }
}
