/*
 * Code-behind for the Driving Times grid view. It persists and restores the grid layout, brackets
 * bulk data changes, and builds report controls and Excel exports from the grid. Methods that
 * callers may reach off the UI thread marshal onto it with a blocking Dispatcher.Invoke, so their
 * results are ready on return. A single alphanumeric comparer drives both the custom column sort
 * and the ordering of filter popup entries for AlphanumColumn. A saved layout is either the grid's
 * live layout or the loader's default, depending on whether the presenter has a named grid config
 * selected.
 */
using DevExpress.Export;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Dialogs;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Atom.Core;
using Atom.Core.Persistence;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls;
using Atom.Mvp.Wpf.Controls.DataGrid;
using LorroRix.Client.IView.Presenter;
using LorroRix.Client.IView.View;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LorroRix.Client.View.Base;
using LorroRix.Client.Report;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;

namespace LorroRix.Client.View;

/// <summary>
///  Interaction logic for ViewDrivingTimes.xaml
/// </summary>
public partial class ViewDrivingTimes : ViewWpfDevExpress, IViewDrivingTimes, IExportableView
{
    /// <summary>
    /// Null until InitializeGridLayoutLoader runs; SaveOptions then stores a null layout for a
    /// named config.
    /// </summary>
    private GridLayoutLoader? gridLayoutLoader;
    /// <summary>
    /// Shared by the column sort and the filter popup so both order values the same way.
    /// </summary>
    private AlphanumComparator alphanumComparator = new AlphanumComparator();

    public ViewDrivingTimes()
    {
        InitializeComponent();
        base.Title = "Driving Times";
        this.DrivingTimesGrid.DesignTimeDataObjectType = typeof(ObjectData.ViewModel.DrivingTimeViewModel);
    }

    public bool IsControlLoaded()
    {
        bool result = false;
        // Invoke blocks until the UI thread has evaluated the check, so result is set before it is
        // returned.
        base.Dispatcher.Invoke(delegate
        {
            result = this.DrivingTimesGrid != null;
        });
        return result;
    }

    public IEnumerable<Result<XRControl>> GetReportControls()
    {
        // Stays null until the synchronous Invoke completes; one entry pairs the exported grid
        // with its name.
        Result<XRControl>[] controls = null;
        base.Dispatcher.Invoke(delegate
        {
            // The grid builds its report part on the UI thread.
            controls = [new(this.ExportToXRControl(this.DrivingTimesGrid), this.DrivingTimesGrid.Name)];
        });
        return controls;
    }

    public DataContextPersistenceDataBase? GetViewDataContext()
    {
        return new GridDrivingTimesDataContextPersistenceData();
    }

    public override void LoadOptions(AtomPersistenceData? data)
    {
        try
        {
            if (data is ViewGridDrivingTimesPersistenceData viewGridDrivingTimesPersistenceData)
            {
                // The layout is restored before the presenter learns the selected config; a
                // missing layout leaves the grid as is.
                if (viewGridDrivingTimesPersistenceData.DataGridLayout is not null)
                {
                    ApplyGridLayout(viewGridDrivingTimesPersistenceData.DataGridLayout);
                }
                if (base.Presenter is IPresenterDrivingTimes presenterDrivingTimes)
                {
                    presenterDrivingTimes.SelectedGridConfig = viewGridDrivingTimesPersistenceData.SelectedGridLayout;
                }
            }
        }
        catch (Exception ex)
        {
            // Load failures are only logged, and the view keeps its current state.
            base.Presenter.Logger.Warn(GetType().Name + ".LoadOptions() : " + ex.Message);
        }
    }

    public override AtomPersistenceData? SaveOptions()
    {
        try
        {
            // Without the expected presenter there is no config to record, so nothing is saved.
            if (base.Presenter is not IPresenterDrivingTimes presenterDrivingTimes)
            {
                return null;
            }
            ViewGridDrivingTimesPersistenceData viewGridDrivingTimesPersistenceData = new ViewGridDrivingTimesPersistenceData();
            // Guid.Empty means no named config is selected, so the user's current grid layout is
            // serialized; otherwise the loader's default layout is stored alongside the config id.
            if (presenterDrivingTimes.SelectedGridConfig == Guid.Empty)
            {
                using MemoryStream memoryStream = new MemoryStream();
                this.DrivingTimesGrid.SaveLayoutToStream(memoryStream);
                viewGridDrivingTimesPersistenceData.DataGridLayout = memoryStream.ToArray();
            }
            else
            {
                viewGridDrivingTimesPersistenceData.DataGridLayout = gridLayoutLoader?.DefaultLayout;
            }
            viewGridDrivingTimesPersistenceData.SelectedGridLayout = presenterDrivingTimes.SelectedGridConfig;
            return viewGridDrivingTimesPersistenceData;
        }
        catch (Exception ex)
        {
            base.Presenter.Logger.Warn(GetType().Name + ".SaveOptions() : " + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Begin and End must be called in pairs; between them the grid holds off refreshing, so bulk
    /// changes cost one refresh.
    /// </summary>
    public void BeginDataUpdate()
    {
        base.Dispatcher.Invoke(delegate
        {
            this.DrivingTimesGrid.BeginDataUpdate();
        });
    }

    public void EndDataUpdate()
    {
        base.Dispatcher.Invoke(delegate
        {
            this.DrivingTimesGrid.EndDataUpdate();
        });
    }

    public void InitializeGridLayoutLoader()
    {
        gridLayoutLoader = new GridLayoutLoader(this.DrivingTimesGrid);
    }

    public void ApplyGridLayout(byte[] gridLayout)
    {
        try
        {
            base.Dispatcher.Invoke(delegate
            {
                // An invalid or null byte array throws inside the delegate; Invoke rethrows it,
                // and the empty catch leaves the previous layout in place.
                this.DrivingTimesGrid.RestoreLayoutFromStream(new MemoryStream(gridLayout));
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
            byte[] result = null;
            // Serialized on the UI thread; any failure yields null instead of a partial array.
            base.Dispatcher.Invoke(delegate
            {
                using MemoryStream memoryStream = new MemoryStream();
                this.DrivingTimesGrid.SaveLayoutToStream(memoryStream);
                result = memoryStream.ToArray();
            });
            return result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    protected override ContentItem DockContentFactory()
    {
        // Hosts the view as a document tab rather than a tool panel.
        return new DocumentPanel();
    }

    private void PrintPreview_ItemClick(object? sender, ItemClickEventArgs e)
    {
        this.DrivingTimesGrid.View.ShowPrintPreviewDialog(base.ViewWindow);
    }

    private void DrivingTimesTableView_ShowFilterPopup(object? sender, FilterPopupEventArgs e)
    {
        try
        {
            // Only the alphanumeric column gets re-sorted popup entries; other columns keep the
            // grid's default order.
            if (e.Column != this.AlphanumColumn)
            {
                return;
            }
            if (e.ComboBoxEdit?.ItemsSource == null) return;

            List<object>? source = e.ComboBoxEdit.ItemsSource as List<object>;
            // Sources of another collection type, and lists with fewer than two entries, are left
            // untouched.
            if (source == null || source.Count <= 1)
            {
                return;
            }
            // OfType drops any entry that is not a CustomComboBoxItem, so such entries vanish from
            // the re-sorted list.
            var filterList = source.OfType<CustomComboBoxItem>().ToList().AsQueryable();
            // A DisplayValue that is not a string reaches the comparer as null.
            e.ComboBoxEdit.ItemsSource = filterList.OrderBy(x => x.DisplayValue as string, alphanumComparator).ToList();
        }
        catch (Exception)
        {
        }
    }

    private void DrivingTimesGrid_CustomColumnSort(object? sender, CustomColumnSortEventArgs e)
    {
        try
        {
            if (e.Column != null && e.Column == this.AlphanumColumn)
            {
                // Handled makes the grid use Result instead of its default comparison; other
                // columns fall through to the default.
                e.Handled = true;
                e.Result = alphanumComparator.Compare(e.Value1, e.Value2);
            }
        }
        catch (Exception)
        {
        }
    }

    private void Export_ItemClick(object sender, ItemClickEventArgs e)
    {
        DXSaveFileDialog saveFileDialog = new DXSaveFileDialog();
        try
        {
            ((DXFileDialog)saveFileDialog).AddExtension = true;
            ((DXFileDialog)saveFileDialog).RestoreDirectory = true;
            ((DXFileDialog)saveFileDialog).CheckFileExists = false;
            ((DXFileDialog)saveFileDialog).Title = "Choose where to save Driving Times";
            ((DXFileDialog)saveFileDialog).FileName = "Driving_Times_" + DateTime.Now.ToString("yyyyMMdd_HHmmssfff");
            ((DXFileDialog)saveFileDialog).DefaultExt = ".xlsx";
            bool? dialogResult = ((CommonDialog)saveFileDialog).ShowDialog(base.ViewWindow);
            // A cancelled dialog, or a blank file name, writes nothing.
            if (dialogResult == true && !string.IsNullOrWhiteSpace(((DXFileDialog)saveFileDialog).FileName))
            {
                // WYSIWYG with raw data mode writes values as shown in the grid into a single
                // sheet named Driving Times.
                XlsxExportOptionsEx xlsxExportOptions = new XlsxExportOptionsEx
                {
                    ExportType = ExportType.WYSIWYG
                };
                ((XlExportOptionsBase)xlsxExportOptions).TextExportMode = TextExportMode.Value;
                ((XlsxExportOptions)xlsxExportOptions).ExportMode = XlsxExportMode.SingleFile;
                ((XlExportOptionsBase)xlsxExportOptions).SheetName = "Driving Times";
                ((XlExportOptionsBase)xlsxExportOptions).RawDataMode = true;
                this.DrivingTimesGrid.View.ExportToXlsx(((DXFileDialog)saveFileDialog).FileName, (XlsxExportOptions)xlsxExportOptions);
            }
        }
        finally
        {
            ((IDisposable)saveFileDialog)?.Dispose();
        }
    }
}
