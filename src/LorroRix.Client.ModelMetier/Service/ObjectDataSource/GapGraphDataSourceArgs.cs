/*
 * Holds the options for a gap graph: the base car-graph settings fixed to a lap-number axis, plus
 * a reference car, an optional reference lap time and a ghost flag.
 */
using System;
using System.Collections.Generic;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
    public class GapGraphDataSourceArgs : CarGraphDataSourceBaseArgs
    {
        /// <summary>
        /// The axis is always LapNumber, and a fixed false and null fill two base parameters that
        /// callers here cannot set.
        /// </summary>
        public GapGraphDataSourceArgs(bool showGlobalSelection, bool rangeManualEnabled, bool showWatchedOnly, List<string> selectedCars, double? xAxisLastScale, string selectedRefCar,
            TimeSpan? selectedRefLaptime, bool showExtrapoled, bool showGhosts) : base(AxisType.LapNumber, showGlobalSelection, rangeManualEnabled, showWatchedOnly, false, selectedCars, null, xAxisLastScale, showExtrapoled)
        {
            SelectedRefCar = selectedRefCar;
            SelectedRefLaptime = selectedRefLaptime;
            ShowGhosts = showGhosts;
        }

        public string SelectedRefCar { get; protected set; }

        public TimeSpan? SelectedRefLaptime { get; protected set; }

        public bool ShowGhosts { get; protected set; }
    }
}
