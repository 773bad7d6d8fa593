/*
 * Lets the user pick a root file or folder and a custom export path for replayer logs. It closes
 * itself as soon as it loads if it was opened as a modal view. One click handler serves both
 * browse buttons, and the sender decides which field receives the choice.
 */
namespace LorroRix.Client.View
{
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using Atom.IO.PitBoard;
	using Atom.Mvp;
	using Atom.Mvp.Wpf;
	using LorroRix.Client.IView.View;
	using LorroRix.Client.View.Base;
	using LorroRix.StaticData;
	using DevExpress.Xpf.Dialogs;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Docking;
	using DevExpress.Xpf.Core;

	public partial class ViewReplayerLogs : ViewWpfDevExpress, IViewReplayerLogs
	{
		public ViewReplayerLogs()
		{
			this.InitializeComponent();
			this.Loaded += this.ViewReplayerLogs_Loaded;
		}

		protected override ContentItem DockContentFactory()
		{
			return new DevExpress.Xpf.Docking.LayoutPanel();
		}

		private void btnBrowse_Click(object sender, RoutedEventArgs e)
		{
			DevExpress.Xpf.Dialogs.OpenFileDialogMode openFileDialogMode = OpenFileDialogMode.ChooseFile;
			// A folder is chosen instead of a file only when the time-check toggle is on and the
			// stream type is SwissTiming.
			if (this.tsview_checktime.IsChecked == true && (EDataStream)this.cbxEdit_streamType.EditValue == EDataStream.SwissTiming)
			{
				openFileDialogMode = OpenFileDialogMode.ChooseDirectory;
			}

			using (DXOpenFileDialog dlg = new())
			{
				dlg.OpenFileDialogMode = openFileDialogMode;
				dlg.Multiselect = false;
				// The dialog starts in the parent directory of the current root path.
				dlg.InitialDirectory = Path.GetDirectoryName(edt_rootPath.EditValue as string);
				bool? result = dlg.ShowDialog();

				if (result.HasValue && result.Value)
				{
					// The same handler serves both browse buttons, so the sender chooses which
					// field gets the result.
					if (sender == btn_browse_root)
					{
						edt_rootPath.EditValue = dlg.FileName;
					}
					else if (sender == btn_browse_export)
					{
						edt_customPath.EditValue = dlg.FileName;
					}
				}
			}
		}

		private void ViewReplayerLogs_Loaded(object sender, RoutedEventArgs e)
		{
			// In modal mode this view closes itself through its presenter as soon as it has
			// loaded.
			if (OpenViewMode == ViewMode.Modal)
			{
				this.Presenter.CloseView();
			}
		}
	}
}
