/*
 * Button editor whose default button opens a single-file picker for .dis route files and stores
 * the chosen file's raw bytes as its EditValue. Read errors are swallowed and the previous value
 * is kept. Cancelling the dialog or picking a file that no longer exists also leaves the value
 * unchanged.
 */
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using System;
using System.IO;
using System.Windows;

namespace LorroRix.Client.View.Editors
{
    public class DisEditor : ButtonEdit
    {
       public DisEditor()
        {
            DefaultButtonClick += this.OnDefaultButtonClick;
        }

        private void OnDefaultButtonClick(object sender, RoutedEventArgs e)
        {
            var fileDialog = new DXOpenFileDialog();
            fileDialog.Multiselect = false;
            fileDialog.InitialDirectory = @"C:\";
            fileDialog.Filter = "Route Files (*.dis)|*.dis";
            fileDialog.FilterIndex = 1;
            fileDialog.RestoreDirectory = true;

            // ShowDialog returns a nullable bool, so only an explicit true counts as a
            // confirmation.
            if (fileDialog.ShowDialog() == true && File.Exists(fileDialog.FileName))
            {
                try
                {
                    byte[] content = File.ReadAllBytes(fileDialog.FileName);
                    this.EditValue = content;
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
