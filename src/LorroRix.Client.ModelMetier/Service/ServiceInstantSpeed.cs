/*
 * Computes per-lap instantaneous speed curves from stored GPS positions and merges them into the
 * bound InstantSpeeds collection. ComputeAllInstantSpeed calls ComputeInstantSpeed, which builds a
 * dictionary of series for each selected lap (speed, raw, DIS-based, power mode), then adds
 * gap-to-reference and per-car average curves, merges the dictionary into InstantSpeeds and prunes
 * laps without data. Each lap's speed comes from ComputeRawSpeedGpsBased. It turns positions into
 * track distances and speeds, corrects them against a DIS reference or a weighted GPS filter, then
 * smooths and resamples them every 5 m. Lap times come from a cache that OnMvpMsgreceived fills
 * from response messages.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using static LorroRix.ObjectData.WcfMessages.WcfMsgGetAllLapTimesByCarAndSession;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using LorroRix.ObjectData.DataStream;


namespace LorroRix.Client.ModelMetier.Service;

public partial class ServiceInstantSpeed : Service<LorroRixClientModel>, IServiceInstantSpeed
{

    #region Attributs

    /// <summary>
    /// Cache of lap-time results that arrive as messages. It is null until the first response, is
    /// cleared by ComputeInstantSpeed when clearCache is set, and is searched by GetLapTime and
    /// CalculTrackDistance. Both take the first entry with a matching CarId, so a later response
    /// for the same car is not used while an earlier one is still there.
    /// </summary>
    private List<Results> _allLapsTemp;
    private ObservableCollection<InstantSpeedItem> _instantSpeeds = new();
    /// <summary>
    /// Selected laps exposed to the view. In this code the per-car averaging reads it to decide
    /// which laps count, and ComputeAllInstantSpeed removes laps from it when they have no data.
    /// </summary>
    private ObservableCollection<SelectedInstantSpeedCarViewModel> _selectedInstantSpeedCars = new();

    #endregion

    #region ctor

    public ServiceInstantSpeed()
    {
        // Subscribing here routes lap-time responses to OnMvpMsgreceived, the only place in this
        // code that fills the lap cache.
        SubscribeMvpMsg(InstantSpeedMsg.LAP_GET_ALL_LAP_TIMES_BY_CAR_AND_SESSION_RESPONSE, MsgPriority.Normal);
    }

    #endregion

    #region Properties

    public ObservableCollection<InstantSpeedItem> InstantSpeeds => _instantSpeeds;

    public ObservableCollection<SelectedInstantSpeedCarViewModel> SelectedInstantSpeedCars => _selectedInstantSpeedCars;

    #endregion

    #region Public

    /// <summary>
    /// Only the lap-time response message is handled. Each Results payload is appended, so repeated
    /// requests for one car add several entries. A payload of another type is ignored, though the
    /// list is still created.
    /// </summary>
    public override void OnMvpMsgreceived(string message, object args)
    {
        try
        {
            if (message == InstantSpeedMsg.LAP_GET_ALL_LAP_TIMES_BY_CAR_AND_SESSION_RESPONSE)
            {
                if (_allLapsTemp == null)
                {
                    _allLapsTemp = new List<Results>();
                }

                if (args is Results laps)
                {
                    _allLapsTemp.Add(laps);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(GetType().Name + " - Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Check si il faut recalculer la vitesse (besoin des données du circuit)
    /// </summary>
    /// <returns>true si ok, false si il faut récupérer les données</returns>
    public bool CanComputeInstantSpeed(SelectedInstantSpeedCarViewModel carSessionLap)
    {
        try
        {
            if (carSessionLap == null)
            {
                return false;
            }

            // The lap's GPS info is requested before GpsInfoManager is read, because the manager
            // only holds data that has been asked for. A lap whose positions list is null or empty
            // cannot be computed, and any exception also yields false.
            Mdl.SrvGps.AskAllGpsInfos(new List<long>() { carSessionLap.LapTimeId }, true);
            GpsInfo gpsInfos = Mdl.GpsInfoManager.GetValue(carSessionLap.LapTimeId);

            if (gpsInfos == null || gpsInfos.Positions.IsNullOrEmpty())
            {
                //Cas rare, pas de data GPS
                return false;
            }

            return true;
        }
        catch (Exception ex)
        {
            Logger.Warn(GetType().Name + " - Error: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Sets each selected lap's IsVisible flag by whether its Name is in the given list, using
    /// exact, case-sensitive List.Contains matching. A null list throws inside the loop, and the
    /// exception is only logged.
    /// </summary>
    public void SetVisibleInstantSpeed(List<string> visible)
    {
        try
        {
            foreach (var ins in _selectedInstantSpeedCars)
            {
                ins.IsVisible = visible.Contains(ins.Name);
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(GetType().Name + " - Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Recomputes the given laps and merges the results into InstantSpeeds, reporting laps without
    /// data through errorMessage. errorMessage stays null when everything was found or nothing was
    /// computed. Nothing happens when carSessionLaps is null or no current track is set. With
    /// recomputeAll, items for laps no longer selected are dropped and new items are appended;
    /// otherwise new items are inserted in name order. Any exception is logged and also returned in
    /// errorMessage.
    /// </summary>
    public void ComputeAllInstantSpeed(IEnumerable<SelectedInstantSpeedCarViewModel> carSessionLaps, int filterLevel, InstantSpeedAlgorithm algo, InstantSpeedAggregation avgGrpCriteria, SelectedInstantSpeedCarViewModel selectedRefCar, bool recomputeAll, out string errorMessage, bool isCorrected = false)
    {
        errorMessage = null;

        try
        {
            if (carSessionLaps == null || Mdl.SrvCalculPosition.CurrentTrack == null)
            {
                return;
            }

            // Sorting by LapTimeId fixes the order in which laps are computed. When two laps share
            // a Name, the one with the lower LapTimeId wins, because InternalComputeInstantSpeed
            // keeps the first entry per name.
            var carLapsSort = carSessionLaps.OrderBy(car => car.LapTimeId).ToList();

            // Power mode curves are always computed here. The lap cache is cleared first, so lap
            // times are fetched again for this run.
            var add = this.ComputeInstantSpeed(carLapsSort, filterLevel, algo, avgGrpCriteria, selectedRefCar, isCorrected, true, true);
            // Iterating backwards keeps indices valid while removing items. An item stays only if
            // some selected lap has the same Name as its CarSessionLap, which covers every derived
            // series of that lap.
            if (recomputeAll && InstantSpeeds != null)
            {
                // Suppression de l'ancienne mesure de vitesse supprimée
                for (int i = InstantSpeeds.Count - 1; i >= 0; i--)
                {
                    InstantSpeedItem item = InstantSpeeds[i];
                    if (item != null)
                    {
                        if (!carLapsSort.Any(m => m.Name == item.CarSessionLap))
                        {
                            InstantSpeeds.Remove(item);
                        }
                    }
                }
            }

            // Only the first InstantSpeeds item whose CarSessionLap equals the reference lap's
            // name is removed. When the fresh results hold an item of that name with data, the
            // merge loop below adds it back at its name position or at the end, instead of
            // replacing it in place.
            if (selectedRefCar != null && InstantSpeeds != null)
            {
                InstantSpeedItem itemRm = InstantSpeeds?.FirstOrDefault(c => c.CarSessionLap == selectedRefCar.Name);
                if (itemRm != null)
                {
                    InstantSpeeds?.Remove(itemRm);
                }
            }

            // listWhite gathers the LapTimeIds of laps without data; once the merge is done they
            // are removed from both collections.
            var listWhite = new List<long>();
            var carIdToRemove = new List<long>();// Id voiture à supprimer, pour effacer les courbes moyennées
            var rmErrorMessage = string.Empty;
            // A lap counts as missing when no result uses its Name as key. This happens when its
            // car is unknown or when another lap with the same name was computed first.
            foreach (SelectedInstantSpeedCarViewModel lapTime in carLapsSort)
            {
                if (!add.Any(v => v.Key.Equals(lapTime.Name)))
                {
                    rmErrorMessage += Environment.NewLine + "Missing data for car: " + lapTime.Name;
                    listWhite.Add(lapTime.LapTimeId);
                }
            }

            // Items are merged in DataType order. An empty Speed series marks the lap as missing,
            // and an empty per-car average marks that car's averaged curve for removal. Other
            // empty series are skipped, so they never replace an existing item.
            foreach (var item in add.Values.OrderBy(a => a.DataType))
            {
                if (item.Data.IsNullOrEmpty())
                {
                    if (item.DataType == InstantSpeedDataType.Speed)
                    {
                        rmErrorMessage += Environment.NewLine + "Missing data for car: " + item.Name;
                        listWhite.Add(item.LaptimeId);
                        continue;
                    }

                    if (item.DataType == InstantSpeedDataType.AvgSpeedByCar)
                    {
                        carIdToRemove.Add(item.CarId);
                        continue;
                    }

                    continue;
                }


                // Matching is by Name, which differs per series because each derived series
                // prefixes the lap name. An existing item is replaced at its own index, so it
                // keeps its position in the bound list.
                var itemCar = InstantSpeeds.FirstOrDefault(d => d.Name.Equals(item.Name));
                if (itemCar != null)
                {
                    // Update
                    InstantSpeeds[InstantSpeeds.IndexOf(itemCar)] = item;
                }
                else
                {
                    var added = false;
                    // Ajout en ordre alphabétique
                    if (!recomputeAll)
                    {
                        // Inserts the item before the first item whose name sorts after it under
                        // string.CompareTo, or appends it if none does. Example: with items "A"
                        // and "C", "B" goes in at index 1. With recomputeAll this step is skipped
                        // and items are simply appended.
                        for (int i = 0; i < InstantSpeeds.Count; i++)
                        {
                            if (item.Name.CompareTo(InstantSpeeds[i].Name) < 0)
                            {
                                InstantSpeeds.Insert(i, item);
                                added = true;
                                break;
                            }
                        }
                    }

                    if (!added)
                    {
                        InstantSpeeds.Add(item);
                    }
                }
            }

            // Missing laps are removed from the selection, and every series tied to their
            // LapTimeId is removed from InstantSpeeds, so no partial data stays displayed for
            // them.
            if (rmErrorMessage.Length > 0)
            {
                errorMessage = "Missing data for : " + rmErrorMessage;
                //Mise à jour de la liste des car selctéionnés
                foreach (var item in SelectedInstantSpeedCars.Where(c => listWhite.Contains(c.LapTimeId)).ToList())
                {
                    SelectedInstantSpeedCars.Remove(item);
                }
                try
                {
                    for (int i = InstantSpeeds.Count - 1; i >= 0; i--)
                    {
                        if (listWhite.Contains(InstantSpeeds[i].LaptimeId))
                        {
                            InstantSpeeds.RemoveAt(i);
                        }
                    }
                }
                catch (Exception) { }
            }

            //Suppression des courbes moyennées, pour les voitures sans données
            try
            {
                // Averaged items are matched by CarId here because their LaptimeId holds the car
                // id, not a lap id.
                if (carIdToRemove.Count > 0)
                {
                    for (int i = InstantSpeeds.Count - 1; i >= 0; i--)
                    {
                        var item = InstantSpeeds[i];
                        if (item.DataType == InstantSpeedDataType.AvgSpeedByCar)
                        {
                            if (carIdToRemove.Contains(item.CarId))
                            {
                                InstantSpeeds.RemoveAt(i);
                            }
                        }
                    }
                }
            }
            catch (Exception) { }

        }
        catch (Exception ex)
        {
            // An exception from any step ends the merge at that point and becomes the error
            // message. This includes the NotSupportedException raised when two resampled curves
            // differ in length.
            errorMessage = GetType().Name + " - Error: " + ex.Message;
            Logger.Warn(errorMessage);
        }
    }

    /// <summary>
    /// Builds fresh series for the given laps without touching InstantSpeeds. For each lap it adds
    /// a speed item keyed by its Name, raw and DIS-based items keyed by prefix plus name, and, when
    /// calcPowerMode is set, a power mode item. It then adds gap curves against the reference lap
    /// and, with Car aggregation, one average per car. A current track is required, since its
    /// length is read without a null check.
    /// </summary>
    public Dictionary<string, InstantSpeedItem> ComputeInstantSpeed(IEnumerable<SelectedInstantSpeedCarViewModel> carSessionLaps, int filterLevel, InstantSpeedAlgorithm algo, InstantSpeedAggregation avgGrpCriteria, SelectedInstantSpeedCarViewModel selectedRefCar, bool isCorrected, bool calcPowerMode, bool clearCache)
    {
        var result = new Dictionary<string, InstantSpeedItem>();

        if (clearCache)
        {
            // Clearing the lap cache makes GetLapTime request lap times again for each car instead
            // of reusing earlier responses.
            _allLapsTemp?.Clear();
        }

        var carLapIds = carSessionLaps.Select(m => m.LapTimeId).ToList();
        // GPS data for all laps is requested in one call before the loop, because
        // ComputeRawSpeedGpsBased reads it from GpsInfoManager.
        Mdl.SrvGps.AskAllGpsInfos(carLapIds, true);

        var trackLength = Mdl.SrvCalculPosition.CurrentTrack.TrackLength;
        var laptimeTrack = Mdl.SrvCalculPosition.CurrentTrack.TrackLaptime;

        foreach (var item in carSessionLaps)
        {
            // The car may be null. InternalComputeInstantSpeed then adds nothing, and the helpers
            // that follow return early because their inputs stay null or they check the car.
            var car = Mdl.SrvCarDriver.CarMng.GetValue(item.CarId);
            InternalComputeInstantSpeed(item, trackLength, laptimeTrack, car, filterLevel, algo, ref result, out var spdDistLib, out var curve);
            CreateOrUpdateInstantSpeedRawSpeed(item, car, spdDistLib, curve, ref result);
            CreateOrUpdateInstantSpeedRawSpeedDist(item, car, spdDistLib, curve, ref result);

            if (calcPowerMode)
            {
                CreateOrUpdatePowerCurveSpeed(item, trackLength, spdDistLib, car, ref result);
            }
        }

        // Gaps need every lap's speed curve, so they are computed after the loop; averages follow,
        // over the same Speed items.
        CreateOrUpdateInstantSpeedDiff(selectedRefCar, ref result);

        if (avgGrpCriteria == InstantSpeedAggregation.Car)
        {
            CreateOrUpdateInstantSpeedGroup(ref result);
        }

        return result;
    }

    /// <summary>
    /// Exporte la vitesse en CSV
    /// </summary>
    /// <returns>le nombre de ficier exporté</returns>
    public int ExportAllSpeeds(IEnumerable<string> onlyVisible, string exportPath)
    {
        // Counts the files written. Only Speed items are exported: a null onlyVisible exports all
        // of them, an empty one exports none, and otherwise names must match exactly. An exception
        // stops the loop, and the count written so far is returned.
        var exported = 0;
        try
        {
            foreach (var item in InstantSpeeds.Where(i => i.DataType == InstantSpeedDataType.Speed).ToList())
            {
                if (onlyVisible == null || (!onlyVisible.IsNullOrEmpty() && onlyVisible.Any(o => o.Equals(item.Name))))
                {
                    // The file name is the item name with the "Speed - " and "VIT - " prefixes
                    // removed, plus .csv, inside exportPath. Items whose stripped names are equal
                    // write to the same path.
                    var file = Path.Combine(exportPath, item.Name.Replace("Speed - ", string.Empty).Replace("VIT - ", string.Empty) + ".csv");

                    this.ExportSpeeds(item.Data, file);

                    exported++;
                }

            }
        }
        catch (Exception ex)
        {
            Logger.Warn("ExportSpeeds " + ex.Message);
        }

        return exported;
    }

    #endregion

    #region Private

    /// <summary>
    /// Adds the Speed item for one lap and fills its curve and data from ComputeRawSpeedGpsBased.
    /// It returns false without computing when the car is null or an item with the lap's Name
    /// already exists, leaving both out values null. Otherwise it returns whether data was
    /// produced; a null Data stays in the dictionary for the caller to report as missing.
    /// </summary>
    private bool InternalComputeInstantSpeed(SelectedInstantSpeedCarViewModel item, double trackLength, double laptimeTrack, Car car, int filterLevel, InstantSpeedAlgorithm algo, ref Dictionary<string, InstantSpeedItem> result, out List<GpsFix> spdDistLib, out SpeedCurve curve)
    {
        spdDistLib = null;
        curve = null;

        var key = item.Name;

        if (!result.ContainsKey(key) && car != null)
        {
            // A locally defined colour for the car number takes priority over the car's own Color.
            // The display colour is then derived from it together with the car id and category.
            string carColor = Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber) ?? car.Color;

            result.Add(key,
                new InstantSpeedItem
                {
                    Name = key,
                    CarSessionLap = item.Name,
                    LaptimeId = item.LapTimeId,
                    DataType = InstantSpeedDataType.Speed,
                    CarColor = Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, carColor, car.Category),
                    CarId = item.CarId
                });
        }
        else
        {
            return false;
        }

        var instantData = result[key];

        //Note : il faut que le GpsInfoManager soit alimenter au préalable
        List<InstantSpeedValue> addRawSpeedsItem = ComputeRawSpeedGpsBased(item, trackLength, filterLevel, algo, out spdDistLib, out curve);
        instantData.SpeedCurve = curve;
        instantData.Data = addRawSpeedsItem;

        return addRawSpeedsItem != null;
    }

    /// <summary>
    /// Create or update the raw gps base speed
    /// </summary>
    /// <param name="carSessionLap"></param>
    /// <param name="car"></param>
    /// <param name="addRawSdt"></param>
    /// <param name="curve"></param>
    /// <param name="result"></param>
    private void CreateOrUpdateInstantSpeedRawSpeed(SelectedInstantSpeedCarViewModel carSessionLap, Car car, List<GpsFix> addRawSdt, SpeedCurve curve, ref Dictionary<string, InstantSpeedItem> result)
    {
        // The item is created only when the lap has kept GPS fixes and a curve with a raw series.
        // Data is rebuilt on each call as (distance, speed) pairs.
        if (car == null || carSessionLap == null || addRawSdt == null || curve == null)
        {
            return;
        }
        if (curve.SpeedRaw == null)
        {
            return;
        }

        var key = MessageSubtitle.InstantSpeed.RAW_SPEED + carSessionLap.Name;

        if (!result.ContainsKey(key))
        {
            string carColor = Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber) ?? car.Color;

            result.Add(key,
                new InstantSpeedItem
                {
                    Name = key,
                    CarSessionLap = carSessionLap.Name,
                    LaptimeId = carSessionLap.LapTimeId,
                    DataType = InstantSpeedDataType.RawSpeed,
                    CarColor = Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, carColor, car.Category),
                    CarId = carSessionLap.CarId
                });
        }

        // Updating data
        var instantData = result[key];
        // X and Y are read at the same index up to X's length, so the raw series needs at least as
        // many Y values as X values.
        var addData = new List<InstantSpeedValue>(curve.SpeedRaw.X.Length);
        for (int i = 0; i < curve.SpeedRaw.X.Length; i++)
        {
            var val = curve.SpeedRaw.Y[i];
            var dist = curve.SpeedRaw.X[i];
            addData.Add(new InstantSpeedValue() { Distance = dist, Value = val });
        }

        instantData.Data = addData;
    }

    /// <summary>
    /// Create or update the raw gps base speed
    /// </summary>
    /// <param name="carSessionLap"></param>
    /// <param name="car"></param>
    /// <param name="addRawSdt"></param>
    /// <param name="curve"></param>
    /// <param name="result"></param>
    private void CreateOrUpdateInstantSpeedRawSpeedDist(SelectedInstantSpeedCarViewModel carSessionLap, Car car, List<GpsFix> addRawSdt, SpeedCurve curve, ref Dictionary<string, InstantSpeedItem> result)
    {
        // RawSpeedDis is the DIS model, whose X holds rescaled DIS distances rather than GPS fix
        // distances. It is null when no DIS data is loaded, and then no DisSpeed item is created.
        if (car == null || carSessionLap == null || addRawSdt == null || curve == null)
        {
            return;
        }
        if (curve.RawSpeedDis == null)
        {
            return;
        }

        var key = MessageSubtitle.InstantSpeed.RAW_SPEED_DIST + carSessionLap.Name;

        if (!result.ContainsKey(key))
        {
            string carColor = Mdl.SrvCarDriver.GetCarLocalColor(car.CarNumber) ?? car.Color;

            result.Add(key,
                new InstantSpeedItem
                {
                    Name = key,
                    CarSessionLap = carSessionLap.Name,
                    LaptimeId = carSessionLap.LapTimeId,
                    DataType = InstantSpeedDataType.DisSpeed,
                    CarColor = Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, carColor, car.Category),
                    CarId = carSessionLap.CarId
                });
        }

        // Updating data
        var instantData = result[key];
        var addData = new List<InstantSpeedValue>(curve.RawSpeedDis.X.Length);
        for (int i = 0; i < curve.RawSpeedDis.X.Length; i++)
        {
            var val = curve.RawSpeedDis.Y[i];
            var dist = curve.RawSpeedDis.X[i];
            addData.Add(new InstantSpeedValue() { Distance = dist, Value = val });
        }

        instantData.Data = addData;
    }

    /// <summary>
    /// Unlike the other series, the power mode item takes the car's own Color without the local
    /// colour override. Its data is rebuilt from GetPowerCurveSpeed on each call, even when the
    /// lap's fixes are null, in which case only the standard mode points are produced.
    /// </summary>
    private void CreateOrUpdatePowerCurveSpeed(SelectedInstantSpeedCarViewModel carSessionLap, double trackLength, List<GpsFix> spdDistLib, Car car, ref Dictionary<string, InstantSpeedItem> result)
    {
        if (car != null && carSessionLap != null)
        {
            var key = MessageSubtitle.InstantSpeed.POWER_CURVE + carSessionLap.Name;

            if (!result.ContainsKey(key))
            {
                result.Add(key,
                    new InstantSpeedItem
                    {
                        Name = key,
                        CarSessionLap = carSessionLap.Name,
                        LaptimeId = carSessionLap.LapTimeId,
                        DataType = InstantSpeedDataType.Power,
                        CarColor = car.Color,
                    });
            }

            // Updating data
            var instantData = result[key];

            instantData.Data =
                GetPowerCurveSpeed(trackLength, spdDistLib, carSessionLap.CarId, carSessionLap.SessionId, carSessionLap.LapNumber);
        }
    }

    /// <summary>
    /// For each other lap's Speed item with data, adds or updates a Gap item keyed by SPEED_DIFF
    /// plus its name, holding the cumulative time difference to the reference lap. Nothing is
    /// produced when there is no reference lap or it has no entry in the results. Items sharing the
    /// reference's LaptimeId are skipped.
    /// </summary>
    private void CreateOrUpdateInstantSpeedDiff(SelectedInstantSpeedCarViewModel selectedRefCar, ref Dictionary<string, InstantSpeedItem> result)
    {
        if (selectedRefCar != null)
        {
            if (result.ContainsKey(selectedRefCar.Name))
            {
                var baseResult = result[selectedRefCar.Name];
                var allCarsExceptOnPit = result.Values.Where(d => d.DataType == InstantSpeedDataType.Speed).ToList();
                foreach (var instantSpeed in allCarsExceptOnPit)
                {
                    if (instantSpeed.LaptimeId == baseResult.LaptimeId || instantSpeed.Data == null)
                    {
                        continue;
                    }

                    // Create / Update
                    var key = MessageSubtitle.InstantSpeed.SPEED_DIFF + instantSpeed.Name;

                    if (!result.ContainsKey(key))
                    {
                        result.Add(key,
                            new InstantSpeedItem
                            {
                                Name = key,
                                CarSessionLap = instantSpeed.CarSessionLap,
                                LaptimeId = instantSpeed.LaptimeId,
                                DataType = InstantSpeedDataType.Gap,
                                CarColor = instantSpeed.CarColor,
                                CarId = instantSpeed.CarId
                            });
                    }

                    // Updating data
                    result[key].Data = GetDiffInstantSpeed(instantSpeed, baseResult);
                }
            }
        }
    }

    /// <summary>
    /// Averages, per car, the resampled speed curves of that car's laps that are still selected,
    /// and adds or updates one AvgSpeedByCar item keyed by SPEED_CANONICAL plus the car number. The
    /// first qualifying lap seeds the point list, and each later lap with the same point count is
    /// added point by point. Laps with a different count are logged and left out of the average.
    /// </summary>
    private void CreateOrUpdateInstantSpeedGroup(ref Dictionary<string, InstantSpeedItem> gpsData)
    {
        if (gpsData == null)
        {
            return;
        }

        try
        {
            var driverSpeeds = gpsData.Values
                .Where(x => x.DataType == InstantSpeedDataType.Speed).GroupBy(q => q.CarId);

            foreach (var drivers in driverSpeeds)
            {
                if (drivers.IsNullOrEmpty())
                {
                    continue;
                }

                var firstitem = drivers.FirstOrDefault(dr => dr.DataType == InstantSpeedDataType.Speed);

                if (firstitem == null)
                {
                    continue;
                }

                List<InstantSpeedValue> result = new List<InstantSpeedValue>();
                var i = 0;
                foreach (var dataVal in drivers)
                {
                    // A lap counts only when it has a complete resampled curve and a selected lap
                    // carries its name. Laps whose computation failed have no curve and are
                    // skipped.
                    if (dataVal.SpeedCurve?.SpeedReSampled != null && dataVal.SpeedCurve.SpeedReSampled.Y != null && dataVal.SpeedCurve.SpeedReSampled.X != null && SelectedInstantSpeedCars != null && SelectedInstantSpeedCars.Any(b => b.Name == dataVal.CarSessionLap))
                    {
                        if (i == 0)
                        {
                            for (int y = 0; y < dataVal.SpeedCurve.SpeedReSampled.Y.Length; y++)
                            {
                                var punctualDistance = dataVal.SpeedCurve.SpeedReSampled.X[y];
                                var punctualValue = dataVal.SpeedCurve.SpeedReSampled.Y[y];

                                result.Add(new InstantSpeedValue() { Distance = punctualDistance, Value = punctualValue });
                            }

                            i += 1;
                        }
                        else
                        {
                            // Point counts must match because values are added by index and share
                            // the first lap's distances.
                            if (result.Count != dataVal.SpeedCurve.SpeedReSampled.Y.Length)
                            {
                                Logger.Warn($"Averaging between drivers is not possible for {dataVal.CarSessionLap} : Number of point not consistent.");
                                continue;
                            }

                            for (int y = 0; y < dataVal.SpeedCurve.SpeedReSampled.Y.Length; y++)
                            {
                                var punctualValue = dataVal.SpeedCurve.SpeedReSampled.Y[y];

                                var dataResult = result[y];

                                // A zero in any lap sets the summed value to zero, and it stays
                                // zero for the remaining laps, so the point is later dropped from
                                // the average. Example: 150, 0 and 170 give 0, not 320.
                                if (punctualValue == 0 || dataResult.Value == 0)
                                {
                                    dataResult.Value = 0;
                                }
                                else
                                {
                                    dataResult.Value += punctualValue;
                                }

                                result[y] = dataResult;
                            }

                            i += 1;
                        }
                    }
                }

                if (i > 0)
                {
                    // The key uses the car number, or an empty string when CarManager does not
                    // know the car. The averaged item's LaptimeId holds the car id.
                    var carName = Mdl.CarManager.GetValue(drivers.Key)?.CarNumber ?? String.Empty;
                    var key = MessageSubtitle.InstantSpeed.SPEED_CANONICAL + carName;

                    if (!gpsData.ContainsKey(key))
                    {
                        gpsData.Add(key,
                            new InstantSpeedItem()
                            {
                                Name = key,
                                CarSessionLap = $"{firstitem.CarId}{MessageSubtitle.InstantSpeed.CANONICAL}",
                                LaptimeId = firstitem.CarId,
                                DataType = InstantSpeedDataType.AvgSpeedByCar,
                                CarColor = firstitem.CarColor,
                                CarId = firstitem.CarId
                            });
                    }

                    // Each positive sum is divided by i, the number of laps that contributed, and
                    // non-positive points are dropped. Example: 150 + 160 + 170 = 480 over 3 laps
                    // gives 160 at that distance.
                    List<InstantSpeedValue> averaged = new List<InstantSpeedValue>();
                    foreach (var avg in result)
                    {
                        if (avg.Value > 0)
                        {
                            averaged.Add(new InstantSpeedValue() { Distance = avg.Distance, Value = avg.Value / i });
                        }
                    }

                    result = averaged;

                    // Updating data
                    gpsData[key].Data = result;
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(GetType().Name + " - Error: " + ex.Message);
        }
    }

    /// <summary>
    /// Vitesse calculée à partir des temps entre chaque point GPS, pondérée puis filtrée
    /// </summary>
    private double[] ComputeGpsBasedSpeedFiltered(List<GpsFix> spdDistLib, double[] rawSpeeds, int roundingFrequency)
    {
        // The weights reduce the influence of fixes that span several GPS periods, and a first
        // weighted filter gives a reference. Fixes far from that reference get half weight and are
        // filtered again, and the result becomes the reference for the outlier pass over the raw
        // speeds. The order matters because RefineWeightedFilter changes the weights array in
        // place.
        double[] speeds = this.GetSpeedsWithWeights(spdDistLib, roundingFrequency, out var weights);
        double[] filtered = this.FilterWeighted(speeds, weights);
        double[] refined = this.RefineWeightedFilter(speeds, filtered, ref weights);

        return this.FilterSailMedian(rawSpeeds, refined, true);
    }

    /// <summary>
    /// Corrects raw GPS speeds against the DIS speeds mapped to the same fixes, using the same
    /// outlier pass as the GPS-based path.
    /// </summary>
    private double[] ApplyErrorCorrection(double[] rawSpeeds, double[] referenceSpeeds)
    {
        return this.FilterSailMedian(rawSpeeds, referenceSpeeds, true);
    }

    /// <summary>
    /// Vitesse issue du fichier DIS, ramenée sur chaque point GPS de la voiture
    /// </summary>
    private double[] ComputeDistanceBasedSpeed(double trackDistance, List<GpsFix> spdDistLib, out XYData speedModel)
    {
        double[] realDistances;
        double[] fixDistances;
        double[] disSpeeds;
        double[] result;
        int fixIndex;

        try
        {
            result = null;
            speedModel = null;

            // When no DIS data is loaded, result and speedModel stay null and null is returned.
            // The DisFile path then treats the lap as having no data.
            if (Mdl.SrvCalculPosition.DataManagerDis.IsLoaded)
            {
                double offset = Mdl.SrvCalculPosition.CurrentTrack.DisFileOffset;
                double kmlLength = Mdl.SrvCalculPosition.DataManagerKml.TrackLenght;

                realDistances = Mdl.SrvCalculPosition.DataManagerDis.GetRealDistance(offset);
                fixDistances = this.GetDistances(spdDistLib);
                // trackDistance comes from CalculTrackDistance, a lap time value (Laptime divided
                // by 1000, or the track's TrackLaptime), which GetSpeedBaseRaw spreads evenly over
                // the DIS samples. The speeds are derived from the distances before the loop below
                // rescales them.
                disSpeeds = this.GetSpeedBaseRaw(trackDistance, realDistances);

                // The result has one slot per kept GPS fix; a slot that is never reached keeps 0.
                result = new double[fixDistances != null ? fixDistances.Length : 0];

                if (realDistances.IsNullOrEmpty() || fixDistances.IsNullOrEmpty() || disSpeeds.IsNullOrEmpty())
                {
                    return result;
                }

                double lastDistance = realDistances[realDistances.Length - 1];
                // DIS distances are rescaled so the last one equals the KML track length, putting
                // both on one distance scale. Example: a last DIS distance of 5000 and a KML
                // length of 5100 give a scale of 1.02.
                double scale = kmlLength / lastDistance;

                fixIndex = 0;
                // A single pass over the DIS samples in order. When a sample reaches the current
                // fix's distance, its speed goes to that fix and the fix index advances, so each
                // fix takes the speed of the first DIS sample at or beyond it. Once the last fix
                // is reached the index stops, and later samples keep overwriting its slot. Both
                // distance lists are assumed to increase.
                for (int i = 0; i < realDistances.Length; i++)
                {
                    realDistances[i] = realDistances[i] * scale;

                    if (realDistances[i] >= fixDistances[fixIndex])
                    {
                        if (fixIndex < fixDistances.Length)
                        {
                            result[fixIndex] = disSpeeds[i];
                        }

                        if (fixIndex < fixDistances.Length - 1)
                        {
                            fixIndex++;
                        }
                    }
                }

                // speedModel pairs the rescaled distances with the DIS speeds and becomes the
                // curve's RawSpeedDis series.
                speedModel = new XYData(realDistances, disSpeeds);
            }

            return result;
        }
        catch (Exception ex)
        {
            // On error an empty array is returned, which the DisFile path treats like missing
            // data.
            Logger.Warn(GetType().Name + " - Error: " + ex.Message);
            speedModel = null;
            return new double[0];
        }
    }

    /// <summary>
    /// Each fix's Altitude holds the track distance set by GetSpeedsAlongTrack, so this returns
    /// per-fix distances. Null or empty input gives an empty array.
    /// </summary>
    private double[] GetDistances(List<GpsFix> spdDistLib)
    {
        double[] allDistances = new double[0];

        if (spdDistLib != null && spdDistLib.Count > 0)
        {
            allDistances = new double[spdDistLib.Count];

            // récupère la distance en mètre de chaque point
            for (int i = 0; i < spdDistLib.Count; i++)
            {
                double distance = spdDistLib[i].Altitude;
                allDistances[i] = distance;
            }
        }

        return allDistances;
    }

    /// <summary>
    /// Gives a speed between consecutive samples, treating them as evenly spaced in time, with step
    /// = trackDistance / n. Example: 3000 samples over 90 give a step of 0.03, so a gap of 1.5
    /// gives 1.5 / 0.03 = 50, times 3.6 = 180. Null input or a single sample returns null.
    /// </summary>
    private double[] GetSpeedBaseRaw(double trackDistance, double[] distances)
    {
        double[] speeds = null;

        if (distances != null && distances.Length > 1)
        {
            speeds = new double[distances.Length];
            double step = trackDistance / distances.Length;

            double firstSpeed = (distances[1] - distances[0]) / step;
            double lastSpeed = (distances[distances.Length - 1] - distances[distances.Length - 2]) / step;
            // The first sample has no predecessor, so it takes the mean of the first and last
            // gaps, which meet across the start/finish line.
            speeds[0] = (firstSpeed + lastSpeed) / 2 * 3.6;

            double previous = distances[0];
            for (int i = 1; i < distances.Length; i++)
            {
                double speed = (distances[i] - previous) / step;
                speeds[i] = speed * 3.6;
                previous = distances[i];
            }
        }

        return speeds;
    }

    private double[] GetSpeedsWithWeights(List<GpsFix> spdDistLib, int roundingFrequency, out double[] weights)
    {
        // Each fix's Timestamp holds its speed, and its Heading holds the time since the previous
        // recorded fix, as packed by GetSpeedsAlongTrack. period is the expected interval in ms
        // for the detected frequency, for example 200 at 5 Hz.
        double period = 1000d * (1d / roundingFrequency);
        double[] speeds = null;
        weights = null;

        if (spdDistLib != null && spdDistLib.Count > 0)
        {
            speeds = new double[spdDistLib.Count];
            weights = new double[spdDistLib.Count];

            for (int i = 0; i < spdDistLib.Count; i++)
            {
                GpsFix fix = spdDistLib[i];
                double speed = fix.Timestamp;
                double weight = 1;
                double ratio = fix.Heading / period;

                // Points GPS manquants : la vitesse couvre plusieurs périodes
                if (ratio > 1.5)
                {
                    // A gap over 1.5 periods means fixes were missed. The speed, computed as if
                    // one period had passed, is divided by the rounded number of periods, and the
                    // weight falls to match. Example: 600 ms at 5 Hz gives a ratio of 3, so the
                    // speed is divided by 3 and the weight is 1/3.
                    double missed = Math.Round(ratio);
                    speed /= missed;
                    weight = 1 / missed;
                }

                speeds[i] = speed;
                weights[i] = weight;
            }
        }

        return speeds;
    }

    /// <summary>
    /// Applies a centered FIR filter with fixed coefficients, weighted per point. Returns null when
    /// either input is null or the lengths differ.
    /// </summary>
    private double[] FilterWeighted(double[] speeds, double[] weights)
    {
        double[] result = null;

        if (speeds != null && weights != null && speeds.Length == weights.Length)
        {
            double[] coef = new double[] { 1, 1, 1, 2, 2, 3, 3, 4 };
            result = Filter.CenteredFirFilter(speeds, coef, weights);
        }

        return result;
    }

    /// <summary>
    /// Fixes whose speed is above 1.5 times or below half the first filtered value get their weight
    /// halved, for example 300 against 150, and the speeds are filtered again. The caller's weights
    /// array is changed; mismatched inputs give an empty array.
    /// </summary>
    private double[] RefineWeightedFilter(double[] speeds, double[] filtered, ref double[] weights)
    {
        double[] result = new double[0];

        if (speeds != null && weights != null && filtered != null && speeds.Length == weights.Length && speeds.Length == filtered.Length)
        {
            for (int i = 0; i < speeds.Length; i++)
            {
                double ratio = speeds[i] / filtered[i];

                if (ratio > 1.5 || ratio < 0.5)
                {
                    weights[i] = weights[i] * 0.5;
                }
            }

            double[] coef = new double[] { 1, 1, 1, 2, 2, 3, 3, 4 };
            result = Filter.CenteredFirFilter(speeds, coef, weights);
        }

        return result;
    }

    /// <summary>
    /// Walks the lap's GPS positions and keeps one lap from the start line. Fixes before the car is
    /// in the first half of the track are skipped. Once the car has passed halfway and crosses the
    /// line again, the rest is ignored. Each kept fix yields a track distance, a speed in km/h and
    /// a GpsFix packed as Altitude = distance, Speed = elapsed race time, Heading = time since the
    /// previous kept fix, Accuracy = cumulated distance and Timestamp = speed.
    /// </summary>
    private double[] GetSpeedsAlongTrack(IEnumerable<GpsLight> gpsData, double trackLength, double startTime, int rounding, out List<GpsFix> spdDistLib, out double[] distances)
    {
        spdDistLib = null;
        double[] speeds = new double[0];
        distances = null;

        if (gpsData != null)
        {
            var distanceList = new List<double>();
            var speedList = new List<double>();
            spdDistLib = new List<GpsFix>();

            bool started = false;
            bool halfPassed = false;
            bool lapEnded = false;
            double lastDistance = 0d;
            double lastReceiveTime = 0d;
            double cumulated = 0d;
            CoordonneeGps lastCoord = default(CoordonneeGps);
            double lapStartTime = double.NaN;

            foreach (GpsLight gps in gpsData)
            {
                if (gps == null)
                {
                    continue;
                }

                // Only coordinates of magnitude at least 1,000,000 are used; they are divided by
                // 1e6 before being placed on the track. Other positions are skipped.
                if (Math.Abs(gps.Latitude) >= 1000000 || Math.Abs(gps.Longitude) >= 1000000)
                {
                    var coord = new CoordonneeGps() { Longitude = gps.Longitude / 1e+06, Latitude = gps.Latitude / 1e+06 };
                    // lastDistance is passed as the search hint for placing the coordinate on the
                    // KML track. A NaN distance means the position could not be placed, and it is
                    // skipped.
                    double distance = Mdl.SrvCalculPosition.DataManagerKml.GetDistanceAt(coord, lastDistance);

                    if (double.IsNaN(distance))
                    {
                        continue;
                    }

                    if (distance < trackLength / 2)
                    {
                        started = true;
                    }

                    if (!started)
                    {
                        continue;
                    }

                    if (started && distance > trackLength / 2)
                    {
                        halfPassed = true;
                    }

                    // Retour sur la ligne : fin du tour
                    if (started & halfPassed && lastDistance > trackLength * 3 / 4 && distance < trackLength / 4)
                    {
                        // The lap ends when, after passing halfway, the distance drops from above
                        // three quarters to below one quarter of the track; every later position
                        // is then ignored.
                        lapEnded = true;
                    }

                    if (lapEnded)
                    {
                        continue;
                    }

                    // lapStartTime is the first kept fix's ReceiveTime minus the lap's start race
                    // time, so ReceiveTime - lapStartTime later gives a race time. Example: a
                    // start race time of 1000 and a first ReceiveTime of 5000 give 4000, and a fix
                    // at 5200 gets an elapsed value of 1200.
                    if (double.IsNaN(lapStartTime))
                    {
                        lapStartTime = gps.ReceiveTime - startTime;
                    }

                    double step = GeoHelper.HaversineDistance(coord, lastCoord);
                    // The first kept fix starts the cumulated distance at its track distance. Each
                    // later fix adds the Haversine step from the previous coordinate.
                    double cumulDistance = cumulated != 0 ? cumulated + step : distance;

                    if (lastDistance > 0)
                    {
                        // The step per fix times the frequency gives distance per second, and the
                        // factor 3.6 turns metres per second into km/h, assuming one period
                        // between fixes. Example: 10 m at 5 Hz gives 180. Zero steps are not
                        // recorded, and the first kept fix, with lastDistance 0, only seeds the
                        // state.
                        double speed = (cumulDistance - cumulated) * rounding * 3.6;
                        if (speed > 0)
                        {
                            double elapsed = gps.ReceiveTime - lapStartTime;
                            double deltaTime = gps.ReceiveTime - lastReceiveTime;

                            distanceList.Add(distance);
                            speedList.Add(speed);

                            spdDistLib.Add(new GpsFix() { Coordinate = coord, Altitude = distance, Speed = elapsed, Heading = deltaTime, Accuracy = cumulDistance, Timestamp = speed });
                            lastReceiveTime = gps.ReceiveTime;
                        }
                    }

                    // lastReceiveTime starts at the first kept fix, so the first recorded time
                    // delta is measured from it.
                    if (lastReceiveTime == 0)
                    {
                        lastReceiveTime = gps.ReceiveTime;
                    }

                    lastCoord = coord;
                    cumulated = cumulDistance;
                    lastDistance = distance;
                }
            }

            speeds = speedList.ToArray();
            distances = distanceList.ToArray();
        }

        return speeds;
    }

    /// <summary>
    /// Estimates the GPS rate from the mean gap between ReceiveTime values, read as milliseconds,
    /// and snaps it to the nearest of 1, 2, 5 or 10 Hz. Example: a mean gap of 300 ms gives
    /// ceil(3.33) = 4, and the nearest allowed value is 5. Null or empty data gives 5.
    /// </summary>
    private int GetRoundingFrequency(IEnumerable<GpsLight> gpsData)
    {
        int frequency = 5;
        int count = 0;

        if (gpsData != null && gpsData.Count() > 0)
        {
            double lastTime = 0d;
            double total = 0d;

            foreach (GpsLight gps in gpsData)
            {
                if (lastTime > 0)
                {
                    total += gps.ReceiveTime - lastTime;
                    count++;
                }

                lastTime = gps.ReceiveTime;
            }

            total /= 1000d;
            frequency = (int)Math.Ceiling(1d / (total / count));

            int[] allowed = new int[] { 1, 2, 5, 10 };
            int nearest = frequency;
            int minDiff = int.MaxValue;
            for (int i = 0; i < allowed.Length; i++)
            {
                int diff = Math.Abs(allowed[i] - frequency);
                if (diff < minDiff)
                {
                    minDiff = diff;
                    nearest = allowed[i];
                }
            }

            frequency = nearest;
        }

        return frequency;
    }

    /// <summary>
    /// Averages the offset between each fix's instant reference coordinate, divided by 1e6, and the
    /// session's live reference point. Fixes with a zero reference coordinate are skipped. The
    /// result is zero when no fix counts or the session point has a zero coordinate.
    /// </summary>
    private CoordonneeGps GetAverageRefOffset(IEnumerable<GpsLight> gpsData)
    {
        CoordonneeGps refPoint = this.GetSessionRefPoint();
        int count = 0;
        double latitudeSum = 0d;
        double longitudeSum = 0d;

        if (gpsData != null && refPoint.Latitude != 0 && refPoint.Longitude != 0)
        {
            foreach (GpsLight gps in gpsData)
            {
                if (gps != null && gps.InstantRefLongitude != 0 && gps.InstantRefLatitude != 0)
                {
                    longitudeSum += gps.InstantRefLongitude / 1e+06 - refPoint.Longitude;
                    latitudeSum += gps.InstantRefLatitude / 1e+06 - refPoint.Latitude;
                    count++;
                }
            }
        }

        CoordonneeGps result = default(CoordonneeGps);
        if (count > 0)
        {
            result.Latitude = latitudeSum / count;
            result.Longitude = longitudeSum / count;
        }
        else
        {
            result.Latitude = 0d;
            result.Longitude = 0d;
        }

        return result;
    }

    /// <summary>
    /// Reads the live reference point of the current session, or zero coordinates when the session
    /// is not found.
    /// </summary>
    private CoordonneeGps GetSessionRefPoint()
    {
        double longitude = 0d;
        double latitude = 0d;

        Session session = Mdl.SessionManager.GetValue(Mdl.SrvContextSelector.CurrentSessionId);
        if (session != null)
        {
            longitude = session.RefPointLongitudeLive;
            latitude = session.RefPointLatitudeLive;
        }

        return new CoordonneeGps() { Latitude = latitude, Longitude = longitude };
    }

    /// <summary>
    /// Runs the outlier pass repeatedly against the reference row1. Each of the 8 rounds replaces
    /// values of row that sit near a half-step multiple of the reference, then refilters the result
    /// with a kernel one coefficient shorter, from all 8 coefficients down to only the first. Both
    /// inputs are cloned, so this method does not change the caller's arrays. With applyMedian
    /// false a single pass is made.
    /// </summary>
    private double[] FilterSailMedian(double[] row, double[] row1, bool applyMedian)
    {
        double[] cloned = (double[])row.Clone();
        double[] cloned1 = (double[])row1.Clone();

        if (applyMedian)
        {
            double[] clone = new double[] { 1, 1, 1, 2, 2, 3, 3, 4 };

            for (int i = 0; i < 8; i++)
            {
                double[] toMedian = new double[clone.Length - i];

                for (int j = 0; j < toMedian.Length; j++)
                {
                    toMedian[j] = clone[j];
                }

                // Every round compares the original row against the latest filtered reference, so
                // a value is never corrected twice over; cloned only supplies the current value
                // that a candidate must beat.
                cloned = OutlierRemover(row, cloned, cloned1);
                cloned1 = Filter.CenteredFirFilter(cloned, toMedian, null);
            }
        }
        else
        {
            cloned = OutlierRemover(row, cloned, cloned1);
        }

        return cloned;
    }

    /// <summary>
    /// For each point, the ratio of original to reference is rounded to the nearest half, or, when
    /// below 1, its inverse is. The original divided by that factor replaces the current value if
    /// it lies closer to the reference. Example: original 300 with reference 150 gives factor 2 and
    /// candidate 150; original 100 with reference 200 gives factor 0.5 and candidate 200; a ratio
    /// of 1.2 rounds to factor 1.
    /// </summary>
    private double[] OutlierRemover(double[] origine, double[] medianRow, double[] medianRow1)
    {
        if (medianRow == null)
        {
            medianRow = origine;
        }

        double[] cloned = new double[origine.Length];

        for (int i = 0; i < origine.Length; i++)
        {
            double row = origine[i];
            double row1 = medianRow[i];
            double interpolated = medianRow1[i];


            double ret = row1;
            double ratio = row / interpolated;

            double factor = 1;

            if (ratio > 1)
            {
                factor = Math.Round(ratio * 2) / 2;
            }
            else
            {
                factor = 1 / ratio;
                factor = Math.Round(factor * 2) / 2;
                factor = 1 / factor;
            }

            // An original of 0 makes the inverse ratio infinite and the factor 1/∞ = 0, so the
            // factor is reset to 1 to avoid dividing by zero.
            if (factor == 0)
                factor = 1;

            double newWithFactor = row / factor;
            double distOrigin = Math.Abs(row1 - interpolated);

            double diffWithFactor = Math.Abs(newWithFactor - interpolated);

            if (diffWithFactor < distOrigin)
            {
                ret = newWithFactor;
            }

            cloned[i] = ret;
        }

        return cloned;
    }

    /// <summary>
    /// Returns null when there is no GPS, no lap time, a zero lap duration, or, for the DisFile
    /// algorithm, no DIS speeds.
    /// InternalComputeInstantSpeed then leaves Data null, which the caller reports as missing data.
    /// </summary>
    private List<InstantSpeedValue> ComputeRawSpeedGpsBased(SelectedInstantSpeedCarViewModel carSessionLap, double trackLength, int filterLevel, InstantSpeedAlgorithm algo, out List<GpsFix> spdDistLib, out SpeedCurve curve)
    {
        curve = null;
        spdDistLib = null;

        var gpsInfo = Mdl.GpsInfoManager.GetValue(carSessionLap.LapTimeId);
        if (gpsInfo == null || gpsInfo.Positions == null)
        {
            return null;
        }

        var gpsData = gpsInfo.Positions;
        var lapTime = this.GetLapTime(carSessionLap);
        if (lapTime == null)
        {
            return null;
        }

        // Détection de la fréquence de réception des données GPS de la voiture
        int rounding = this.GetRoundingFrequency(gpsData);

        // The lap time value returned here is the duration spread over the DIS samples. A value of
        // 0 means the lap or track could not be resolved.
        double trackDistance = CalculTrackDistance(carSessionLap.CarId, carSessionLap.SessionId, carSessionLap.LapTimeId, carSessionLap.LapNumber, lapTime);
        if (trackDistance == 0)
        {
            return null;
        }

        GetAverageRefOffset(gpsData);

        // Race time at the lap's start, used to turn each fix's receive time into an elapsed race
        // time.
        var time = lapTime.RaceTime - lapTime.Laptime;
        double[] rawSpeeds = this.GetSpeedsAlongTrack(gpsData, trackLength, time, rounding, out spdDistLib, out var distances);

        // DIS speeds are computed for every algorithm, because the curve keeps them as SpeedDis
        // and RawSpeedDis either way.
        double[] disSpeeds = this.ComputeDistanceBasedSpeed(trackDistance, spdDistLib, out var speedModel);

        double[] speed;

        if (algo == InstantSpeedAlgorithm.DisFile)
        {
            // No DIS speeds (reference not loaded, or its computation failed): the lap has no result.
            if (disSpeeds.IsNullOrEmpty())
            {
                return null;
            }

            speed = this.ApplyErrorCorrection(rawSpeeds, disSpeeds);
        }
        else
        {
            speed = this.ComputeGpsBasedSpeedFiltered(spdDistLib, rawSpeeds, rounding);
        }

        // Final smoothing uses coefficients generated from filterLevel.
        var filter = Filter.GenerateFilterCoef(filterLevel, 1);
        var speedFiltered = Filter.CenteredFirFilter(speed, filter, null);

        curve = new SpeedCurve();
        curve.LapNumber = carSessionLap.LapNumber;
        // All per-fix series share the distances of the kept fixes.
        curve.SpeedRaw = new XYData(distances, rawSpeeds);
        curve.SpeedDis = new XYData(distances, disSpeeds);
        curve.SpeedRawCorrected = new XYData(distances, speed);
        curve.SpeedFiltered = new XYData(distances, speedFiltered);
        curve.RawSpeedDis = speedModel;

        //Interpolation de la courbe de vitesse à 5m
        curve.SpeedReSampled = XYData.SampleLinear(curve.SpeedFiltered, 5, 5, trackLength - 5);

        // curve.Speed is read at the same index as spdDistLib to attach coordinates, so its point
        // count must not exceed the number of kept fixes.
        var result = new List<InstantSpeedValue>(curve.Speed.X.Length);
        for (int i = 0; i < curve.Speed.X.Length; i++)
        {
            var val = curve.Speed.Y[i];
            var dist = curve.Speed.X[i];
            var coord = spdDistLib[i].Coordinate;
            result.Add(new InstantSpeedValue() { Distance = dist, Value = val, CoordGps = coord });
        }

        return result;
    }

    /// <summary>
    /// Calculate track distance
    /// </summary>
    /// <returns>0 if lap is not valid</returns>
    private double CalculTrackDistance(long carId, long sessionId, long lapTimeId, int lapNumber, LapTime lapTime)
    {
        // Resolves the lap, then returns its time divided by 1000, adjusted for pit entries and
        // exits according to the car's pit layout.
        double ret = 0d;

        var car = Mdl.SrvCarDriver.CarMng.GetValue(carId);
        // Without a known car, the pit layout defaults to IN_PIT_FL_OUT.
        CarPitStopPosition pitPosition = CarPitStopPosition.IN_PIT_FL_OUT;
        if (car != null)
        {
            pitPosition = car.PitPosition;
        }

        // The lap comes from the given lapTime when its Id matches. Otherwise it is looked up by
        // car, session and lap number, and failing that, taken from the lap cache after lap times
        // are requested for the car.
        var lap = lapTime != null && lapTime.Id == lapTimeId ? lapTime : Mdl.SrvTimes.GetLapTimeByCarSessionAndLapNumber(carId, sessionId, lapNumber);
        if (lap == null)
        {
            Mdl.SrvTimes.AskAllLapTimesByCarAndSession(carId, sessionId, true);
            if (!_allLapsTemp.IsNullOrEmpty())
            {
                var lapCache = _allLapsTemp.FirstOrDefault(g => g.CarId == carId);
                if (lapCache?.LapTimes != null)
                {
                    lap = lapCache.LapTimes.FirstOrDefault(l => l.Id == lapTimeId);
                }
            }
        }

        if (lap != null)
        {
            // In/out information for this lap; only the value of the first entry is used.
            var inOuts = this.Mdl.SrvTimes.GetInOutInfosLapByLap(carId, sessionId, lapNumber, true, false, false)?.FirstOrDefault().Value;

            LorroRix.ObjectData.Track track = Mdl.SrvCalculPosition.CurrentTrack;

            double time = lap.Laptime;

            if (time > 0 && track != null)
            {
                bool standard = true;

                var hasEnterPit = false;
                var hasExitPit = false;

                if (inOuts != null)
                {
                    // The lap counts as standard when no in/out information is found or neither a
                    // pit entry nor a pit exit time is recorded.
                    standard = !(inOuts.PitInRacetime != null || inOuts.PitOutRacetime != null);
                    hasEnterPit = inOuts.PitInRacetime != null;
                    hasExitPit = inOuts.PitOutRacetime != null;
                }

                var pitTime = inOuts?.PitTime ?? default;

                // Example: a lap time of 95000 gives 95.
                if (standard)
                {
                    ret = time / 1000;
                }
                else if (hasEnterPit && hasExitPit)
                {
                    // With both an entry and an exit in the lap, every layout subtracts the pit
                    // time. Example: 120000 with a pit time of 25000 gives 95.
                    switch (pitPosition)
                    {
                        case CarPitStopPosition.FL_IN_PIT_OUT:
                            ret = (time - pitTime) / 1000;
                            break;

                        case CarPitStopPosition.IN_FL_PIT_OUT:
                            ret = (time - pitTime) / 1000;
                            break;

                        case CarPitStopPosition.IN_PIT_FL_OUT:
                        default:
                            ret = (time - pitTime) / 1000;
                            break;
                    }
                }
                else if (hasExitPit)
                {
                    // With only an exit, IN_FL_PIT_OUT after lap 1 keeps the full time, and every
                    // other case subtracts the pit time.
                    switch (pitPosition)
                    {
                        case CarPitStopPosition.FL_IN_PIT_OUT:
                            if (lapNumber > 1)
                            {
                                ret = (time - pitTime) / 1000;
                            }
                            else
                            {
                                ret = (time - pitTime) / 1000;
                            }
                            break;

                        case CarPitStopPosition.IN_FL_PIT_OUT:
                            if (lapNumber > 1)
                            {
                                ret = time / 1000d;
                            }
                            else
                            {
                                ret = (time - pitTime) / 1000;
                            }
                            break;

                        case CarPitStopPosition.IN_PIT_FL_OUT:
                        default:
                            ret = (time - pitTime) / 1000;
                            break;
                    }
                }
                else if (hasEnterPit)
                {
                    switch (pitPosition)
                    {
                        case CarPitStopPosition.FL_IN_PIT_OUT:
                            ret = (time - pitTime) / 1000;
                            break;

                        case CarPitStopPosition.IN_FL_PIT_OUT:
                            // For IN_FL_PIT_OUT with only an entry, the next lap's pit time is
                            // subtracted, then track.TimeOutPitlane. Without information for the
                            // next lap, the track's reference lap time is used.
                            var afterInOut = this.Mdl.SrvTimes.GetInOutInfosLapByLap(carId, sessionId, lapNumber + 1, true, false, false)?.FirstOrDefault().Value;

                            if (afterInOut != null)
                            {
                                var next = afterInOut.PitTime ?? 0;
                                ret = ((time - next) / 1000) - track.TimeOutPitlane;
                            }
                            else
                            {
                                ret = track.TrackLaptime;
                            }
                            break;

                        case CarPitStopPosition.IN_PIT_FL_OUT:
                        default:
                            ret = time / 1000;
                            break;
                    }
                }
                else
                {
                    ret = track.TrackLaptime;
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Builds the cumulative time gap of lap a against reference b over their resampled curves,
    /// taken as 5 m apart. For each point the time to cover 5 m is 5 × 3.6 / speed. Example: 180
    /// km/h takes 0.1 s and 144 km/h takes 0.125 s, so a point where a runs 144 and b runs 180 adds
    /// 0.025.
    /// </summary>
    private List<InstantSpeedValue> GetDiffInstantSpeed(InstantSpeedItem a, InstantSpeedItem b)
    {
        int i;

        var aData = a.SpeedCurve.SpeedReSampled;
        var bData = b.SpeedCurve.SpeedReSampled;

        // This exception propagates out of ComputeInstantSpeed and ends up in
        // ComputeAllInstantSpeed's error message.
        if (bData.Y.Count() != aData.Y.Count())
        {
            throw new NotSupportedException("b and a don't have the same intervals");
        }

        List<InstantSpeedValue> holder = new List<InstantSpeedValue>();

        var length = bData.Y.Count();
        double cummulated = 0;
        for (i = 0; i < length; i++)
        {
            var valueA = aData.Y[i];
            var valueB = bData.Y[i];

            // Points where either speed is not positive are skipped, so the gap does not change
            // there and no point is emitted.
            if (valueA > 0 && valueB > 0)
            {
                var spd1ms = 1 / (valueA / 3.6 / 5);
                var spd2ms = 1 / (valueB / 3.6 / 5);

                double diff = spd1ms - spd2ms;
                cummulated += diff;

                holder.Add(new InstantSpeedValue { Value = cummulated, Distance = bData.X[i] });
            }
        }

        List<InstantSpeedValue> result = new List<InstantSpeedValue>(holder.Count);

        for (int index = 0; index < holder.Count; index++)
        {
            result.Add(new InstantSpeedValue { Value = holder[index].Value, Distance = holder[index].Distance });
        }

        return result;
    }

    private List<InstantSpeedValue> GetPowerCurveSpeed(double trackLength, List<GpsFix> spdDist, long carId, long sessionId, int lapNumber)
    {
        var ret = new List<InstantSpeedValue>();

        var dataStreamConfig = Mdl.SrvDataStream.CurrentDeserializedDataStreamConfig;

        int PowerModeStandard = 0;

        // PowerModeStandard is 0 unless the current data stream config is an AlKamelV2Config.
        if (dataStreamConfig != null && dataStreamConfig is AlKamelV2Config)
        {
            PowerModeStandard = (dataStreamConfig as AlKamelV2Config).PowerModeStandard;
        }

        var inOuts = Mdl.SrvTimes.GetAllInOutTimesByCarAndSession(carId, sessionId, false)?.Where(t => t != null);

        // Without in/out times, the curve is a flat line at the standard mode from 0 to
        // trackLength.
        if (inOuts.IsNullOrEmpty())
        {
            ret.Add(new InstantSpeedValue { Distance = 0, Value = PowerModeStandard });
            ret.Add(new InstantSpeedValue { Distance = trackLength, Value = PowerModeStandard });

            return ret;
        }

        // Fixes are sorted by track distance, farthest first, so the scan below finds the farthest
        // fix whose elapsed race time (stored in Speed) is before the event.
        var spdOrdered = (spdDist ?? new List<GpsFix>()).OrderByDescending(a => a.Altitude).ToList();

        TimeType lastInout = TimeType.Not_Defined;
        double lastTimeType = PowerModeStandard;

        bool start = true;

        // The loop stops at the first entry past this lap, so entries are assumed ordered by lap.
        // Entries of earlier laps still update lastTimeType, so the lap starts with the mode that
        // was in force at their end, and only a change of TimeType produces points.
        foreach (var entry in inOuts)
        {
            if (entry.LapNumber > lapNumber)
            {
                break;
            }

            //Dès ce n'est pas la même ligne que la dernière on procède comme suit pour récupérer la position de la voiture
            if (lastInout != entry.TimeType)
            {
                if (entry.LapNumber == lapNumber)
                {
                    double lastDist = 0;
                    double nextDist = 0;
                    CoordonneeGps lastCoord = default(CoordonneeGps);
                    CoordonneeGps nextCoord = default(CoordonneeGps);

                    for (int i = 0; i < spdOrdered.Count; i++)
                    {
                        // lastDist is the farthest fix reached before the event. nextDist is the
                        // fix after it in descending order, which is the next fix nearer the
                        // start; it stays 0 when lastDist is the last one.
                        if (spdOrdered[i].Speed < entry.RaceTime)
                        {
                            lastDist = spdOrdered[i].Altitude;
                            lastCoord = spdOrdered[i].Coordinate;

                            if (i >= spdOrdered.Count - 1)
                            {
                                break;
                            }

                            nextDist = spdOrdered[i + 1].Altitude;
                            nextCoord = spdOrdered[i + 1].Coordinate;
                            break;
                        }
                    }

                    if (spdOrdered.Count > 0)
                    {
                        // The first point, at distance 0, carries the mode in force before the
                        // lap. The previous mode is then held up to nextDist, and the new
                        // InOut_Time value starts at lastDist, giving a step curve.
                        if (start && lastTimeType > 0)
                        {
                            ret.Add(new InstantSpeedValue { Distance = 0, Value = lastTimeType });
                        }

                        if (lastTimeType > 0 && nextDist > 0)
                        {
                            ret.Add(new InstantSpeedValue { Distance = nextDist, Value = lastTimeType, CoordGps = nextCoord });
                        }

                        ret.Add(new InstantSpeedValue { Distance = lastDist, Value = entry.InOut_Time, CoordGps = lastCoord });

                        start = false;
                    }
                }

                lastInout = entry.TimeType;
                lastTimeType = entry.InOut_Time;
            }
        }

        // When no entry falls on this lap, the curve starts at 0 with the last known mode. A
        // positive mode is extended to trackLength.
        if (ret.Count == 0)
        {
            ret.Add(new InstantSpeedValue { Distance = 0, Value = lastTimeType });
        }

        if ((ret.Count > 0 && lastTimeType > 0))
        {
            ret.Add(new InstantSpeedValue { Distance = trackLength, Value = lastTimeType });
        }

        return ret;
    }

    /// <summary>
    /// Looks up the lap in the cache by car and lap id. If the car has no cache entry, lap times
    /// are requested and the cache is searched again; that second lookup only finds data if the
    /// response has arrived by then. Returns null when the lap id is not in the cached results.
    /// </summary>
    private LapTime GetLapTime(SelectedInstantSpeedCarViewModel carSessionLap)
    {
        LapTime lapTime = null;
        if (carSessionLap != null)
        {
            // On cherche en cache
            var lapCache = this._allLapsTemp?.FirstOrDefault(g => g.CarId == carSessionLap.CarId);
            if (lapCache == null)
            {
                this.Mdl.SrvTimes.AskAllLapTimesByCarAndSession(carSessionLap.CarId, carSessionLap.SessionId, true);
                lapCache = this._allLapsTemp?.FirstOrDefault(g => g.CarId == carSessionLap.CarId);
            }

            if (lapCache?.LapTimes != null)
            {
                lapTime = lapCache.LapTimes.FirstOrDefault(l => l.Id == carSessionLap.LapTimeId);
            }
        }

        return lapTime;
    }

    #endregion
}
