/*
 * Presenter for the licence screen. It re-checks the licence string from the current application,
 * and it writes a fingerprint file and shows it selected in Explorer. It also opens a support mail
 * link. It passes true as the base flag that PresenterMainBaseWpf fills from disableLicenceCheck.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using Atom.Core;
using Atom.Core.Security;
using Atom.Mvp.Wpf.Views.Interfaces;

namespace Atom.Mvp.Wpf.Views
{
    public class PresenterSecurity : PresenterBaseWpf<IViewSecurity>, IPresenterAppSecurity
    {
        public PresenterSecurity(IViewSecurity view)
            : base(view, true)
        {
            // Refresh runs at construction, before the view first asks for data.
            Refresh();
        }

        /// <summary>
        /// Runs the licence check again (AppStarter hands it to the view).
        /// </summary>
        public bool CheckSecurity() => AtomSecurity.CheckSecurity((Application.Current as IApp)?.Infos.SecurityString);

        /// <summary>
        /// The result flag is ignored; the view closes either way.
        /// </summary>
        public void CloseView(bool isSecuritySuccess) => CloseView();

        public RelayCommand OpenFileCmd
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    try
                    {
                        // Wait cursor for the whole operation; the finally block always restores
                        // it, even when an exception is caught.
                        Mouse.OverrideCursor = Cursors.Wait;

                        var app = (Application.Current as IApp);
                        // Mettre a jour l'intype avant de generer le fichier.
                        if (app != null)
                        {
                            // Skipped when the current application does not implement IApp.
                            app.GenerateExternalLicense();
                        }

                        FingerprintFile.CreateFingerprint();

                        var path = FingerprintFile.GetFilePath();

                        // Explorer's /select switch opens the folder with the file highlighted;
                        // the path is quoted to allow spaces.
                        Process.Start("explorer.exe", "/select, \"" + path + "\"");
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                });
            }
        }

        public RelayCommand MailCmd
        {
            get
            {
                return new RelayCommand(obj =>
                {
                    try
                    {
                        // Failures to open the mail client are caught and ignored.
                        UrlHelpers.OpenUrl("mailto:support@vendor.example");
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
