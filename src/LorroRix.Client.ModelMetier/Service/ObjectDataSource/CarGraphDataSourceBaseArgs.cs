/*
 * Carries a fixed set of graph display options from a caller into a data source, set once through
 * the constructor and readable by anyone, with later changes limited to this class and its
 * subclasses.
 */
namespace LorroRix.Client.ModelMetier.Service.ObjectDataSource;

using System.Collections.Generic;
using LorroRix.StaticData;


public class CarGraphDataSourceBaseArgs
{
    /// <summary>
    /// Assigns each argument to its matching property with no validation, so null selections and a
    /// null last scale are stored as given.
    /// </summary>
    public CarGraphDataSourceBaseArgs(
        AxisType selectedXAxisType,
        bool showGlobalSelection,
        bool rangeManualEnabled,
        bool showWatchedOnly,
        bool driversMode,
        List<string>? selectedCars,
        List<string>? selectedDrivers,
        double? xAxisLastScale,
        bool showExtrapolated)
    {
        this.SelectedXAxisType = selectedXAxisType;
        this.ShowGlobalSelection = showGlobalSelection;
        this.RangeManualEnabled = rangeManualEnabled;
        this.ShowWatchedOnly = showWatchedOnly;
        this.DriversMode = driversMode;
        // The caller's list references are kept, not copied, so later changes to those lists show
        // through these properties.
        this.SelectedCars = selectedCars;
        this.SelectedDrivers = selectedDrivers;
        this.XAxisLastScale = xAxisLastScale;
        this.ShowExtrapolated = showExtrapolated;
    }


    public AxisType SelectedXAxisType { get; protected set; }
    public bool ShowGlobalSelection { get; protected set; }
    public bool RangeManualEnabled { get; protected set; }
    public bool ShowWatchedOnly { get; protected set; }
    public bool DriversMode { get; protected set; }
    public List<string>? SelectedCars { get; protected set; }
    public List<string>? SelectedDrivers { get; protected set; }
    public double? XAxisLastScale { get; protected set; }
    public bool ShowExtrapolated { get; protected set; }
}
