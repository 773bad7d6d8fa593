using Atom.Core;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;
using Microsoft.Win32;
using System.Collections.Generic;

namespace LorroRix.Client.View;

/// <summary>
/// Track editor: the tracks, the properties of the one edited and its map (outline and sectors).
/// </summary>
public partial class ViewEditTrack : ViewWpfDevExpress, IViewEditTrack
{
    public ViewEditTrack()
    {
        InitializeComponent();
    }

    public void ClearTrack() => trackControl.ClearTrack();

    public void AddSectors(IEnumerable<MapSectorViewModel> sectors, bool lookAtWholeTrack)
    {
        trackControl.AddSectors(sectors);
        if (lookAtWholeTrack)
            AdjustTrackWidth();
    }

    public void AddKml(IEnumerable<CoordonneeGps> kmlDesc) => trackControl.AddKml(kmlDesc);

    /// <summary>
    /// Fits the whole track in the map again.
    /// </summary>
    public void AdjustTrackWidth()
    {
        Dispatcher.InvokeAsync(() => trackControl.Map.ZoomToFitLayerItems(0.15));
    }

    public string DisplaySaveFileDialog() => Dispatcher.Invoke(() => ShowFileDialog(new SaveFileDialog()));

    public string DisplayOpenFileDialog() => Dispatcher.Invoke(() => ShowFileDialog(new OpenFileDialog()));

    private static string ShowFileDialog(FileDialog dialog) => dialog.ShowDialog() == true ? dialog.FileName : null;
}
