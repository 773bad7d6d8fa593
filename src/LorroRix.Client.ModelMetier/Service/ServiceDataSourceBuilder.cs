/*
 * Turns a persisted report context into the object a report binds to. The context's identifier is
 * compared against a series of looked-up strings, and each match either reads data a model service
 * already holds or builds and fills a dedicated data-source object. Graph contexts copy their
 * saved settings into an args object, set it on a newly wired data source, refresh it and return
 * its series. The instant-speed case also rewrites the instant-speed service's shared
 * selected-cars collection before computing. A null context, an unmatched identifier or any
 * exception gives a null result.
 */
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.PersistenceData.Reports;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.Client.ModelMetier;
using LorroRix.Client.ModelMetier.Service.ObjectDataSource;
using LorroRix.StaticData;
using System.Runtime.CompilerServices;

namespace LorroRix.Client.ModelMetier.Service;

/// <summary>
/// Client-side service that materialises a <see cref="DataContextPersistenceDataBase"/>
/// snapshot into a report data source, dispatching on the snapshot's context identifier.
/// </summary>
public class ServiceDataSourceBuilder : Service<LorroRixClientModel>, IServiceDataSourceBuilder
{
    /// <summary>
    /// Resolves the appropriate data-source instance from a persisted context snapshot.
    /// Returns <c>null</c> when the context is missing or its identifier is unrecognised.
    /// </summary>
    public async Task<object> GetDataSourceFromContextAsync(DataContextPersistenceDataBase? dataContext)
    {
        // The try covers every branch, so an exception from a service call, a data source or the
        // dictionary build is logged below and the caller gets null.
        try
        {
            if (dataContext is null)
            {
                return null!;
            }

            // Stays null when no case matches, or when a case's type check on the context fails,
            // so those contexts also return null without any error.
            object data = null!;
            // Cases are tried top to bottom and the first guard equal to the identifier wins; each
            // guard calls the lookup again.
            switch (dataContext.DataContextId)
            {
                case string id when id == TextLookup.jm(1470149769):
                {
                    // Hands back whatever the times service exposes as its laps, with no further
                    // processing.
                    data = Mdl.SrvTimes.DataLaps;
                    break;
                }

                case string id when id == TextLookup.jm(1470149800):
                {
                    data = Mdl.SrvStint.GetStintsViewModels();
                    break;
                }

                case string id when id == TextLookup.jm(1470149833):
                {
                    data = Mdl.SrvRaceStatistics.GetRaceStatisticsViewModels(SynchronizationContext.Current!);
                    break;
                }

                case string id when id == TextLookup.jm(1470149887):
                {
                    data = Mdl.SrvCarDriver.GetCurrentSessionDrivingTimeViewModels();
                    break;
                }

                case string id when id == TextLookup.jm(1470149671):
                {
                    // Passes the current synchronization context, which is whatever context the
                    // caller is running on; the non-null assertion only silences the compiler.
                    var dataSource = new LeaderBoardDataSource(withGlobalState: false, context: SynchronizationContext.Current!);
                    dataSource.InitServices(
                        serviceContextSelector: Mdl.SrvContextSelector,
                        serviceTimes: Mdl.SrvTimes,
                        serviceCarDriver: Mdl.SrvCarDriver,
                        serviceCalcul: Mdl.SrvCalcul,
                        serviceRaceItem: Mdl.SrvRaceItem);

                    // The load runs only after InitServices has supplied its services, and is
                    // wrapped in the Begin/End initializing pair before Data is read.
                    dataSource.BeginInitializing();
                    dataSource.LoadData();
                    dataSource.EndInitializing();

                    data = dataSource.Data!;
                    break;
                }

                case string id when id == TextLookup.jm(1470149710):
                {
                    // Only the instant-speed persistence subtype carries the comparison list and
                    // flags; any other runtime type leaves data null.
                    if (dataContext is InstantSpeedsDataContextPersistenceData instantSpeedsDataContext)
                    {
                        // 1) Mutate the persistent "selected instant speed cars" collection.
                        if (instantSpeedsDataContext.InstantSpeedCarsToComapre is not null)
                        {
                            // This collection belongs to the instant-speed service, so clearing it
                            // replaces the live selection for every other user of that service. If
                            // the persisted list is null, the previous selection is kept and is
                            // what gets computed below.
                            Mdl.SrvInstantSpeed.SelectedInstantSpeedCars.Clear();
                            // Used only to check that the lap still exists; its value is never
                            // read.
                            LorroRix.ObjectData.LapTime? baseLapTime;
                            foreach (var itemToCompare in instantSpeedsDataContext.InstantSpeedCarsToComapre)
                            {
                                baseLapTime = Mdl.SrvTimes.GetLapTimeByCarSessionAndLapNumber(
                                                    itemToCompare.CarId,
                                                    itemToCompare.SessionId,
                                                    itemToCompare.LapNumber);
                                // Entries whose car, session and lap number no longer resolve to a
                                // lap time are skipped, so the selection can be shorter than the
                                // persisted list.
                                if (baseLapTime is not null)
                                {
                                    Mdl.SrvInstantSpeed.SelectedInstantSpeedCars.Add(
                                        new()
                                        {
                                            CarId = itemToCompare.CarId,
                                            Name = itemToCompare.Name,
                                            LapNumber = itemToCompare.LapNumber,
                                            LapTimeId = itemToCompare.LapTimeId,
                                            SessionId = itemToCompare.SessionId,
                                        });
                                }
                            }
                        }

                        // 2) Project the persisted reference car (if any) into a SelectedInstantSpeedCarViewModel.
                        var persistedRefCar = instantSpeedsDataContext.IsRefCarEnabled
                            ? instantSpeedsDataContext.InstantSpeedCarsToComapre!.FirstOrDefault(
                                carToCompare => carToCompare.Name == instantSpeedsDataContext.RefCarName)
                            : null;

                        // Null when the reference car is disabled or when no persisted entry has
                        // the saved name. If the reference car is enabled while the persisted list
                        // is null, FirstOrDefault throws and the catch returns null.
                        SelectedInstantSpeedCarViewModel selectedRefCarViewModel = persistedRefCar is null
                            ? null!
                            : new SelectedInstantSpeedCarViewModel
                            {
                                CarId       = persistedRefCar.CarId,
                                Name        = persistedRefCar.Name,
                                LapTimeId   = persistedRefCar.LapTimeId,
                                LapNumber   = persistedRefCar.LapNumber,
                                SessionId   = persistedRefCar.SessionId,
                            };

                        // 3) Drive the calculation; ComputeAllInstantSpeed populates
                        //    Mdl.SrvInstantSpeed.InstantSpeeds as a side-effect.
                        Mdl.SrvInstantSpeed.ComputeAllInstantSpeed(
                            Mdl.SrvInstantSpeed.SelectedInstantSpeedCars,
                            instantSpeedsDataContext.FilterLevel,
                            InstantSpeedAlgorithm.Auto,
                            instantSpeedsDataContext.IsSpeedAverageByCarsEnabled
                                ? InstantSpeedAggregation.Car
                                : InstantSpeedAggregation.None,
                            selectedRefCarViewModel,
                            true,
                            out _,
                            false);

                        // Keys combine data type and lap time id, so the same car can appear once per
                        // compared lap; two items with the same key make ToDictionary throw, and
                        // the catch then returns null.
                        data = Mdl.SrvInstantSpeed.InstantSpeeds.ToDictionary(
                                    speedItem => speedItem.Key,
                                    speedItem => (object)speedItem);
                    }
                    // Reached both after a successful computation and when the context was not the
                    // instant-speed subtype.
                    break;
                }

                case string id when id == TextLookup.jm(1470149739):
                {
                    // A context whose runtime type is not the lap-time graph subtype yields null
                    // for this identifier.
                    if (dataContext is LaptimeGraphDataContextPersistenceData laptimeGraphDataContext)
                    {
                        var dataSource = new LaptimeGraphDataSource();
                        dataSource.InitServices(
                            Mdl.SrvContextSelector,
                            Mdl.SrvTimes,
                            Mdl.SrvCarDriver,
                            Mdl.SrvEventSession,
                            Mdl.SrvCarSelection);

                        // Set before the args and the refresh so they are applied in report mode.
                        dataSource.ReportModeEnabled = true;

                        Enum? loadedTimeType = null;
                        // TimeType is tried first, so a name defined in both enums resolves as
                        // TimeType. Enum.TryParse also accepts any integer string, so a numeric
                        // value always lands here. If both parses fail, including on null,
                        // loadedTimeType stays null.
                        if (Enum.TryParse(laptimeGraphDataContext.SelectedTimeType, out TimeType timeType))
                        {
                            loadedTimeType = timeType;
                        }
                        else if (Enum.TryParse(laptimeGraphDataContext.SelectedTimeType, out SpeedType speedType))
                        {
                            // The parsed speed value is shifted by 1000 and kept typed as
                            // SpeedType. For example, an underlying value of 3 becomes 1003, even
                            // if no named member has that value.
                            loadedTimeType = (SpeedType)((int)speedType + 1000);
                        }

                        // The saved scale is chosen by axis type. RaceTime and TimeOfTheDay share
                        // the time scale, RaisingAverage and LapNumber each have their own, and
                        // any other axis uses the sorted scale.
                        double? rescaleValue;
                        if (laptimeGraphDataContext.SelectedXAxisType == AxisType.RaceTime
                            || laptimeGraphDataContext.SelectedXAxisType == AxisType.TimeOfTheDay)
                        {
                            rescaleValue = laptimeGraphDataContext.XLastScaleTime;
                        }
                        else if (laptimeGraphDataContext.SelectedXAxisType == AxisType.RaisingAverage)
                        {
                            rescaleValue = laptimeGraphDataContext.XLastScaleRaisingAverage;
                        }
                        else if (laptimeGraphDataContext.SelectedXAxisType == AxisType.LapNumber)
                        {
                            rescaleValue = laptimeGraphDataContext.XLastScale;
                        }
                        else
                        {
                            rescaleValue = laptimeGraphDataContext.XLastScaleSorted;
                        }

                        // The selected cars and drivers are turned into lists here, or passed as
                        // null when absent.
                        dataSource.SetDataSourceArgs(new LaptimeGraphDataSourceArgs(
                            laptimeGraphDataContext.SelectedXAxisType,
                            laptimeGraphDataContext.ShowGlobalCarSelection,
                            laptimeGraphDataContext.RangeManualEnabled,
                            laptimeGraphDataContext.ShowWatchedOnly,
                            laptimeGraphDataContext.DriversMode,
                            laptimeGraphDataContext.SelectedCars?.ToList(),
                            laptimeGraphDataContext.SelectedDrivers?.ToList(),
                            rescaleValue,
                            loadedTimeType,
                            laptimeGraphDataContext.StintNumbers));

                        // The refresh must run after SetDataSourceArgs so the series reflect the
                        // persisted settings; GetSeriesDatasource then reads the refreshed result.
                        dataSource.RefreshAllData();
                        data = dataSource.GetSeriesDatasource();
                    }
                    break;
                }

                case string id when id == TextLookup.jm(1470147479):
                {
                    // Like the other graph cases, a mismatched runtime type leaves data null.
                    if (dataContext is GapGraphDataContextPersistenceData gapGraphDataContext)
                    {
                        var dataSource = new GapGraphDataSource();
                        dataSource.InitServices(
                            Mdl.SrvContextSelector,
                            Mdl.SrvTimes,
                            Mdl.SrvCarDriver,
                            Mdl.SrvEventSession,
                            Mdl.SrvCarSelection,
                            Mdl.SrvCalcul,
                            Mdl.SrvClientConfig,
                            Mdl.SrvRaceParameters);

                        // Unlike the lap-time graph, a single saved scale is passed with no
                        // axis-based choice, along with the reference car and reference lap.
                        dataSource.SetDataSourceArgs(new GapGraphDataSourceArgs(
                            gapGraphDataContext.ShowGlobalCarSelection,
                            gapGraphDataContext.RangeManualEnabled,
                            gapGraphDataContext.ShowWatchedOnly,
                            gapGraphDataContext.SelectedCars?.ToList(),
                            gapGraphDataContext.XLastScale,
                            gapGraphDataContext.SelectedRefCar,
                            gapGraphDataContext.SelectedRefLaptime,
                            gapGraphDataContext.ShowExtrapolated,
                            gapGraphDataContext.ShowGhosts));

                        dataSource.RefreshAllData();
                        data = dataSource.GetSeriesDatasource();
                    }
                    break;
                }

                case string id when id == TextLookup.jm(1470147511):
                {
                    // The stint graph follows the same wire, set-args, refresh, read sequence as
                    // the other graphs, with six services.
                    if (dataContext is StintGraphDataContextPersistenceData stintGraphDataContext)
                    {
                        var dataSource = new StintGraphDataSource();
                        dataSource.InitServices(
                            Mdl.SrvContextSelector,
                            Mdl.SrvTimes,
                            Mdl.SrvCarDriver,
                            Mdl.SrvEventSession,
                            Mdl.SrvCarSelection,
                            Mdl.SrvCalcul);

                        dataSource.SetDataSourceArgs(new StintGraphDataSourceArgs(
                            stintGraphDataContext.ShowGlobalCarSelection,
                            stintGraphDataContext.RangeManualEnabled,
                            stintGraphDataContext.ShowWatchedOnly,
                            stintGraphDataContext.SelectedCars?.ToList(),
                            stintGraphDataContext.SelectedValueType,
                            stintGraphDataContext.XLastScale));

                        dataSource.RefreshAllData();
                        data = dataSource.GetSeriesDatasource();
                    }
                    break;
                }
            }

            // Nothing in the method awaits real asynchronous work, so it runs entirely on the
            // caller's thread. That is why the synchronization context captured in the branches
            // above is the caller's.
            return await Task.FromResult(data);
        }
        catch (Exception ex)
        {
            // The log line is built from the concrete type name, a looked-up text and the
            // exception message; the stack trace is not included.
            Logger.Warn($"{GetType().Name}{TextLookup.jm(1470147541)}{ex.Message}");
            // Failure and "no data" share the same null result, so callers cannot tell an
            // exception from an unrecognised context.
            return await Task.FromResult<object?>(null!);
        }
    }
}
