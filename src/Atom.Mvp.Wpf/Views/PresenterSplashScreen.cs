/*
 * Splash screen that shows the product name and version and loading text from "LoadingMessage",
 * and closes when the main form sends "MainFormLoad".
 */
using Atom.Core;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public class PresenterSplashScreen : PresenterBaseWpf<IViewSplashScreen>
    {
        string _message = "Loading...";

        public PresenterSplashScreen(IViewSplashScreen view)
            : base(view)
        {
            SubscribeMvpMsg("LoadingMessage", MsgPriority.Major);
            SubscribeMvpMsg("MainFormLoad", MsgPriority.Major);
        }

        /// <summary>
        /// Example: product "Demo" and version "1.2" give "Demo V1.2".
        /// </summary>
        public string ProductName => AtomAssemblyInfo.AssemblyProduct+" V"+AtomAssemblyInfo.AssemblyVersion;

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        public override void OnMvpMsgreceived(string message, object args)
        {
            switch (message)
            {
                case "LoadingMessage":
                    // A non-string argument sets Message to null.
                    Message = args as string;
                return;

                case "MainFormLoad":
                // Break rather than return, so control reaches CloseView below; every other case
                // returns first.
                break;

                default:
                return;
            }
            CloseView();
        }
    }
}
