/*
 * Keeps the database file path the user picks for an event import, holding it in one text editor.
 * SaveOptions copies that text into a persistence object, and LoadOptions writes it back. The pick
 * dialog starts in the folder of the file already entered, or in the given default folder. It
 * writes the chosen path into the same editor and logs any failure as a warning instead of
 * throwing.
 */
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.View.Base;
using Atom.Core.Persistence;
using DevExpress.Xpf.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using NLog;

namespace LorroRix.Client.View
{
    public partial class ViewSelectEventToImport : ViewWpfDevExpress, IViewSelectEventToImport
    {
        public ViewSelectEventToImport()
        {
            InitializeComponent();
        }

        public override AtomPersistenceData SaveOptions()
        {
            return new SelectEventToImportPersistenceData
            {
                DbFilePath = dbFilePathEdit.Text
            };
        }

        public override void LoadOptions(AtomPersistenceData data)
        {
            // Data of any other type is ignored, so the editor keeps its current text.
            if (data is SelectEventToImportPersistenceData persistenceData &&
                persistenceData is not null)
            {
                dbFilePathEdit.Text = persistenceData.DbFilePath;
            }
        }

        public void ShowSelectDbFileDialog(string defaultDbPath)
        {
            try
            {
                using var browser = new DXOpenFileDialog();
                browser.Multiselect = false;
                browser.OpenFileDialogMode = OpenFileDialogMode.Files;
                browser.CheckFileExists = true;
                browser.DereferenceLinks = true;

                var currentDbFile = dbFilePathEdit.EditValue?.ToString()?.Trim();
                
                // A path typed by hand that no longer exists falls back to the default folder.
                if (!string.IsNullOrWhiteSpace(currentDbFile) && File.Exists(currentDbFile))
                {
                    browser.InitialDirectory = new FileInfo(currentDbFile).Directory.FullName;
                }
                else
                {
                    browser.InitialDirectory = defaultDbPath;
                }

                var result = browser.ShowDialog();

                // A null result, where the dialog gives no answer, counts as a cancel and leaves
                // the path unchanged.
                if (result ?? false)
                {
                    dbFilePathEdit.Text = browser.FileName;
                }
            }
            catch (Exception ex)
            {
                Presenter.Logger.Warn("Failed to select db file. Error: " + ex.Message);
            }
        }
    }
}
