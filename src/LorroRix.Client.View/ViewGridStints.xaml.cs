/*
 * Shows stints in a DevExpress grid inside a dockable document panel, and gives the presenter
 * layout persistence, batched updates, report controls, filtered rows and an Excel export. Most
 * public members run their grid work through Dispatcher.Invoke, so they reach the grid on its UI
 * thread and return a value captured in a local. The layout is saved as bytes, while the presenter
 * keeps the chosen layout config. The isInitializing flag is set during a layout restore so that
 * ItemsSourceChanged does not best-fit the columns. The transponder column is ordered
 * alphanumerically, both when sorting and in its filter popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf.Controls.DataGrid;
using DevExpress.Utils.Extensions;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using LorroRix.Client.IView;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.Client.View.Base;

namespace LorroRix.Client.View
{
    public partial class ViewGridStints : ViewWpfDevExpress, IViewGridStints, IExportableView
    {
        /// <summary>
        /// Shared by the custom column sort and the filter popup, so transponder values are ordered
        /// the same way in both.
        /// </summary>
        private readonly AlphanumComparator alphanumComparator = new AlphanumComparator();
        /// <summary>
        /// True only while ApplyGridLayout restores a layout, so DataGridStints_ItemsSourceChanged
        /// skips BestFitColumns and keeps the restored widths.
        /// </summary>
        private bool isInitializing;
        /// <summary>
        /// Set from persisted bytes in LoadOptions, or captured lazily by GetDefaultGridLayout.
        /// </summary>
        private byte[] initialDataGridLayout;
        /// <summary>
        /// Null until InitializeGridLayoutLoader runs, and IsControlLoaded treats a non-null value
        /// as loaded.
        /// </summary>
        private GridLayoutLoader gridLayoutLoader;


        public ViewGridStints()
        {
            this.InitializeComponent();
            this.Title = ResReader.Reader.GetString("Module_Client_GridStints_Title");
            this.DataGridStints.DesignTimeDataObjectType = typeof(StintViewModel);
        }


        public bool DataGridHasKeyboardFocus
        {
            get
            {
                bool hasFocus = false;
                // The property is read on the dispatcher thread and copied into a local, because
                // Invoke with an Action returns no value.
                this.Dispatcher.Invoke(() =>
                {
                    hasFocus = this.DataGridStints.IsKeyboardFocusWithin;
                });
                return hasFocus;
            }
        }


        public bool IsControlLoaded()
        {
            bool isLoaded = false;
            this.Dispatcher.Invoke(() => isLoaded = this.gridLayoutLoader != null);
            return isLoaded;
        }


        public IEnumerable<Result<DevExpress.XtraReports.UI.XRControl?>> GetReportControls()
        {
            Result<DevExpress.XtraReports.UI.XRControl?>[] result = null;
            this.Dispatcher.Invoke(() =>
            {
                // Holds a single entry, tagged with the grid's name so the caller can tell which
                // control the export came from.
                result = [
                    new Result<DevExpress.XtraReports.UI.XRControl?>(this.ExportToXRControl(this.DataGridStints), DataGridStints.Name),
                ];
            });
            return result;
        }


        public DataContextPersistenceDataBase? GetViewDataContext()
        {
            // Returns a new, empty instance on each call.
            return new GridStintDataContextPersistenceData();
        }


        public override void LoadOptions(AtomPersistenceData data)
        {
            try
            {
                // Data of any other type is ignored, and any exception is swallowed, so bad
                // persisted data leaves the grid as it is.
                if (data is not ViewGridStintsPersistenceData viewOptions)
                    return;

                // The raw bytes are kept before they are applied so that GetDefaultGridLayout returns the
                // persisted layout instead of capturing the current one.
                if (viewOptions.DataGridLayout != null)
                {
                    this.initialDataGridLayout = viewOptions.DataGridLayout;
                    this.ApplyGridLayout(viewOptions.DataGridLayout);
                }

                // The selected config is handed back to the presenter after the layout bytes are
                // applied.
                if (this.Presenter is IPresenterGridStints grid)
                    grid.SelectedGridConfig = viewOptions.SelectedGridLayout;
            }
            catch (Exception)
            {
            }
        }


        public override AtomPersistenceData? SaveOptions()
        {
            try
            {
                if (this.Presenter is not IPresenterGridStints grid)
                    return null;

                ViewGridStintsPersistenceData viewOptions = new ViewGridStintsPersistenceData();
                // Guid.Empty means no named config is selected, so the live grid layout is saved.
                // Otherwise the loader's DefaultLayout is stored instead of the current layout,
                // and this is null if the loader was never created.
                if (grid.SelectedGridConfig == Guid.Empty)
                {
                    using MemoryStream stream = new MemoryStream();
                    this.DataGridStints.SaveLayoutToStream(stream);
                    viewOptions.DataGridLayout = stream.ToArray();
                }
                else
                {
                    viewOptions.DataGridLayout = this.gridLayoutLoader?.DefaultLayout;
                }
                viewOptions.SelectedGridLayout = grid.SelectedGridConfig;

                return viewOptions;
            }
            catch (Exception)
            {
                return null;
            }
        }


        public void BeginDataUpdate()
        {
            // Must be paired with EndDataUpdate, since the grid holds back refreshes between the
            // two calls.
            this.Dispatcher.Invoke(this.DataGridStints.BeginDataUpdate);
        }


        public void EndDataUpdate()
        {
            this.Dispatcher.Invoke(this.DataGridStints.EndDataUpdate);
        }


        public void InitializeGridLayoutLoader()
        {
            this.gridLayoutLoader = new GridLayoutLoader(this.DataGridStints);
        }


        public void ApplyGridLayout(byte[] gridLayout)
        {
            try
            {
                this.Dispatcher.Invoke(() =>
                {
                    using MemoryStream stream = new MemoryStream(gridLayout);
                    // The flag is raised around the restore so that an ItemsSourceChanged event
                    // fired during it does not trigger a best-fit.
                    this.isInitializing = true;
                    this.DataGridStints.RestoreLayoutFromStream(stream);
                    this.isInitializing = false;
                });
            }
            catch (Exception)
            {
            }
        }


        public byte[]? GetGridLayout()
        {
            try
            {
                byte[]? gridLayout = null;
                this.Dispatcher.Invoke(() =>
                {
                    using MemoryStream stream = new MemoryStream();
                    this.DataGridStints.SaveLayoutToStream(stream);
                    gridLayout = stream.ToArray();
                });
                return gridLayout;
            }
            catch (Exception)
            {
                return null;
            }
        }


        public IEnumerable<StintViewModel> GetFilteredData()
        {
            // Unlike the other members, this does not go through the dispatcher, so it reads the
            // grid on the calling thread. Rows come back in their current filtered and sorted
            // order.
            return this.DataGridStints.DataController.GetAllFilteredAndSortedRows().Cast<StintViewModel>();
        }


        public bool IsColorRowIndicator(DevExpress.Xpf.Data.RowHandle rowHandle, bool flag)
        {
            // For example, flag true with handle 3 gives true, but handle -1 gives false, because
            // negative handles mark group and other special rows.
            return flag && rowHandle.Value >= 0;
        }


        protected override ContentItem DockContentFactory()
        {
            return new DocumentPanel();
        }


        private void DataGridStints_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // Every new items source gets its columns best-fitted, unless a layout restore is in
            // progress.
            if (!this.isInitializing)
                this.TableViewStints.BestFitColumns();
        }


        private void BarButtonItemPrivew_ItemClick(object? sender, ItemClickEventArgs e)
        {
            this.DataGridStints.View.ShowPrintPreviewDialog(this.ViewWindow);
        }


        private void TableViewStints_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
            try
            {
                // Only the transponder column's popup is changed. A list with one item or fewer
                // needs no ordering, and entries that are not CustomComboBoxItem are dropped from
                // the result.
                if (e.Column == DataGridColumnTransponder && e.ComboBoxEdit?.ItemsSource != null)
                {
                    if (e.ComboBoxEdit.ItemsSource is not List<object> itemsSource || itemsSource.Count <= 1)
                        return;

                    List<CustomComboBoxItem> items = new List<CustomComboBoxItem>();
                    foreach (object? item in itemsSource)
                    {
                        if (item is CustomComboBoxItem customComboBoxItem)
                            items.Add(customComboBoxItem);
                    }
                    // The display values are ordered with the alphanumeric comparer, so "T2" comes
                    // before "T10", where a plain string order would put "T10" first.
                    e.ComboBoxEdit.ItemsSource = items.AsQueryable()
                        .OrderBy(item => item.DisplayValue as string, this.alphanumComparator)
                        .ToList();
                }
            }
            catch (Exception) { }
        }


        private void TableViewStints_CompleteRecordDragDrop(object sender, CompleteRecordDragDropEventArgs e)
        {
            // Marking the event handled stops the grid from finishing the drag with its default
            // record move.
            e.Handled = true;
        }


        private void DataGridStints_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            try
            {
                // Other columns are left unhandled and use the grid's default sort.
                if (e.Column != null && e.Column == this.DataGridColumnTransponder)
                {
                    e.Handled = true;
                    // Same comparer as in the filter popup, so "T2" sorts before "T10".
                    e.Result = this.alphanumComparator.Compare(e.Value1, e.Value2);
                }
            }
            catch (Exception) { }
        }


        private byte[] GetDefaultGridLayout()
        {
            // If GetGridLayout failed and returned null, the field stays null and the capture is
            // tried again on the next call.
            if (this.initialDataGridLayout == null)
                this.initialDataGridLayout = this.GetGridLayout();

            return this.initialDataGridLayout;
        }


        private void BarButtonItemExportt_ItemClick(object? sender, ItemClickEventArgs e)
        {
            DXSaveFileDialog dlg = new DXSaveFileDialog();
            try
            {
                dlg.AddExtension = true;
                dlg.RestoreDirectory = true;
                dlg.CheckFileExists = false;
                dlg.Title = "Select Export File";
                // The time of day uses dashes, since Windows does not allow colons in file names.
                dlg.FileName = "Stints-" + DateTime.Now.ToString("d.MM.yyyy HH-mm-ss");
                dlg.DefaultExt = ".xlsx";

                bool? correct = dlg.ShowDialog(this.ViewWindow);
                // ShowDialog returns a nullable bool. Only an explicit true with a non-blank file
                // name leads to an export.
                if (correct != null && correct == true && !string.IsNullOrWhiteSpace(dlg.FileName))
                {
                    // WYSIWYG export writes a single workbook file with one sheet. It exports cell
                    // values instead of formatted display text, and raw data mode leaves out grid
                    // styling.
                    XlsxExportOptionsEx options = new XlsxExportOptionsEx
                    {
                        ExportType = DevExpress.Export.ExportType.WYSIWYG,
                        TextExportMode = TextExportMode.Value,
                        ExportMode = XlsxExportMode.SingleFile,
                        SheetName = "Stints",
                        RawDataMode = true,
                    };
                    this.DataGridStints.View.ExportToXlsx(dlg.FileName, options);
                }
            }
            finally
            {
                // The dialog is disposed even when the export throws.
                dlg.Dispose();
            }
        }
    }
}
