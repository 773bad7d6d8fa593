/*
 * Opens a folder or file picker for the ButtonEdit that contains the clicked element and writes
 * the chosen path back into its EditValue. The editor's Tag picks the dialog: "/" means a folder,
 * and any other text is taken as a file extension for the filter.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;

using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace Atom.Mvp.Wpf.Controls;

public class PropertyGridHelper
{
    public static void BrowseFileOrFolder(object sender)
    {
        ButtonEdit editLink = LayoutHelper.FindLayoutOrVisualParentObject<ButtonEdit>(sender as DependencyObject, true);
        if (editLink == null)
        {
            return;
        }
        // Lowercased, so "CSV" and "csv" give the same filter.
        string tag = (editLink.Tag as string ?? string.Empty).ToLower();
        string value = editLink.EditValue as string;

        if (tag == "/")
        {
            using FolderBrowserDialog dialog = new FolderBrowserDialog();

            dialog.SelectedPath = value;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                editLink.EditValue = dialog.SelectedPath;
            }
        }
        else
        {
            using OpenFileDialog dialog = new OpenFileDialog();

            dialog.InitialDirectory = Path.GetDirectoryName(value);
            dialog.FileName = Path.GetFileName(value);
            // Example: tag "xml" gives "XML files (*.xml)|*.xml|All files (*.*)|*.*".
            dialog.Filter = $"{tag.ToUpper()} files (*.{tag})|*.{tag}|All files (*.*)|*.*";
            dialog.DefaultExt = tag;
            // A name for a file that does not exist yet is accepted.
            dialog.CheckFileExists = false;

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                editLink.EditValue = dialog.FileName;
            }
        }
    }
}
