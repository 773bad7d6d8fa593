/*
 * Lets the user pick a folder and fills the database combo box with the .sqlite files found
 * directly in it. The folder dialog starts in the folder of the current selection, or in the local
 * app data folder when there is no existing file. After OK, the top-level .sqlite files are
 * listed, and the current file is put first if it still exists and is not already among them. Any
 * exception is caught and ignored, so a failure leaves the previous list in place.
 */
using Atom.Core;
using DevExpress.Xpf.Editors;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.View.Base;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace LorroRix.Client.View
{
	public partial class ViewCurrentInfo : ViewWpfDevExpress, IViewCurrentInfo
	{
		public ViewCurrentInfo()
		{
			InitializeComponent();
		}

		public void OpenDbFolderSelection()
		{
			try
			{
				using (FolderBrowserDialog openFileDialog = new FolderBrowserDialog())
				{
					openFileDialog.Description = "Select database";
					openFileDialog.ShowNewFolderButton = false;

					// An empty edit value means nothing is selected; the dialog then opens in the
					// LorroRix local app data folder instead.
					string currentFile = cbxDbList.EditValue?.ToString() ?? string.Empty;

					FileInfo currentFileInfo = null;

					if (!string.IsNullOrEmpty(currentFile))
					{
						currentFileInfo = new FileInfo(currentFile);
					}

					// set default path:
					if (currentFileInfo != null && currentFileInfo.Exists)
					{
						// The dialog opens in the folder that holds the current database.
						openFileDialog.SelectedPath = currentFileInfo.Directory.FullName;
					}
					else
					{
						openFileDialog.SelectedPath = PathTools.GetApplicationLocalAppDataPath("LorroRix", false);
					}

					if (openFileDialog.ShowDialog() == DialogResult.OK)
					{
						List<DbFileInfo> availableDatabases = new List<DbFileInfo>();

						DirectoryInfo dirInfo = new DirectoryInfo(openFileDialog.SelectedPath);

						if (dirInfo.Exists)
						{
							FileInfo[] dbFiles = dirInfo.GetFiles("*.sqlite", SearchOption.TopDirectoryOnly);

							if (!dbFiles.IsNullOrEmpty())
							{
								availableDatabases.AddRange(dbFiles.Where(x => x is not null).Select(x => new DbFileInfo(x.Name, x.FullName)));
							}
						}

						// Keeps the current database selectable after the user browses elsewhere.
						// The path comparison is case-sensitive. Example: if the current file is
						// C:\a\x.sqlite and the chosen folder C:\b holds y.sqlite, the list
						// becomes x.sqlite, y.sqlite.
						if (currentFileInfo != null && currentFileInfo.Exists && !availableDatabases.Any(x => string.Compare(x.FullName, currentFile) == 0))
						{
							availableDatabases.Insert(0, new DbFileInfo(currentFileInfo.Name, currentFileInfo.FullName));
						}

						// Replaces the whole list. A folder with no .sqlite files gives an empty
						// list, unless the current file was added above.
						cbxDbList.ItemsSource = availableDatabases;
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
