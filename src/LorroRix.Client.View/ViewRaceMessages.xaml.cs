/*
 * Stores and restores the race messages grid layout and provides a print preview of that grid.
 * LoadOptions turns the saved bytes back into a stream and restores the column layout from it.
 * SaveOptions writes the current layout out as a byte array. The flag shared with the items-source
 * handler decides whether a new data source triggers automatic column fitting.
 */
namespace LorroRix.Client.View
{
	using System;
	using System.IO;
	using System.Windows;
	using Atom.Core.Persistence;
	using Atom.Mvp.Wpf;
	using LorroRix.Client.IView.View;
	using LorroRix.Client.ObjectData.PersistenceData;
	using LorroRix.Client.ObjectData.ViewModel;
	using LorroRix.Client.View.Base;
	using DevExpress.Xpf.Bars;
	using DevExpress.Xpf.Grid;

	public partial class ViewRaceMessages : ViewWpfDevExpress, IViewRaceMessages
	{
		/// <summary>
		/// Becomes true only after a saved layout has been restored, so that later ItemsSource
		/// changes keep the restored column widths and skip best-fit.
		/// </summary>
		private bool _onItemsSourceChangedFinished;

		public ViewRaceMessages()
		{
			InitializeComponent();
			Title = Text.Messages_ViewTitle;
			DataGrid.DesignTimeDataObjectType = typeof(RaceMessageViewModel);
		}

		public override void LoadOptions(AtomPersistenceData data)
		{
			// Any failure in reading or restoring the layout is caught and ignored, so the grid
			// keeps its default layout and the flag stays false.
			try
			{
				ViewRaceMessagesPersistenceData persistenceData = data as ViewRaceMessagesPersistenceData;
				if (persistenceData?.DataGridLayout != null)
				{
					using (MemoryStream stream = new MemoryStream(persistenceData.DataGridLayout))
					{
						stream.Position = 0;
						this.DataGrid.RestoreLayoutFromStream(stream);
						this._onItemsSourceChangedFinished = true;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public override AtomPersistenceData SaveOptions()
		{
			try
			{
				using (MemoryStream stream = new MemoryStream())
				{
					this.DataGrid.SaveLayoutToStream(stream);
					return new ViewRaceMessagesPersistenceData
					{
						DataGridLayout = stream.ToArray()
					};
				}
			}
			catch (Exception)
			{
				// A null result means no layout data is saved for this view.
				return null;
			}
		}

		private void DataGridControl_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
		{
			// Without a restored layout, every new data source fits the column widths to their
			// content.
			if (this._onItemsSourceChangedFinished == false)
			{
				this.TableView_Messages.BestFitColumns();
			}
		}

		private void OnClick_btnPrint(object sender, ItemClickEventArgs e)
		{
			this.DataGrid.View.ShowPrintPreviewDialog(ViewWindow);
		}
	}
}
