using Atom.Core;
using Castle.MicroKernel;
using System;
using System.Threading;

namespace Atom.Mvp
{
    /// <summary>
    /// Permets de configurer l'application, sans dépendre de la technologie (WPF, winform...)
    /// </summary>
    public interface IApp
    {
        AppData Infos { get; }
        IKernel Kernel { get; }
        Factory.IViewFactory ViewManager { get; }

        /// <summary>
        /// InitIocBase is expected to run before InitIoc.
        /// </summary>
        void InitIocBase();

        void InitIoc();

        void InitOpenSourceList();

        void SetTheme();

        void SetThemeDevExpress();

        void ShowSplashDevExpress();

        void CloseSplashDevExpress();

        void SetMessageSplashDevExpress(string msg);

        void DisplaySplashScreen();

        void DisplayMainForm();

        void CloseApp();

        void CreateAppDirectoriesOrFiles();

        bool AutoConnectWithArgs();

        /// <summary>
        /// Génère le fichier de licence externe à envoyer par email.
        /// Note: modifiez l'email du clientkey et le clientid
        /// </summary>
        void GenerateExternalLicense();

        void CheckExternalLicense();

        /// <summary>
        /// Loading may be cancelled through cancellationToken.
        /// </summary>
        void PreLoad(CancellationToken cancellationToken);

        /// <summary>
        /// Entry point for errors that stop the application.
        /// </summary>
        void FatalError(Exception ex);
    }
}
