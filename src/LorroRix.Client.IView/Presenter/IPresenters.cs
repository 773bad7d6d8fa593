/*
 * Declares the presenter contracts. Every interface except IGridLayouts derives from
 * IPresenterBaseWpf, directly or through IPresenterBaseCarGraph. Each adds the state a view reads
 * or writes, such as selections, flags, ranges and observable collections, and the calls a view
 * makes when the user acts. IPresenterDrivingTimes, IPresenterGridLaps and IPresenterGridStints
 * also take IGridLayouts for the layout Guid, and IPresenterStintGraph gets the chart callbacks
 * through IPresenterBaseCarGraph. Many interfaces add no members of their own.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.PersistenceData;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.StaticData;

namespace LorroRix.Client.IView.Presenter
{
    // The presenters (LorroRix.Client.Presenter) as their views and other presenters call them.

    /// <summary>
    /// A presenter whose grid offers saved layouts; the selected one is kept in the view options.
    /// </summary>
    public interface IGridLayouts
    {
        /// <summary>
        /// Readable and settable through the interface, so a view can show the current layout and
        /// switch to another by its Guid.
        /// </summary>
        Guid SelectedGridConfig { get; set; }
    }

    /// <summary>
    /// Streams are addressed two ways: the four methods take an int index, while UnMutedStreams and
    /// SoloStream report stream Guids.
    /// </summary>
    public interface IPresenterAudioPlayer : IPresenterBaseWpf
    {
        AxisType SelectedXAxisType { get; }

        DateTime RaceStartTime { get; }

        ObservableCollection<AudioGraphItem> AudioGraphItems { get; }

        List<Guid> UnMutedStreams { get; }

        /// <summary>
        /// A single Guid rather than a list, so at most one stream is reported as solo.
        /// </summary>
        Guid SoloStream { get; }

        void Mute(int index);

        void Solo(int index, bool isSolo);

        void StreamEndReached(int index);

        void RefreshAnalysis(int index);
    }

    /// <summary>
    /// Both callbacks carry no arguments, so the new window or selection is not passed in and has
    /// to be read back by the presenter.
    /// </summary>
    public interface IPresenterBaseCarGraph : IPresenterBaseWpf
    {
        /// <summary>
        /// The "last X" window of the chart was changed in the view.
        /// </summary>
        void ViewXLastScaleChanged();

        /// <summary>
        /// The cars or drivers selected in the chart's legend were changed in the view.
        /// </summary>
        void ViewSelectionChanged();
    }

    public interface IPresenterCustomView : IPresenterBaseWpf
    {
        /// <summary>
        /// Number of the car shown, null when none is.
        /// </summary>
        string GetCurrentCarNumber();
    }

    /// <summary>
    /// Adds no members; its layout selection comes from IGridLayouts.
    /// </summary>
    public interface IPresenterDrivingTimes : IPresenterBaseWpf, IGridLayouts { }

    public interface IPresenterEditDataStreamConfig : IPresenterBaseWpf
    {
        /// <summary>
        /// Reads the extra information of the configured data stream (run off the UI thread).
        /// </summary>
        void GetMoreInformation();
    }

    public interface IPresenterEditGpsPosition : IPresenterBaseWpf { }

    public interface IPresenterEditLap : IPresenterBaseWpf { }

    public interface IPresenterEditPitBoard : IPresenterBaseWpf
    {
        /// <summary>
        /// Settable by the view as well as read, so pending edits can be flagged or cleared from
        /// either side; the scheduler options and text message editors expose the same property.
        /// </summary>
        bool HasChanges { get; set; }

        /// <summary>
        /// Validates the edited preset; false keeps the editor open.
        /// </summary>
        bool ViewAskValidatePreset();
    }

    public interface IPresenterEditSchedulerOptions : IPresenterBaseWpf
    {
        bool HasChanges { get; set; }
    }

    public interface IPresenterEditTextMessage : IPresenterBaseWpf
    {
        bool HasChanges { get; set; }

        void AddNewTag(string newTag);
    }

    public interface IPresenterEditTrack : IPresenterBaseWpf { }

    public interface IPresenterExportSpeed : IPresenterBaseWpf
    {
        /// <summary>
        /// Settable, so the whole ExportSpeedPersistenceData object can be swapped rather than
        /// edited field by field.
        /// </summary>
        ExportSpeedPersistenceData Options { get; set; }
    }

    public interface IPresenterFtpBrowser : IPresenterBaseWpf { }

    public interface IPresenterGapGraph : IPresenterBaseWpf
    {
        string SelectedRefCar { get; }

        /// <summary>
        /// Nullable, so having no reference laptime is a state distinct from a zero TimeSpan.
        /// </summary>
        TimeSpan? SelectedRefLaptime { get; }

        bool ShowExtrapolated { get; }
    }

    public interface IPresenterGenerateReport : IPresenterBaseWpf { }

    public interface IPresenterGridLaps : IPresenterBaseWpf, IGridLayouts
    {
        /// <summary>
        /// An ObservableCollection, so adding or removing rows raises collection change
        /// notifications a WPF binding can follow.
        /// </summary>
        ObservableCollection<LaptimeViewModel> SelectedRows { get; }

        /// <summary>
        /// Exposed as an ICommand for WPF binding, next to OpenLapEditor for direct calls.
        /// </summary>
        ICommand CmdEditLap { get; }

        string GetViewTitle();

        void OpenLapEditor();
    }

    public interface IPresenterGridStints : IPresenterBaseWpf, IGridLayouts { }

    public interface IPresenterImportTimingReport : IPresenterBaseWpf { }

    /// <summary>
    /// The settings here are get-only, so the view reads them but changes nothing through these
    /// properties.
    /// </summary>
    public interface IPresenterInstantSpeedCompare : IPresenterBaseWpf
    {
        string SelectedRefCar { get; }

        ObservableCollection<SelectedInstantSpeedCarViewModel> SelectedInstantSpeedCars { get; }

        bool RefCarEnabled { get; }

        bool PowerModesEnabled { get; }

        int FilterLevel { get; }

        bool DisAlgorithmEnabled { get; }

        bool SpeedAverageByCarsEnabled { get; }

        bool DisSpeedEnabled { get; }

        bool RawSpeedEnabled { get; }

        bool ShowAllCarsForSpeedAverageEnabled { get; }

        void InstantSpeedVisibleChanged();

        /// <summary>
        /// Passes the picked InstantSpeedItem together with a double distance value.
        /// </summary>
        void SelectedPointChanged(InstantSpeedItem instantSpeedItem, double distance);

        /// <summary>
        /// Takes laps as LaptimeViewModel, the same row type as IPresenterGridLaps.SelectedRows.
        /// </summary>
        void ViewAskAddInstantSpeed(IEnumerable<LaptimeViewModel> lapsAdded);
    }

    public interface IPresenterLapDetail : IPresenterBaseWpf { }

    public interface IPresenterLaptimeGraph : IPresenterBaseWpf
    {
        /// <summary>
        /// A TimeType, or a SpeedType shifted by 1000.
        /// </summary>
        Enum SelectedTimeType { get; set; }

        AxisType SelectedXAxisType { get; set; }

        bool ShowGlobalSelection { get; set; }

        bool RangeManualEnabled { get; set; }

        bool ShowWatchedOnly { get; set; }

        bool DriversMode { get; set; }

        /// <summary>
        /// Held as one string rather than a collection of stint numbers.
        /// </summary>
        string StintNumbers { get; set; }

        void SetDefaultScale();
    }

    public interface IPresenterLeaderBoard : IPresenterBaseWpf
    {
        string GetViewTitle();
    }

    public interface IPresenterLiveGaps : IPresenterBaseWpf
    {
        bool RefCarEnabled { get; set; }

        string RefCarName { get; set; }

        bool RangeManualEnabled { get; set; }

        /// <summary>
        /// Nullable, like RangeMax, so either bound can be unset independently of
        /// RangeManualEnabled.
        /// </summary>
        double? RangeMin { get; set; }

        double? RangeMax { get; set; }

        bool ShowWatchedOnly { get; set; }

        bool EnablePassAroundFilter { get; set; }

        bool ShowGhosts { get; set; }

        string GetViewTitle();
    }

    public interface IPresenterLiveTrack : IPresenterBaseWpf { }

    public interface IPresenterMediaControl : IPresenterBaseWpf { }

    public interface IPresenterRaceItems : IPresenterBaseWpf { }

    public interface IPresenterRaceMessages : IPresenterBaseWpf { }

    public interface IPresenterRaceStatistics : IPresenterBaseWpf { }

    public interface IPresenterReporting : IPresenterBaseWpf
    {
        ICommand CmdOpenReport { get; }

        /// <summary>
        /// The data a report control shows, built from its saved data context.
        /// </summary>
        Task<object> GetDataSourceAsync(DataContextPersistenceDataBase dataContextLorroRix);

        IEnumerable<CarViewModel> GetCarList();

        ReportGeneralInfosViewModel GetGeneralInfos();

        Result<ReportViewModel> ViewAskSaveReport(long rpId, string reportName, byte[] reportContent);
    }

    public interface IPresenterScheduler : IPresenterBaseWpf
    {
        /// <summary>
        /// Both car selections are get-only string arrays, so callers cannot replace them through
        /// this interface.
        /// </summary>
        string[] LocalCarSelection { get; }

        string[] GlobalCarSelection { get; }

        /// <summary>
        /// Same SchedulerOptions type that IServiceRaceStatistics.CreateCarItem takes.
        /// </summary>
        SchedulerOptions SchedulerOptions { get; }

        void UpdateSelectedCarsAfterReorder();

        void RefreshVisibleOptions();
    }

    public interface IPresenterSelectInstantSpeedCars : IPresenterBaseWpf { }

    /// <summary>
    /// Inherits the two chart callbacks of IPresenterBaseCarGraph and repeats three flags of
    /// IPresenterLaptimeGraph: ShowGlobalSelection, RangeManualEnabled and ShowWatchedOnly.
    /// </summary>
    public interface IPresenterStintGraph : IPresenterBaseCarGraph
    {
        StintValueType SelectedValueType { get; set; }

        bool ShowGlobalSelection { get; set; }

        bool RangeManualEnabled { get; set; }

        bool ShowWatchedOnly { get; set; }
    }

    public interface IPresenterStrategyEngineLogs : IPresenterBaseWpf { }

    /// <summary>
    /// Both actions receive the message as a TextMessageViewModel.
    /// </summary>
    public interface IPresenterTextMessages : IPresenterBaseWpf
    {
        void PlayAudio(TextMessageViewModel vm);

        void EditMessage(TextMessageViewModel vm);
    }

    public interface IPresenterTrajectory : IPresenterBaseWpf { }

    public interface IPresenterTryReconnect : IPresenterBaseWpf { }

    public interface IPresenterVideoPlayer : IPresenterBaseWpf
    {
        /// <summary>
        /// True while a recorded race is replayed.
        /// </summary>
        bool IsReplayingRecord { get; }

        /// <summary>
        /// Folder of the VLC libraries, null when none is configured.
        /// </summary>
        string VlcLibDirectory { get; }

        /// <summary>
        /// Get-only, so the view reads the mute state but has no setter here.
        /// </summary>
        bool IsMute { get; }

        Guid VideoStreamId { get; }

        /// <summary>
        /// PlayerInitialized, VideoPlaying and VideoEndReached take no arguments.
        /// </summary>
        void PlayerInitialized();

        void VideoPlaying();

        void VideoEndReached();
    }
}
