using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using FluentFTP;
using LorroRix.Client.IView.View;
using LorroRix.Client.View.Base;
using Renci.SshNet;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Tree of the folders of an FTP or SFTP server; a folder's subfolders are listed when it is
    /// first expanded.
    /// </summary>
    public partial class ViewFtpBrowser : ViewWpfDevExpress, IViewFtpBrowser
    {
        public ViewFtpBrowser()
        {
            InitializeComponent();
            Title = "FTP browser";
        }

        public string Host { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool IsSFTPProtocol { get; set; }

        /// <summary>
        /// Reads the selection on the UI thread, so it can be called from any thread. It is null
        /// when nothing is selected or the item holds no FtpFolder.
        /// </summary>
        public string SelectedPath => Dispatcher.Invoke(() => ((treeFolders.SelectedItem as TreeViewItem)?.Tag as FtpFolder)?.Path);

        public void InitTree()
        {
            Dispatcher.Invoke(() =>
            {
                treeFolders.Items.Clear();
                // The root lists path "/" and is shown under the host name.
                TreeViewItem root = CreateItem(new FtpFolder("/", Host));
                treeFolders.Items.Add(root);
                // Setting IsExpanded raises Expanded, so the root's folders are listed as on a
                // user expand.
                root.IsExpanded = true;
            });
        }

        /// <summary>
        /// An item holds one placeholder child until it is expanded, so it shows as expandable.
        /// </summary>
        private static TreeViewItem CreateItem(FtpFolder folder)
        {
            TreeViewItem item = new() { Header = folder.Name, Tag = folder };
            item.Items.Add("...");
            return item;
        }

        private async void TreeFolders_Expanded(object sender, RoutedEventArgs e)
        {
            // Expanded bubbles up from nested items, so the item is taken from OriginalSource.
            // Folders are listed only while the item still holds its single placeholder, so later
            // expands keep the loaded children.
            if (e.OriginalSource is not TreeViewItem item || item.Tag is not FtpFolder folder || item.Items.Count != 1 || item.Items[0] is not string)
                return;

            // Removing the placeholder first means a second expand during the await does not list
            // again.
            item.Items.Clear();
            try
            {
                // Listing runs off the UI thread, and each call opens and closes its own
                // connection.
                foreach (FtpFolder subFolder in await Task.Run(() => ListFolders(folder.Path)))
                    item.Items.Add(CreateItem(subFolder));
            }
            catch (System.Exception ex)
            {
                // On failure the item stays empty and is not listed again, since its placeholder
                // is gone.
                DisplayMessage(Title, ex.Message);
            }
        }

        private List<FtpFolder> ListFolders(string path)
        {
            if (IsSFTPProtocol)
            {
                using SftpClient sftp = new(Host, Port, UserName, Password);
                sftp.Connect();
                // SFTP listings include "." and ".." as directories, so they are dropped.
                return sftp.ListDirectory(path).Where(f => f.IsDirectory && f.Name != "." && f.Name != "..")
                    .Select(f => new FtpFolder(f.FullName, f.Name)).ToList();
            }

            using FtpClient ftp = new(Host, UserName, Password, Port);
            ftp.Connect();
            return ftp.GetListing(path).Where(f => f.Type == FtpObjectType.Directory)
                .Select(f => new FtpFolder(f.FullName, f.Name)).ToList();
        }
    }
}
