/*
 * Presents the license dialog: it reads license state from AtomSecurity, shows or hides the cloud,
 * starter, fingerprint and trial controls to match, and runs activation, deactivation, offline
 * request and license-file import actions. Most action handlers call UpdateGui after the security
 * call and then, on failure, write the returned error text into the info box, so the message
 * replaces the license summary UpdateGui just wrote. After an action, the view closes when
 * CheckSecurityDelegate reports true. Proxy settings are loaded once in the constructor and kept
 * in a field that the proxy dialog edits and saves.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using Atom.Core;
using Atom.Core.Proxy;
using Atom.Core.Security;
using Atom.Mvp.Wpf.Views;
using Atom.Mvp.Wpf.Views.Interfaces;
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Editors;


namespace Atom.Mvp.Wpf.Views
{
    /// <summary>
    /// Interaction logic for ViewSecurity.xaml
    /// </summary>
    public partial class ViewSecurity : ViewBaseWpf, IViewSecurity
    {
        /// <summary>
        /// Loaded once per view instance and reused by BtnProxy_Click, so repeated proxy edits in
        /// this view start from the values last saved here.
        /// </summary>
        private ProxySetting _proxySetting;

        public ViewSecurity()
        {
            InitializeComponent();
            _proxySetting = ProxyManager.LoadProxySetting();
            // The first UpdateGui runs on Loaded, once the XAML controls are in place, rather than
            // in the constructor.
            Loaded += ViewSecurity_Loaded;
        }

        /// <summary>
        /// Supplied by the owner; each handler that may finish the dialog calls it and closes the
        /// view only when it returns true. When null, these checks never close the view.
        /// </summary>
        public Func<bool> CheckSecurityDelegate
        { get; set; }


        /// <summary>
        /// Invoked with true by CloseClick just before the view closes.
        /// </summary>
        public Action<bool> CloseFormDelegate
        { get; set; }

        /// <summary>
        /// Overrides the base factory so this view is hosted in a DevExpress DXWindow.
        /// </summary>
        protected override Window WindowFactory()
        {
           return new DevExpress.Xpf.Core.DXWindow();
        }

        /// <summary>
        /// Recomputes every license control from the current AtomSecurity state and the
        /// fingerprint-mode checkbox; it runs on load, when that checkbox changes, after a license
        /// file is added, and after each activation or deactivation call.
        /// </summary>
        private void UpdateGui()
        {
            bool appTrialValid = AtomSecurity.IsTrialLicenseValid;
            bool appTrialExpired = AtomSecurity.IsTrialLicenseExipred;

            bool appCloudValid = AtomSecurity.IsCloudLicenseValid;
            bool appFingerprintLicenseValid = AtomSecurity.IsFingerprintLicenseValid && AtomSecurity.IsReleaseAllowed;

            // True when neither a cloud nor a fingerprint license is valid, that is, when no such
            // license is active yet; the cloud and fingerprint tabs and the mode checkbox use it
            // to decide whether to offer a choice.
            bool groupLicenseValid = (appCloudValid || appFingerprintLicenseValid) == false;

            // Example: with cloud licensing enabled, no valid license and this box unchecked, the
            // cloud tab below is shown and the fingerprint tab hidden; checking it swaps the two,
            // provided fingerprint licensing is enabled.
            bool isFingerPrintMode = cbFingerprintMode.IsChecked.Value;


            // Cloud tab
            tabCloud.Visibility = AtomSecurity.AppCloudLicenseEnabled && (groupLicenseValid || appCloudValid) && isFingerPrintMode == false ? Visibility.Visible : Visibility.Collapsed;
            tbCloudLicenseNumber.Text = AtomSecurity.LicenseKeyCloud;
            tbCloudLicenseNumber.IsReadOnly = appCloudValid;
            btnDesactivateCloud.IsEnabled = appCloudValid;
            // Activation stays disabled here even when a key is already in the box;
            // TbCloudLicenseNumber_EditValueChanging enables it only once the typed key is long
            // enough.
            btnActivateCloud.IsEnabled = false;
            lblCloud.Visibility = !appCloudValid ? Visibility.Visible : Visibility.Collapsed;
            lblCryptlexLink.Visibility = !appCloudValid ? Visibility.Visible : Visibility.Collapsed;
            // Desactivated for release 2.0 :  Button "Load"
            btnGenerateActivationRequest.IsEnabled = false;
            // Like the activation-request button above, this is re-enabled only by the key
            // editor's change handler.
            btnLoadOfflineActivation.IsEnabled = false;
            // Offline deactivation requests are possible only while a cloud license is valid.
            btnGenerateDeactivationRequest.IsEnabled = appCloudValid;

            // Starter tab
            bool starterTabVisible = AtomSecurity.AppCloudLicenseEnabled && AtomSecurity.AppStarterLicenseAllowed && !appCloudValid;
            // The starter button and its label show only while starter licensing is allowed and no
            // cloud license is valid.
            btnActivateStarter.Visibility = starterTabVisible ? Visibility.Visible : Visibility.Collapsed;
            btnActivateStarter.IsEnabled = !appCloudValid;
            lblStarter.Visibility = starterTabVisible ? Visibility.Visible : Visibility.Collapsed;
            // Selects the cloud tab whenever it is visible; the fingerprint tab's selection is set
            // later, so if both end up visible the fingerprint tab is the one selected.
            tabCloud.IsSelected = tabCloud.Visibility == Visibility.Visible;



            // Fingerprint tab
            tabFingerprint.Visibility = (AtomSecurity.AppFingerprintLicenseEnabled && (groupLicenseValid || appFingerprintLicenseValid) && (isFingerPrintMode || appFingerprintLicenseValid)) ? Visibility.Visible : Visibility.Collapsed;
            // The mode checkbox is offered only while no cloud or fingerprint license is valid, so
            // a licensed user cannot switch modes.
            cbFingerprintMode.Visibility = groupLicenseValid ? Visibility.Visible : Visibility.Collapsed;
            tabFingerprint.IsSelected = tabFingerprint.Visibility == Visibility.Visible;


            // Trial
            bool visible = AtomSecurity.AppTrialLicenseEnabled && !appCloudValid && !appFingerprintLicenseValid && !appTrialValid && !appTrialExpired;
            // Trial activation is offered only when trial licensing is enabled, no other license
            // is valid, and the trial is neither active nor expired, so an expired trial cannot be
            // restarted here.
            btnTrial.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            lblTrial.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

            // Info
            string info = AtomSecurity.GetlicenseInfo();
            // Writes the license summary; handlers that call UpdateGui may overwrite it afterwards
            // with an error message.
            tbLicenseInfo.Text = info;
        }

        /// <summary>
        /// Copies a chosen XML license file into the application data folder, then closes the view
        /// if the security check passes; a failed copy also closes it.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            using (var ofd = new OpenFileDialog())
            {
                ofd.Filter = "Xml license file (*.xml)|*.xml";

                if (ofd.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(ofd.FileName))
                {
                    var f = new System.IO.FileInfo(ofd.FileName);
                    bool copy = PathTools.CopyFile(f.FullName, PathTools.GetApplicationDataPath(""), f.Name);
                    if (copy)
                    {
                        if (CheckSecurityDelegate != null && CheckSecurityDelegate() == true)
                            Presenter.CloseView();
                    }
                    else
                    {
                        Presenter.CloseView();
                    }

                }
            }

        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            CloseFormDelegate?.Invoke(true);
            Presenter.CloseView();
        }

        /// <summary>
        /// Same import as Button_Click, but after a successful copy it refreshes the controls and
        /// stays open unless the security check passes; a failed copy still closes the view.
        /// </summary>
        private void BtAddLic_Click(object sender, RoutedEventArgs e)
        {

            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Xml licence file (*.xml)|*.xml";

                if (ofd.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(ofd.FileName))
                {
                    var f = new System.IO.FileInfo(ofd.FileName);
                    bool copy = PathTools.CopyFile(f.FullName, PathTools.GetApplicationDataPath(""), f.Name);
                    if (copy)
                    {
                        if (CheckSecurityDelegate != null && CheckSecurityDelegate() == true)
                            Presenter.CloseView();
                        UpdateGui();
                        // Returning here skips the close below, which is reached only when the
                        // copy fails.
                        return;
                    }
                    Presenter.CloseView();
                }
            }


        }

        private void BtnBrowseToFingerprint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The wait cursor is reset in finally so it is restored even when fingerprint
                // creation or the Explorer launch throws.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                AtomSecurity.CreateFingerprint();
                var path = AtomSecurity.GetFingerprintFilePath();
                // Explorer's /select switch opens the containing folder with the fingerprint file
                // highlighted.
                Process.Start("explorer.exe", "/select, " + path);
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the dialog stays as it was.
                Presenter?.Logger.Warn(GetType().Name + ".BtnBrowseToFingerprint_Click err: " + ex.Message);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }

        }

        /// <summary>
        /// Activates online with the typed key; an empty box does nothing.
        /// </summary>
        private void BtnActivateCloud_Click(object sender, RoutedEventArgs e)
        {

            var licencenumber = tbCloudLicenseNumber.Text;
            if (string.IsNullOrEmpty(licencenumber) == false)
            {
                bool res = AtomSecurity.ActivateCloudLicense(licencenumber, out string errmsg);
                // UpdateGui runs first because it rewrites tbLicenseInfo; the error text below
                // would otherwise be replaced.
                UpdateGui();
                if (res == false)
                {
                    tbLicenseInfo.Text = errmsg;
                }
                // The security check runs whether or not activation succeeded, so the view can
                // still close when another license satisfies it.
                if (CheckSecurityDelegate != null && CheckSecurityDelegate() == true)
                {
                    Presenter.CloseView();
                }

            }

        }

        private void ViewSecurity_Loaded(object sender, RoutedEventArgs e)
        {

            UpdateGui();

        }

        /// <summary>
        /// Runs as the key text changes, using the new value before it is committed. Example: a
        /// 40-character key keeps activation disabled; at 41 characters activation and both offline
        /// actions enable if no cloud license is valid. The deactivation-request button instead
        /// needs a valid license and a key of that length.
        /// </summary>
        private void TbCloudLicenseNumber_EditValueChanging(object sender, DevExpress.Xpf.Editors.EditValueChangingEventArgs e)
        {
            string txt = e.NewValue as string;

            bool appLicenseValid = AtomSecurity.IsCloudLicenseValid;
            bool check = string.IsNullOrEmpty(txt) == false && txt.Length >= 41;

            btnActivateCloud.IsEnabled = (appLicenseValid == false) && check;
            btnGenerateActivationRequest.IsEnabled = (appLicenseValid == false) && check;
            btnLoadOfflineActivation.IsEnabled = (appLicenseValid == false) && check;
            btnGenerateDeactivationRequest.IsEnabled = (appLicenseValid == true && check == true);

        }

        /// <summary>
        /// Deactivates the cloud license online and refreshes; any error is shown after the refresh
        /// so it stays visible. The view stays open.
        /// </summary>
        private void BtnDesactivateCloud_Click(object sender, RoutedEventArgs e)
        {
            bool res = AtomSecurity.DeactivateCloudLicense(out string errmsg);
            UpdateGui();
            if (res == false)
            {
                tbLicenseInfo.Text = errmsg;
            }
        }

        /// <summary>
        /// Starts a trial, refreshes the controls, shows any error, then closes the view if the
        /// security check passes.
        /// </summary>
        private void BtnTrial_Click(object sender, RoutedEventArgs e)
        {
            bool res = AtomSecurity.ActivateTrial(out string errmsg);
            UpdateGui();
            if (res == false)
            {
                tbLicenseInfo.Text = errmsg;
            }
            if (CheckSecurityDelegate != null && CheckSecurityDelegate() == true)
            {
                Presenter.CloseView();
            }
        }

        /// <summary>
        /// Follows the same activate, refresh, show error, then check order as BtnTrial_Click.
        /// </summary>
        private void BtnActivateStarter_Click(object sender, RoutedEventArgs e)
        {

            bool res = AtomSecurity.ActivateStarter(out string errmsg);
            UpdateGui();
            if (res == false)
            {
                tbLicenseInfo.Text = errmsg;
            }
            if (CheckSecurityDelegate != null && CheckSecurityDelegate() == true)
            {
                Presenter.CloseView();
            }

        }

        /// <summary>
        /// Toggling fingerprint mode only re-runs UpdateGui, which swaps the visible tabs.
        /// </summary>
        private void CbFingerprintMode_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            UpdateGui();
        }

        /// <summary>
        /// Opens the proxy dialog seeded from the held settings; only a true dialog result copies
        /// the values back and persists them.
        /// </summary>
        private void BtnProxy_Click(object sender, RoutedEventArgs e)
        {
            var view = new ViewProxy();
            view.ProxyString = _proxySetting.ProxyString;
            view.ProxyEnable = _proxySetting.ProxyEnable;
            if (view.ShowDialog() == true)
            {
                _proxySetting.ProxyString = view.ProxyString;
                _proxySetting.ProxyEnable = view.ProxyEnable;
                ProxyManager.WriteProxySetting(_proxySetting);
            }
        }

        /// <summary>
        /// Each link handler opens its label's NavigationUrl and only logs failures.
        /// </summary>
        private void LblIxneLorLink_RequestNavigation(object sender, HyperlinkEditRequestNavigationEventArgs e)
        {
            try
            {
                UrlHelpers.OpenUrl(lblIxneLorLink.NavigationUrl);                
            }
            catch (Exception ex)
            {
                Presenter?.Logger.Warn(GetType().Name + ".LblIxneLorLink_RequestNavigation err: " + ex.Message);
            }
        }

        private void LbSupport_RequestNavigation(object sender, HyperlinkEditRequestNavigationEventArgs e)
        {
            try
            {
                UrlHelpers.OpenUrl(lbSupport.NavigationUrl);
            }
            catch (Exception ex)
            {
                Presenter?.Logger.Warn(GetType().Name + ".LbSupport_RequestNavigation err: " + ex.Message);
            }
        }

        private void LblCryptlexLink_RequestNavigation(object sender, HyperlinkEditRequestNavigationEventArgs e)
        {
            try
            {
                UrlHelpers.OpenUrl(lblCryptlexLink.NavigationUrl);
            }
            catch (Exception ex)
            {
                Presenter?.Logger.Warn(GetType().Name + ".LblCryptlexLink_RequestNavigation err: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes without invoking CloseFormDelegate, unlike CloseClick.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Presenter.CloseView();
        }

        /// <summary>
        /// Writes an offline activation request for the typed key to a chosen text file; errmsg is
        /// shown whatever the result, and UpdateGui is not called.
        /// </summary>
        private void BtnGenerateActivationRequest_Click(object sender, RoutedEventArgs e)
        {
            var licencenumber = tbCloudLicenseNumber.Text;
            if (string.IsNullOrEmpty(licencenumber) == false)
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Request license file (*.txt)|*.txt";
                    saveFileDialog.FileName = "LicenseActivationRequest.txt";
                    if (saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName))
                    {
                        bool res = AtomSecurity.GenerateOfflineActivationRequest(saveFileDialog.FileName, licencenumber, out string errmsg);
                        tbLicenseInfo.Text = errmsg;
                    }
                }
            }

        }

        /// <summary>
        /// Applies an offline activation file for the typed key, then follows the same refresh,
        /// error and security-check order as online activation.
        /// </summary>
        private void BtnLoadActivationFile_Click(object sender, RoutedEventArgs e)
        {
            var licencenumber = tbCloudLicenseNumber.Text;
            if (string.IsNullOrEmpty(licencenumber) == false)
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "License file (*.dat)|*.dat";

                    if (openFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(openFileDialog.FileName))     
                    {
                        bool res = AtomSecurity.ActivateOfflineLicense(openFileDialog.FileName, licencenumber, out string errmsg);
                        UpdateGui();
                        if (res == false)
                        {
                            tbLicenseInfo.Text = errmsg;
                        }
                        if (CheckSecurityDelegate != null && CheckSecurityDelegate() == true)
                        {
                            Presenter.CloseView();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes an offline deactivation request to a chosen file and refreshes the controls; the
        /// view stays open.
        /// </summary>
        private void BtnGenerateDeactivationRequest_Click(object sender, RoutedEventArgs e)
        {
            var licencenumber = tbCloudLicenseNumber.Text;
            if (string.IsNullOrEmpty(licencenumber) == false)
            {
                using (SaveFileDialog saveFileDialog = new SaveFileDialog())
                {
                    saveFileDialog.Filter = "Request license file (*.txt)|*.txt";
                    saveFileDialog.FileName = "LicenseDeactivationRequest.txt";
                    if (saveFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(saveFileDialog.FileName))
                    {
                        bool res = AtomSecurity.DeactivateOfflineLicense(saveFileDialog.FileName, licencenumber, out string errmsg);
                        UpdateGui();
                        if (res == false)
                        {
                            tbLicenseInfo.Text = errmsg;
                        }
                    }
                }
            }
        }
    }
}
