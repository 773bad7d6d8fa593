/*
 * Button editor whose default button lets the user pick one .kml file and puts the file's full
 * byte content into EditValue. Any read failure is ignored and the old value stays.
 */
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Editors;
using System.IO;
using System.Windows;

namespace LorroRix.Client.View.Editors
{
    public class KmlEditor : ButtonEdit
    {
        public KmlEditor()
        {
            DefaultButtonClick += this.OnDefaultButtonClick;
        }

        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new DXOpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.InitialDirectory = @"C:\";
            fileDialog.Filter = "Google KML Files (*.kml)|*.kml";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;

            // Both the dialog result and the file's existence are checked, so cancelling or
            // picking a vanished file changes nothing.
            if (fileDialog.ShowDialog() == true && File.Exists(fileDialog.FileName))
            {
                try
                {
                    byte[] content = File.ReadAllBytes(fileDialog.FileName);
                    this.EditValue = content;
                }
                catch (System.Exception)
                {

                }
            }
        }
    }
}
