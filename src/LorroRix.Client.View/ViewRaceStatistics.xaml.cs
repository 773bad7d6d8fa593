/*
 * Wraps the race statistics grid for a presenter that may call in from worker threads. Calls that
 * read or change the grid go through Dispatcher.Invoke and wait for it, so their results reach the
 * caller synchronously. Layouts move as byte arrays between the grid, the persisted options and a
 * GridLayoutLoader created on request. A presenter that implements IGridLayouts also stores which
 * named layout is selected. The Tag column gets natural sorting, both in the grid and in its
 * filter popup.
 */
namespace LorroRix.Client.View
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using Atom.Core;
	using Atom.Core.Persistence;
	using Atom.Mvp.Wpf;
	using Atom.Mvp.Wpf.Controls.DataGrid;
	using LorroRix.Client.IView.Presenter;
	using LorroRix.Client.IView.View;
	using LorroRix.Client.Report;
	using LorroRix.Client.ObjectData.PersistenceData;
	using LorroRix.Client.ObjectData.PersistenceData.Reports;
	using LorroRix.Client.ObjectData.ViewModel;
	using LorroRix.Client.View.Base;
	using DevExpress.Data;
	using DevExpress.Xpf.Bars;
	using DevExpress.Xpf.Core;
	using DevExpress.Xpf.Data;
	using DevExpress.Xpf.Docking;
	using DevExpress.Xpf.Dialogs;
	using DevExpress.Xpf.Editors;
	using DevExpress.Xpf.Grid;
	using DevExpress.XtraPrinting;
	using DevExpress.XtraReports.UI;

	public partial class ViewRaceStatistics : ViewWpfDevExpress, IViewRaceStatistics
	{
		/// <summary>
		/// Natural sort comparer
		/// </summary>
		private AlphanumComparator _comparer = new ();

		private bool _onItemsSourceChangedFinished;
		/// <summary>
		/// Set from the loaded options, or captured on first request by GetDefaultGridLayout.
		/// </summary>
		private byte[] _defaultGridLayout;

		/// <summary>
		/// Stays null until InitializeGridLayoutLoader runs, so that call must come before
		/// ApplyGridLayout or no layout is applied.
		/// </summary>
		private GridLayoutLoader _gridLayoutLoader;

		public ViewRaceStatistics()
		{
			this.InitializeComponent();
			this.Title = Text.Statistics_ViewTitle;
			this.DataGrid.DesignTimeDataObjectType = typeof(RaceStatisticsViewModel);
		}

		public bool DataGridHasKeyboardFocus
		{
			get
			{
				bool hasFocus = false;
				// Marshalled to the UI thread because the presenter may call from a worker thread.
				// It tests whether keyboard focus lies within the grid.
				this.Dispatcher.Invoke(() =>
				{
					hasFocus = this.DataGrid.IsKeyboardFocusWithin;
				});

				return hasFocus;
			}
		}

		/// <summary>
		/// Reads IsLoaded on the UI thread and waits for it, so a worker thread can poll safely.
		/// </summary>
		public bool IsControlLoaded()
		{
			bool isLoaded = false;
			this.Dispatcher.Invoke(() =>
			{
				isLoaded = this.DataGrid.IsLoaded;
			});

			return isLoaded;
		}

		/// <summary>
		/// CollectReportControls runs on the UI thread, and its array is handed back after Invoke
		/// returns.
		/// </summary>
		public IEnumerable<Result<XRControl>> GetReportControls()
		{
			Result<XRControl>[] controls = null;
			this.Dispatcher.Invoke(() =>
			{
				controls = this.CollectReportControls();
			});

			return controls;
		}

		public DataContextPersistenceDataBase GetViewDataContext()
		{
			return new GridRaceStatisticsDataContextPersistenceData();
		}

		public override void LoadOptions(AtomPersistenceData data)
		{
			try
			{
				// The selected layout id is restored even when no layout bytes were saved.
				if (data is ViewRaceStatisticsPersistenceData persistenceData)
				{
					if (persistenceData.DataGridLayout != null)
					{
						this._defaultGridLayout = persistenceData.DataGridLayout;
						this.ApplyGridLayout(persistenceData.DataGridLayout);
					}

					if (this.Presenter is IGridLayouts presenter)
					{
						presenter.SelectedGridConfig = persistenceData.SelectedGridLayout;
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
				// Without an IGridLayouts presenter there is nothing to save, so null is returned.
				if (this.Presenter is not IGridLayouts presenter)
				{
					return null;
				}

				ViewRaceStatisticsPersistenceData persistanceData = new();
				// Guid.Empty means no named layout is selected, so the live grid layout is stored;
				// otherwise the loader's default layout is stored (null if no loader exists) and
				// the id identifies the named one.
				if (presenter.SelectedGridConfig == Guid.Empty)
				{
					using (MemoryStream stream = new())
					{
						this.DataGrid.SaveLayoutToStream(stream);
						persistanceData.DataGridLayout = stream.ToArray();
					}
				}
				else
				{
					persistanceData.DataGridLayout = this._gridLayoutLoader?.DefaultLayout;
				}

				persistanceData.SelectedGridLayout = presenter.SelectedGridConfig;

				return persistanceData;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Pair with EndDataUpdate so the grid refreshes once after a batch of changes.
		/// </summary>
		public void BeginDataUpdate()
		{
			this.Dispatcher.Invoke(() => this.DataGrid.BeginDataUpdate());
		}

		public void EndDataUpdate()
		{
			this.Dispatcher.Invoke(() => this.DataGrid.EndDataUpdate());
		}

		public void InitializeGridLayoutLoader()
		{
			this._gridLayoutLoader = new GridLayoutLoader(this.DataGrid);
		}

		public void ApplyGridLayout(byte[] gridLayout)
		{
			try
			{
				// If the loader is null or the bytes are invalid, the exception is caught and the
				// grid keeps its current layout.
				this.Dispatcher.Invoke(() => this._gridLayoutLoader.ApplyLayout(gridLayout));
			}
			catch (Exception)
			{
			}
		}

		public byte[] GetGridLayout()
		{
			try
			{
				// Filled inside the UI-thread delegate; it stays null if saving the layout throws.
				byte[] layout = null;
				this.Dispatcher.Invoke(() =>
				{
					using (MemoryStream stream = new())
					{
						this.DataGrid.SaveLayoutToStream(stream);
						layout = stream.ToArray();
					}
				});

				return layout;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public IEnumerable<RaceStatisticsViewModel> GetFilteredData()
		{
			// Not marshalled, so it must be called on the UI thread. The cast is deferred and runs
			// per row as the result is enumerated.
			return this.DataGrid.DataController.GetAllFilteredAndSortedRows().Cast<RaceStatisticsViewModel>();
		}

		public bool IsColorRowIndicator(RowHandle rowHandle, bool flag)
		{
			// Only data rows, which have non-negative handles, get the indicator color: handle 3
			// with flag true gives true, handle -1 gives false.
			return flag && rowHandle.Value >= 0;
		}

		protected override ContentItem DockContentFactory()
		{
			return new DevExpress.Xpf.Docking.DocumentPanel();
		}

		private void DataGridControl_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
		{
			if (this._onItemsSourceChangedFinished == false)
			{
				this.TableView_StintGrid.BestFitColumns();
			}
		}

		private void OnClick_btnPrint(object sender, ItemClickEventArgs e)
		{
			this.DataGrid.View.ShowPrintPreviewDialog(ViewWindow);
		}

		private void TableView_StintGrid_ShowFilterPopup(object sender, FilterPopupEventArgs e)
		{
			try
			{
				if (e.Column == this.GColumn_Tag)
				{
					if (e.ComboBoxEdit?.ItemsSource != null)
					{
						// sort all custom items alphanumerically
						if (e.ComboBoxEdit.ItemsSource is not List<object> itemList || itemList.Count <= 1)
						{
							return;
						}

						List<CustomComboBoxItem> customItems = new();

						foreach (object item in itemList)
						{
							if (item is CustomComboBoxItem customItem)
							{
								customItems.Add(customItem);
							}
						}

						e.ComboBoxEdit.ItemsSource = customItems.AsQueryable().OrderBy(i => i.DisplayValue as string, this._comparer).ToList();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void TableView_StintGrid_CompleteRecordDragDrop(object sender, CompleteRecordDragDropEventArgs e)
		{
			// prevent continuously switching between detail and master grid while dragging an item
			e.Handled = true;
		}

		private void TableView_StintGrid_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
		{
			try
			{
				// sort strings in a natural sort order (i.e. sort "10" higher than "9")
				if (e.Column != null && e.Column == this.GColumn_Tag)
				{
					// Handled tells the grid to use this result instead of its default string
					// comparison.
					e.Handled = true;
					e.Result = this._comparer.Compare(e.Value1, e.Value2);
				}
			}
			catch (Exception)
			{
			}
		}

		private byte[] GetDefaultGridLayout()
		{
			// Returns the cached layout, or captures the current one on first use; a null capture
			// is not cached, so the next call retries.
			return this._defaultGridLayout ??= this.GetGridLayout();
		}

		private void OnClick_btnExportXlsx(object sender, ItemClickEventArgs e)
		{
			using DXSaveFileDialog sfd = new()
			{
				AddExtension = true,
				RestoreDirectory = true,
				CheckFileExists = false,
				Title = Text.DialogTitle_ExportToExcel,
				FileName = $"StintGrid_gridstate_{DateTime.Now.ToString("dd.MM.yyyy_HHmmss")}",
				DefaultExt = "xlsx"
			};
			bool? result = sfd.ShowDialog(ViewWindow);

			// Exports only if the user confirmed and the file name is not blank.
			if (result.HasValue && result.Value && !string.IsNullOrWhiteSpace(sfd.FileName))
			{
				var options = new XlsxExportOptionsEx
				{
					ExportType = DevExpress.Export.ExportType.WYSIWYG,
					TextExportMode = TextExportMode.Value,
					ExportMode = XlsxExportMode.SingleFile,
					SheetName = "StintGrid_gridlayout",
					RawDataMode = true
				};

				this.DataGrid.View.ExportToXlsx(sfd.FileName, options);
			}
		}
	}
}
