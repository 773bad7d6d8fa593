/*
 * Carries the settings of a lap time chart: the shared graph settings plus a time type and the
 * stint numbers as text.
 */
using System;
using System.Collections.Generic;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource
{
    /// <summary>Settings of a lap time chart; extrapolated laps are not shown.</summary>
    public class LaptimeGraphDataSourceArgs : CarGraphDataSourceBaseArgs
    {
        /// <summary>
        /// Its last base argument is fixed at false. The time type and stint text are stored as
        /// given, with no parsing or checks.
        /// </summary>
        public LaptimeGraphDataSourceArgs(AxisType selectedXAxisType, bool showGlobalSelection, bool rangeManualEnabled, bool showWatchedOnly, bool driversMode,
            List<string> selectedCars, List<string> selectedDrivers, double? xAxisLastScale, Enum selectedTimeType, string stintNumbers)
            : base(selectedXAxisType, showGlobalSelection, rangeManualEnabled, showWatchedOnly, driversMode, selectedCars, selectedDrivers, xAxisLastScale, false)
        {
            SelectedTimeType = selectedTimeType;
            StintNumbers = stintNumbers;
        }

        public Enum SelectedTimeType { get; protected set; }

        public string StintNumbers { get; protected set; }
    }
}
