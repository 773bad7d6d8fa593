using System.Collections.Generic;
using System.Data;
using Atom.Core;
using Atom.IO.PitBoard;
using Atom.Mvp.Wpf;
using Atom.Mvp.Wpf.Controls.DataGrid;
using Atom.Mvp.Wpf.Views.Interfaces;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.Report;
using LorroRix.ObjectData;

namespace LorroRix.Client.IView.View
{
    // The views the presenters (LorroRix.Client.Presenter) drive, with the members they call on
    // them; each is implemented by the view of the same name (LorroRix.Client.View).

    public interface IViewMain : IViewMainBaseWpf
    {
        /// <summary>
        /// Colours the window border after the race flag.
        /// </summary>
        void SetFlagBorder(LorroRix.StaticData.ItemType raceStatus);

        void SetTitle(string title);
    }

    public interface IViewConnection : IViewBaseWpf { }

    public interface IViewClientConfig : IViewBaseWpf
    {
        bool AllowExternalStrategyEngine { get; set; }

        bool AllowInternalStrategyEngine { get; set; }
    }

    public interface IViewClientConnected : IViewBaseWpf { }

    public interface IViewEditEvent : IViewBaseWpf { }

    public interface IViewEditSession : IViewBaseWpf { }

    public interface IViewCurrentInfo : IViewBaseWpf { }

    public interface IViewEditDataStreamConfig : IViewBaseWpf { }

    public interface IViewLeaderBoard : IViewDataUpdateWpf { }

    public interface IViewReplayerLogs : IViewBaseWpf { }

    public interface IViewLiveGaps : IViewBaseWpf
    {
        void ResetZoom();

        void RefreshChart();
    }

    public interface IViewEditCar : IViewBaseWpf
    {
        void HideColorEditor();
    }

    public interface IViewEditTrack : IViewBaseWpf
    {
        void ClearTrack();

        void AddSectors(IEnumerable<MapSectorViewModel> sectors, bool lookAtWholeTrack);

        void AddKml(IEnumerable<CoordonneeGps> kmlDesc);

        void AdjustTrackWidth();

        /// <summary>
        /// The chosen file path, or null when cancelled.
        /// </summary>
        string DisplaySaveFileDialog();

        string DisplayOpenFileDialog();
    }

    public interface IViewLiveTrack : IViewBaseWpf
    {
        /// <summary>
        /// Sets the background image of the track.
        /// </summary>
        void SetImageFond(byte[] image);

        void UpdateCarInfos(IEnumerable<MapCarViewModel> carUpdated);

        void AddSectors(IEnumerable<MapSectorViewModel> sectors);

        void MoveCarAt(IEnumerable<MapCarViewModel> cars);
    }

    public interface IViewVideoPlayer : IViewBaseWpf
    {
        string VideoStreamUri { get; }

        bool HasVideo { get; }

        /// <summary>
        /// Shows the video file (null for none) under the given name or message.
        /// </summary>
        void SetVideoUri(string fileName, string name);

        void Play(double time);

        void Pause();

        void Stop();
    }

    public interface IViewGridLaps : IViewWithCustomColumns
    {
        bool DataGridHasKeyboardFocus { get; }

        void InitializeGridLayoutLoader();

        byte[] GetGridLayout();

        void ApplyGridLayout(byte[] gridLayout);

        void SetColors(string powerModeAttackColor, string powerModeFanboostColor);

        IEnumerable<LaptimeViewModel> GetFilteredData();
    }

    public interface IViewGridStints : IViewDataUpdateWpf
    {
        void InitializeGridLayoutLoader();

        byte[] GetGridLayout();

        void ApplyGridLayout(byte[] gridLayout);
    }

    public interface IViewDrivingTimes : IViewDataUpdateWpf
    {
        void InitializeGridLayoutLoader();

        byte[] GetGridLayout();

        void ApplyGridLayout(byte[] gridLayout);
    }

    public interface IViewRaceStatistics : IViewDataUpdateWpf
    {
        void InitializeGridLayoutLoader();

        byte[] GetGridLayout();

        void ApplyGridLayout(byte[] gridLayout);
    }

    public interface IViewImportTimingReport : IViewBaseWpf { }

    /// <summary>
    /// A chart of cars or drivers (laptimes, gaps, stints).
    /// </summary>
    public interface IViewBaseCarGraph : IViewDataUpdateWpf
    {
        /// <summary>
        /// Width of the "last X" window of the X axis, null for the whole range.
        /// </summary>
        double? XAxisLastScale { get; }

        void SetTitle(string graphName);

        /// <summary>
        /// Hands the series: the cars or drivers, those selected, one data table per car or
        /// driver id, and (optionally) the tables of single points.
        /// </summary>
        void SetData(IList<GraphCarDriverViewModel> carsOrDrivers, IList<string> selection, IDictionary<long, DataTable> dataTables, IDictionary<long, DataTable> dataTablesSinglePoint = null);

        void RefreshChart();

        void ResetZoom();

        void ForceRedraw(bool resetZoom);

        /// <summary>
        /// Key names of the cars or drivers selected in the chart's legend.
        /// </summary>
        List<string> GetCurrentSelection();

        /// <summary>
        /// The chart's own selection, or null when it has none.
        /// </summary>
        List<string> GetLocalSelection();

        void SelectCarsOrDrivers(List<string> carsOrDrivers);
    }

    public interface IViewLaptimeGraph : IViewBaseCarGraph
    {
        double? YAxisMinScale { get; set; }

        double? YAxisMaxScale { get; set; }

        bool ResetZoomOnDataRefresh { set; }

        void SetScales(bool isXAxisRaceTime, bool isXAxisTimeOfTheDay, bool isXAxisLaps, bool isXAxisRaisingAverage, bool isYAxisSpeed, bool isYAxisLapTime);

        void ClearData();

        void SetMaxLaptimeGraphSeries(int count);

        void AddLap(string name, double value);

        void AddSection(string name, double value);

        void SetSelectedTrackLength(int sections);

        /// <summary>
        /// Refreshes the legend entries of these car or driver ids.
        /// </summary>
        void UpdateLegend(List<long> ids);

        /// <summary>
        /// Removes the sector, loop and segment lines of the previous track.
        /// </summary>
        void DestroyingExtraLines();

        void AddSectors(int count);

        void AddLoops(LoopTimeInfo[] loops);

        void AddSegments(int count);
    }

    public interface IViewGapGraph : IViewBaseCarGraph
    {
        /// <summary>
        /// True when the gaps are to the reference time rather than to a car.
        /// </summary>
        void SetIsRefTime(bool isRefTime);

        void SetGhosts(List<GraphCarDriverViewModel> ghosts, IDictionary<long, DataTable> dataTablesGhosts);

        void UpdateGhostsPosition();
    }

    public interface IViewStintGraph : IViewBaseCarGraph
    {
        void SetScales(bool isYAxisNumeric);
    }

    public interface IViewRaceMessages : IViewBaseWpf { }

    public interface IViewCustomView : IViewBaseWpf { }

    public interface IViewEditServerConfig : IViewBaseWpf { }

    public interface IViewInstantSpeedCompare : IViewBaseWpf
    {
        void RefreshChart();

        void ShowOnlyAverageSpeedSeries(bool speedAverageByCarsEnabled, bool value);

        /// <summary>
        /// Names of the speed curves shown.
        /// </summary>
        List<string> GetVisible();

        void SetVisible(List<string> visible);

        string DisplayBrowseDirectoryDialog();

        string DisplaySaveFileDialog();
    }

    public interface IViewSelectInstantSpeedCars : IViewBaseWpf { }

    public interface IViewEditGpsPosition : IViewBaseWpf { }

    public interface IViewAudioPlayer : IViewBaseWpf
    {
        void InitializeVlc();

        void SetCurrentUri(int index, string uri);

        void Play(int index, double time);

        void Stop(int index);

        void RefreshChart();

        void RefreshScales();

        void RefreshMarkers();
    }

    public interface IViewSelectEventToImport : IViewBaseWpf
    {
        void ShowSelectDbFileDialog(string defaultDbPath);
    }

    public interface IViewTryReconnect : IViewBaseWpf
    {
        void CloseWindow();
    }

    public interface IViewLapDetail : IViewBaseWpf { }

    public interface IViewTrajectory : IViewBaseWpf
    {
        void AddTrajectories(IEnumerable<MapTrajectoryViewModel> trajectories, double standard, double attack, double fanBoost);

        void SelectTrajectory(string trajectoryName);

        void SetVisibleTrajectory(IEnumerable<string> visibleTrajectories);

        /// <summary>
        /// Marks these points on the map; null clears the marks.
        /// </summary>
        void HighlightGpsPoints(List<CoordonneeGps> gps);

        void AddSectors(IEnumerable<MapSectorViewModel> sectors);
    }

    public interface IViewScheduler : IViewDataUpdateWpf
    {
        void MemorizeVerticalScroll();

        void RestoreVerticalScroll();
    }

    public interface IViewEditSchedulerOptions : IViewBaseWpf { }

    public interface IViewTextMessages : IViewDataUpdateWpf
    {
        void SetTitle(string title);

        void SetCurrentItem(TextMessageViewModel item);
    }

    public interface IViewEditTextMessage : IViewBaseWpf { }

    public interface IViewEditClass : IViewBaseWpf { }

    public interface IViewExportSpeed : IViewBaseWpf { }

    public interface IViewRaceItems : IViewBaseWpf { }

    public interface IViewFtpBrowser : IViewBaseWpf
    {
        string Host { set; }

        int Port { set; }

        string UserName { set; }

        string Password { set; }

        bool IsSFTPProtocol { set; }

        /// <summary>
        /// Server folder chosen in the tree.
        /// </summary>
        string SelectedPath { get; }

        /// <summary>
        /// Connects with the settings above and fills the folder tree.
        /// </summary>
        void InitTree();
    }

    public interface IViewMediaControl : IViewDataUpdateWpf { }

    public interface IViewPitBoard : IViewBaseWpf { }

    public interface IViewEditPitBoard : IViewBaseWpf
    {
        void SetPreview(ImageRenderer renderer);
    }

    public interface IViewEditLap : IViewBaseWpf
    {
        void SetTitle(string title);
    }

    public interface IViewReporting : IViewBaseWpf
    {
        bool HasActiveDocument { get; }

        bool CanSelectCarsGlobal { get; }

        void OpenReport(byte[] reportContent, ReportViewModel vm);

        /// <summary>
        /// Reloads an open, unchanged report after it changed on the server.
        /// </summary>
        void UpdateOpenedReports(ReportViewModel vm);

        /// <summary>
        /// Opens the report in the designer; false when it could not.
        /// </summary>
        bool OpenDocumentReport(ReportViewModel report);

        bool IsReportOpened(long reportId);

        /// <summary>
        /// Asks the user for the new name of the report.
        /// </summary>
        Result<string> RenameReport(ReportViewModel vm);

        void ExportReport();

        void SelectCarsGlobal();
    }

    public interface IViewGenerateReport : IViewBaseWpf
    {
        /// <summary>
        /// Builds one report of the given views; null when nothing was built.
        /// </summary>
        byte[] SelectAndGenerateReport(IEnumerable<IExportableView> exportableViews, ReportGeneralInfosViewModel rpInfos, string reportName);

        void OpenFolderAndSelectFile(string folderPath, string fileName);
    }

    public interface IViewChangeLog : IViewBaseWpf
    {
        /// <summary>
        /// Shows the change log file.
        /// </summary>
        void OpenChangeLog(string filePath);
    }
}
