/*
 * Lets the user pick a server folder for a SwissTimingConfig. Refresh copies the host, port,
 * credentials and protocol into the view and starts loading the view's tree on a pool thread. OK
 * writes the selected folder back into that same config object and closes the view; Cancel closes
 * it without any change.
 */
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.ObjectData.DataStream;
using System.Windows.Input;

namespace LorroRix.Client.Presenter
{
    public class PresenterFtpBrowser : PresenterBaseWpf<IViewFtpBrowser>, IPresenterFtpBrowser
    {
        private SwissTimingConfig _ftpConfig;

        public PresenterFtpBrowser(IViewFtpBrowser aView) : base(aView)
        {
        }

        /// <summary>
        /// A new command object is built each time this property is read.
        /// </summary>
        public ICommand OkClickCmd => new CommandViewModel("OkClickCmd", new RelayCommand(DoOkClicked)).Command;

        public ICommand CancelClickCmd => new CommandViewModel("CancelClickCmd", new RelayCommand(DoCancelClicked)).Command;

        public override void Refresh()
        {
            base.Refresh();

            if (Param is SwissTimingConfig ftpConfig)
            {
                _ftpConfig = ftpConfig;

                View.Host = _ftpConfig.FtpServerHostName;
                View.Port = _ftpConfig.FtpServerPortNumber;
                View.UserName = _ftpConfig.FtpUserName;
                View.Password = _ftpConfig.FtpUserPassword;
                View.IsSFTPProtocol = _ftpConfig.UseSFTPProtocol;

                // The tree load runs on a thread-pool thread rather than the thread that called
                // Refresh.
                System.Threading.Tasks.Task.Run(InitTree);
            }
        }

        private void DoOkClicked()
        {
            SaveFtpConfig();
            CloseView();
        }

        private void DoCancelClicked()
        {
            CloseView();
        }

        private void SaveFtpConfig()
        {
            string selectedServerFolder = View.SelectedPath;
            // A null selection keeps the folder already stored. Only the folder is written back,
            // not the connection fields shown in the view.
            if (selectedServerFolder is not null)
            {
                _ftpConfig.FtpFolderPath = selectedServerFolder;
            }
        }

        private void DoOkClicked(object obj)
        {
            DoOkClicked();
        }
        private void DoCancelClicked(object obj)
        {

            DoCancelClicked();
        }

        private void InitTree()
        {
            View.InitTree();
        }

    }
}
