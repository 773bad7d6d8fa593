/*
 * Prepares DevExpress reporting for this program's types. InitializeTypes adds custom functions
 * that report expressions can call by name. It also marks assemblies and one class as trusted, so
 * DevExpress deserialization accepts the view models and formatter stored in report layouts. It
 * should run before any such layout is loaded. GetKnownTypes returns the enum and persistence-data
 * types as one sequence.
 */
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraReports.Expressions;
using LorroRix.Client.Report.Formats;
using System.Diagnostics.CodeAnalysis;

namespace LorroRix.Client.Report;


public static class RegisterTypeService
{
    public static void InitializeTypes()
    {

        // Each call registers one function operator, giving five formatting functions for
        // expressions.
        CustomFunctions.Register(new ICustomFunctionOperator[] { new AutomaticTimeSpanFormatFunction() });
        CustomFunctions.Register(new ICustomFunctionOperator[] { new DoubleMillisecondToFormatedTimeFormatFunction() });
        CustomFunctions.Register(new ICustomFunctionOperator[] { new DoubleSecondToFormatedTimeFormatFunction() });
        CustomFunctions.Register(new ICustomFunctionOperator[] { new PassingtimeToTimeSpanFormatFunction() });
        CustomFunctions.Register(new ICustomFunctionOperator[] { new CustomValueReaderFormatFunction() });

        //Add all AssembyNames of Persistent types
        DeserializationSettings.RegisterTrustedAssembly(typeof(ObjectData.ViewModel.LaptimeViewModel).Assembly);
        // Several of these typeof calls may name the same assembly. Each call still trusts the
        // whole assembly that defines the type, not just the type itself.
        DeserializationSettings.RegisterTrustedAssembly(typeof(ObjectData.ViewModel.StintViewModel).Assembly);
        DeserializationSettings.RegisterTrustedAssembly(typeof(ObjectData.ViewModel.DrivingTimeViewModel).Assembly);
        DeserializationSettings.RegisterTrustedAssembly(typeof(ObjectData.ViewModel.RaceStatisticsViewModel).Assembly);
        // For a constructed generic type, Assembly returns the assembly of the generic definition.
        // So these four lines all trust the assembly that defines CrossThreadBindingList, whatever
        // the type argument is.
        DeserializationSettings.RegisterTrustedAssembly(typeof(Atom.Mvp.Wpf.CrossThreadBindingList<ObjectData.ViewModel.LaptimeViewModel>).Assembly);
        DeserializationSettings.RegisterTrustedAssembly(typeof(Atom.Mvp.Wpf.CrossThreadBindingList<ObjectData.ViewModel.StintViewModel>).Assembly);
        DeserializationSettings.RegisterTrustedAssembly(typeof(Atom.Mvp.Wpf.CrossThreadBindingList<ObjectData.ViewModel.DrivingTimeViewModel>).Assembly);
        DeserializationSettings.RegisterTrustedAssembly(typeof(Atom.Mvp.Wpf.CrossThreadBindingList<ObjectData.ViewModel.RaceStatisticsViewModel>).Assembly);



        // Only this formatter class is trusted, not the rest of its assembly.
        DeserializationSettings.RegisterTrustedClass(typeof(TimeSpan24AxisLabelFormatter));
    }

    /// <summary>
    /// These attributes silence trimming and AOT analyzer warnings for this method only.
    /// </summary>
    [UnconditionalSuppressMessage("Trimming", "IL2026")]
    [UnconditionalSuppressMessage("Trimming", "IL3050:Calling members annotated with \'RequiresDynamicCodeAttribute\' may break functionality when AOT compiling.")]
    public static IEnumerable<Type> GetKnownTypes()
    {
        // Lists the three enums from StaticData.
        List<Type> enums = new List<Type>() { 
            typeof(LorroRix.StaticData.AxisType),
            typeof(LorroRix.StaticData.LapType),
            typeof(LorroRix.StaticData.SpeedType)
        };

        // Lists the persistence base type followed by eleven report persistence-data types.
        List<Type> persistentdata = new List<Type>()
        {
            // Base
            typeof(Atom.Core.Persistence.AtomPersistenceData),
            // Report PersistenceData
            typeof(ObjectData.PersistenceData.Reports.DataContextPersistenceDataBase),
            typeof(ObjectData.PersistenceData.Reports.GridLapDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.GridStintDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.GridRaceStatisticsDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.GridDrivingTimesDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.GridLeaderboardDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.InstantSpeedCarItemPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.InstantSpeedsDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.LaptimeGraphDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.GapGraphDataContextPersistenceData),
            typeof(ObjectData.PersistenceData.Reports.StintGraphDataContextPersistenceData),
            
        };

        // Concat is lazy and yields the 3 enums first, then the 12 persistence types, 15 in all.
        // Both lists are local, so every enumeration yields the same sequence.
        return enums.Concat(persistentdata);
    }
}
