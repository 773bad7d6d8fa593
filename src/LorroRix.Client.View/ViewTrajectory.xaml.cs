using Atom.Core;
using LorroRix.Client.IView.View;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.View.Base;
using System.Collections.Generic;

namespace LorroRix.Client.View;

/// <summary>
/// Map of the trajectories of the instant-speed laps, with the track's sectors.
/// </summary>
public partial class ViewTrajectory : ViewWpfDevExpress, IViewTrajectory
{
    public ViewTrajectory()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Draws the trajectories; the power mode levels are not shown.
    /// </summary>
    public void AddTrajectories(IEnumerable<MapTrajectoryViewModel> trajectories, double standard, double attack, double fanBoost)
        => trackControl.AddTrajectories(trajectories);

    public void SelectTrajectory(string trajectoryName) => trackControl.SelectTrajectory(trajectoryName);

    public void SetVisibleTrajectory(IEnumerable<string> visibleTrajectories) => trackControl.SetVisibleTrajectory(visibleTrajectories);

    public void HighlightGpsPoints(List<CoordonneeGps> gps) => trackControl.HighlightGpsPoints(gps);

    public void AddSectors(IEnumerable<MapSectorViewModel> sectors) => trackControl.AddSectors(sectors);
}
