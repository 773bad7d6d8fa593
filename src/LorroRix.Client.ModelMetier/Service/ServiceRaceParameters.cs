using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.StaticData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service;

/// <summary>
/// Gère les paramètres de calcul des stratégies : temps de stand, temps de piste, temps au tour de référence, durée d'un relais pilote...
/// Le catalogage est hierarchique : paramètres de la voiture -> paramètres du challenge 
/// </summary>
public class ServiceRaceParameters : Service<LorroRixClientModel>, IServiceRaceParameters
{

    /// <summary>
    /// Maps a negative ghost id to its real car id and ghost name.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<long, Tuple<long,string>> _ghostIdsByCar = new();

    /// <summary>
    /// Maps a ghost id to the raw offset read from the car and driver service, without the
    /// drive-through time.
    /// </summary>
    private readonly System.Collections.Concurrent.ConcurrentDictionary<long, double> _ghostTimeOffsets = new();

    // Cache du dernier LapTime + GpsInfo par voiture réelle.
    // On stocke le tuple (lapTime, gpsInfo) pour pouvoir estimer la position ghost sans
    // dépendre de l'écran GPS en cours.
    private readonly System.Collections.Concurrent.ConcurrentDictionary<long, (LorroRix.ObjectData.LapTime LapTime, LorroRix.ObjectData.GpsInfo GpsInfo)> _lastLapTimeGpsInfo = new();

    // Drive-through lost time, caché par event. NaN = pas encore chargé.
    private double _driveThroughLostTime = double.NaN;

    /// <summary>
    /// Initalise les abonnements aux messages MVP.
    /// </summary>
    public ServiceRaceParameters() : base()
    {
        // Les abonnements sont faits avec la plus basse priorité
        // pour que les autres services et vues puissent se mettre à jour avant.
        SubscribeMvpMsg(MvpMsg.SESSION_SELECTED_CHANGED, MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.CAR_DATA_DELETED   , MsgPriority.After);

        SubscribeMvpMsg(MvpMsg.DRIVER_DATA_ADDED  , MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.DRIVER_DATA_DELETED, MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.DRIVER_DATA_UPDATED, MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.CAR_DATA_UPDATED   , MsgPriority.After);

        SubscribeMvpMsg(MvpMsg.EVENT_SELECTED_CHANGED  , MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.TRACK_DATA_UPDATED , MsgPriority.After);

        SubscribeMvpMsg(MvpMsg.LAP_TIME_DATA_ADDED         , MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.GPS_POSITION_LIST           , MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.LAP_TIME_DATA_UPDATED       , MsgPriority.After);
        SubscribeMvpMsg(MvpMsg.SET_LAPTIMES_CMDLSHALLOW_RSP, MsgPriority.After);
    }

    /// <summary>
    /// Gère la réception d'un message MVP.
    /// </summary>
    /// <param name="message">Le message MVP reçu.</param>
    /// <param name="args">Données du message</param>
    public override void OnMvpMsgreceived(string message, object args)
    {
        // Exceptions are logged as warnings and never leave the handler, so one failing message
        // does not affect later ones.
        try
        {
            switch (message)
            {
                case MvpMsg.SESSION_SELECTED_CHANGED:
                    // On invalide le cache des ghost id et le cache des LapTime + GpsInfo.
                    ClearGhostIdsByCar();
                    ClearLapTimeGpsInfo();
                    break;

                // Deleting a car drops the lap and GPS cache but keeps the ghost ids.
                case MvpMsg.CAR_DATA_DELETED:
                    ClearLapTimeGpsInfo();
                    break;

                case MvpMsg.DRIVER_DATA_ADDED:
                case MvpMsg.DRIVER_DATA_DELETED:
                case MvpMsg.DRIVER_DATA_UPDATED:
                // Clearing restarts ghost numbering at -1, so a ghost id held by a caller from
                // before may now map to a different (car, name) pair or to nothing.
                case MvpMsg.CAR_DATA_UPDATED:
                    // On invalide le cache des ghost id et on repart à zero.
                    ClearGhostIdsByCar();
                    break;

                case MvpMsg.EVENT_SELECTED_CHANGED:
                case MvpMsg.TRACK_DATA_UPDATED:
                    // Force le rechargement du drive-through
                    _driveThroughLostTime = double.NaN;
                    break;

                case MvpMsg.LAP_TIME_DATA_ADDED:
                case MvpMsg.LAP_TIME_DATA_UPDATED:
                    // Any lap time change rebuilds the cache for every selected car of the current
                    // event.
                    InitLastLapTimeGpsInfo();
                    break;

                case MvpMsg.GPS_POSITION_LIST:
                    // Only the cars that own the incoming positions and are selected are
                    // refreshed, each once thanks to Distinct, instead of rebuilding the whole
                    // cache.
                    if (args is IEnumerable<LorroRix.ObjectData.GpsInfo> gpsInfos)
                    {
                        var selectedCarIds = ComputeCarIdFromCarSelection();
                        var carIds = gpsInfos.Select(ComputeLastLapTime)
                            .Where(x => x != null)
                            .Select(x => x.CarId)
                            .Distinct()
                            .Where(carId => selectedCarIds.Contains(carId))
                            .ToList();
                        foreach (var carId in carIds)
                            TryRefreshLastLapTimeGpsInfo(carId);
                    }
                    break;

                case MvpMsg.SET_LAPTIMES_CMDLSHALLOW_RSP:
                    // Le shallow-load des LapTimes peut ramener des LapTime des voitures sélectionnées :
                    // on rafraichit le cache pour chacune d'elles.
                    if (args is WcfMsgSetLapTimes.Results results && !results.LapTimes.IsNullOrEmpty())
                    {
                        var selectedCarIds = ComputeCarIdFromCarSelection();
                        var carIds = results.LapTimes.Where(lt => lt != null)
                            .Select(lt => lt.CarId)
                            .Distinct()
                            .Intersect(selectedCarIds);
                        foreach (var carId in carIds)
                            TryRefreshLastLapTimeGpsInfo(carId);
                    }
                    break;
            }
        }
        catch (Exception ex)
        {
            Logger.Warn(ex.Message);
        }
    }

    /// <summary>
    /// Renvoi le déphasage du circuit pour chasser le fantome ghostId.
    /// Lit le ghostTimeOffet correspondant à la session en cours de la voiture chassée.
    /// Mémorise (ghostId, ghostCarId, ghostName) + offset pour accelere les appels suivants.
    /// </summary>
    /// <param name="ghostId">Id du fantôme</param>
    /// <returns>Le déphasage du fantôme.</returns>
    public double GetGhostTimeOffset(long ghostId)
    {
        // Ghost id 0 means no ghost; it returns 0 without loading the drive-through time.
        if (ghostId == 0)
            return 0;

        try
        {
            // Init drive-through si pas encore fait
            if (double.IsNaN(_driveThroughLostTime))
            {
                var track = Mdl.SrvTrack.GetEventTrack(Mdl.SrvContextSelector.CurrentEventId);
                _driveThroughLostTime = track?.DriveThroughLostTime ?? 0;
            }

            lock (_ghostTimeOffsets)
            {
                if (!_ghostTimeOffsets.TryGetValue(ghostId, out double rawOffset))
                {
                    long   realCarId  = 0;
                    string ghostName  = string.Empty;

                    lock (_ghostIdsByCar)
                        if (_ghostIdsByCar.TryGetValue(ghostId, out var tup))
                        {
                            realCarId = tup.Item1;
                            ghostName = tup.Item2;
                        }
                        else
                            return 0;

                    rawOffset = Mdl.SrvCarDriver.GetGhostOffset(realCarId, ghostName);
                    _ghostTimeOffsets[ghostId] = rawOffset;
                }
                // The drive-through time is added on every read and not stored in
                // _ghostTimeOffsets, so resetting it to NaN takes effect without dropping the
                // cached raw offsets.
                return rawOffset + _driveThroughLostTime;
            }
        }
        catch (Exception ex)
        {
            Logger.Warn($"{GetType().Name}.{nameof(GetGhostTimeOffset)} : {ex.Message}");
            return 0;
        }
    }

    /// <summary>
    /// Retourne tous les ghostCarId associés à une voiture réelle.
    /// </summary>
    /// <param name="carId">Identifiant de la voiture réelle.</param>
    /// <returns>Liste des ghostCarId.</returns>
    public IEnumerable<long> GetAllGhostIdsByCar(long carId)
    {
        var results = new List<long>();

        lock (_ghostIdsByCar)
            foreach (var kv in _ghostIdsByCar)
                if (kv.Value.Item1 == carId)
                    results.Add(kv.Key);

        // A copy is returned so callers can iterate without holding the lock.
        return results;
    }

    /// <summary>
    /// Retourne (en le creant si possible) le GhostId associé à la voiture réelle.
    /// </summary>
    /// <param name="realCarId">Voiture réelle associée au fantome.</param>
    /// <param name="ghostName">Name du ghost.</param>
    /// <returns>Le GhostId de la voiture.</returns>
    public long GetGhostIdFromRealCarId(long realCarId, string ghostName)
    {
        // A non-positive id is returned as is, so passing an existing ghost id gives it back
        // unchanged.
        if (realCarId <= 0)
            return realCarId;

        lock (_ghostIdsByCar)
        {
            // A (real car, ghost name) pair maps to one ghost id. Names are compared with ==,
            // which is case-sensitive.
            foreach(var kv in _ghostIdsByCar)
                if (kv.Value.Item1 == realCarId && kv.Value.Item2 == ghostName) // Voiture réelle + nom du ghost : ghostId est unique
                    return kv.Key;

            // Ghost ids are negative so they never collide with real car ids: with two entries the
            // next id is -3. Entries are only ever removed all at once, so Count + 1 stays unique
            // until the next clear, after which numbering restarts at -1.
            var ghostCarId = -1L * (_ghostIdsByCar.Count + 1);
            _ghostIdsByCar[ghostCarId] = Tuple.Create(realCarId, ghostName);

            return ghostCarId;
        }
    }

    /// <summary>
    /// Retourne l'id de la voiture réelle à partir du ghostId
    /// </summary>
    /// <param name="ghostCarId">GhostId à chasser.</param>
    /// <returns>L'id de la voiture réelle associée au fantôme.</returns>
    public long GetRealCarIdFromGhostId(long ghostCarId)
    {
        // Non-negative ids are real cars and are returned unchanged.
        if (ghostCarId >= 0)
            return ghostCarId;

        lock (_ghostIdsByCar)
        {
            if(_ghostIdsByCar.TryGetValue(ghostCarId, out var res))
                return res.Item1;
        }

        // An unknown negative id gives 0, which callers treat as no car.
        return 0;
    }



    /// <summary>
    /// Retourne la position GPS du fantôme chassé, obtenue par interpolation
    /// temporelle sur le dernier LapTime connu de la voiture réelle.
    /// </summary>
    /// <param name="ghostId">GhostCarId du fantôme (&lt; 0).</param>
    /// <param name="realCarPosition">
    /// Position GPS courante de la voiture réelle, si disponible. Sert d'ancre dans la
    /// polyline du tour (toutes les positions du tour vivent dans le même repère) pour
    /// estimer le décalage de l'offset à appliquer.
    /// </param>
    /// <returns>
    /// La position GPS du fantôme, ou <c>null</c> si :
    /// - ghostId &gt;= 0 ou realCarPosition n'est pas fournie
    /// - l'offset du fantôme n'est pas positif
    /// - le cache LastLapTimeGpsInfo ne contient pas de LapTime+GpsInfo pour la voiture
    /// - aucun temps au tour courant n'est disponible pour la voiture
    /// </returns>
    public CoordonneeGps? GetGhostGpsPosition(long ghostId, CoordonneeGps? realCarPosition)
    {
        if (ghostId >= 0 || realCarPosition == null)
            return null;

        try
        {
            double ghostTimeOffset = GetGhostTimeOffset(ghostId);
            // Zero covers an unknown ghost, a failed lookup and ghostId 0 alike, so all of them
            // give no position.
            if (ghostTimeOffset <= 0)
                return null;

            long realCarId = GetRealCarIdFromGhostId(ghostId);
            if (realCarId <= 0)
                return null;

            (LorroRix.ObjectData.LapTime LapTime, LorroRix.ObjectData.GpsInfo GpsInfo) lastLapTimeGpsInfo = (null, null);
            lock (_lastLapTimeGpsInfo)
                _lastLapTimeGpsInfo.TryGetValue(realCarId, out lastLapTimeGpsInfo);

            var (lapTime, gpsInfo) = lastLapTimeGpsInfo;

            // A positive lap time is required because it is the numerator of the pace ratio below.
            if (lapTime == null || lapTime.Laptime <= 0 || gpsInfo == null
                || gpsInfo.Positions.IsNullOrEmpty())
                return null;

            // On projette la position réelle sur le LapTime de référence.
            // vmProjectedOnRef.ReceiveTime = temps de la position réelle dans le repère de la ref.
            const long ghostScale = 1000000;
            // Cached positions are stored as degrees times 1,000,000, so the real position is
            // scaled to match: 47.5° becomes 47,500,000.
            double refLat = realCarPosition.Value.Latitude  * ghostScale;
            double refLon = realCarPosition.Value.Longitude * ghostScale;

            // The nearest point is chosen by Manhattan distance in scaled units. Positions were
            // checked non-empty above, so a point is always found.
            var vmProjectedOnRef = gpsInfo.Positions
                .OrderBy(g => (Math.Abs(g.Latitude - refLat) + Math.Abs(g.Longitude - refLon)))
                .FirstOrDefault();

            // Référence laptime pour le ratio d'estimation du lag en ReceiveTime.
            // On utilise le ratio live : MovingAverageLaptime → AverageLaptime.
            var laptimeResult = Mdl.SrvCalcul.CalculResultByCarManager.GetCalculationResult(realCarId)?.LaptimeResult;
            double? runningLaptime = laptimeResult?.MovingAverageLaptime;
            // The moving average is preferred, and the overall average is used only when the
            // moving average is missing or not positive.
            if (runningLaptime == null || runningLaptime.Value <= 0)
                runningLaptime = laptimeResult?.AverageLaptime;

            if (runningLaptime == null || double.IsNaN(runningLaptime.Value) || runningLaptime.Value <= 0)
                return null;

            // The offset is scaled from live pace to the reference lap's pace and multiplied by
            // 1000 to match ReceiveTime. Example: offset 2, reference lap 100, running lap 105
            // gives ratio 0.952 and a shift of about 1905.
            double ratio = lapTime.Laptime / runningLaptime.Value;
            double estimatedRealTimeReceiver = vmProjectedOnRef.ReceiveTime - ghostTimeOffset * 1000.0 * ratio;

            // On borne la time  : si on passe avant le debut, on reboucle par la fin
            long firstRecTime = gpsInfo.Positions.Min(g => g.ReceiveTime);

            // The ghost sits behind the real car on the same lap, so an estimate before the lap
            // start wraps once to the end. Example: first 1000, last 101000, estimate 500 becomes
            // 100500. An offset longer than a whole lap stays before the start and yields null
            // below.
            if (estimatedRealTimeReceiver < firstRecTime)
            {
                long lastRecTime  = gpsInfo.Positions.Max(g => g.ReceiveTime);
                estimatedRealTimeReceiver = estimatedRealTimeReceiver + (lastRecTime - firstRecTime);
            }

            // On prend la derniere position avant le estimatedRealTimeReceiver
            LorroRix.ObjectData.GpsLight? gpsInfoBefore = gpsInfo.Positions.Where(g => g.ReceiveTime <= estimatedRealTimeReceiver)
                                                                                .OrderByDescending(g => g.ReceiveTime)
                                                                                .FirstOrDefault();

         
            return gpsInfoBefore == null ? null
                                         : new CoordonneeGps() { Latitude  = gpsInfoBefore.Latitude  / (double)ghostScale,
                                                                 Longitude = gpsInfoBefore.Longitude / (double)ghostScale };
        }
        catch (Exception ex)
        {
            Logger.Warn($"{GetType().Name}.{nameof(GetGhostGpsPosition)} : {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Retourne le temps au tour de référence de la classe associée à la voiture dont l'id est passé en paramètre.
    /// Cette information est indépendante de la session courante ou de l'event courant.
    /// </summary>
    /// <param name="carId">Id de la voiture candidate au calcul.</param>
    /// <returns>Le temps au tour de référence. </returns>
    public double CarLaptimeRef(long carId)
    {
        var car = Mdl.CarManager.GetValue(carId);

        if (car != null )
        {
            // On récupère la défaultLapTime du car si elle a été renseignée
            if (car.DefaultLapTime != null && car.DefaultLapTime.Value > 0)
                return car.DefaultLapTime.Value;

            // On sinon on va cherche la classe de la voiture
            LorroRix.ObjectData.Class classOfCar = null;
            // Unlike GetClassFromCar, an empty category skips the class entirely, including the
            // default class, and falls through to the track lap time.
            if (!string.IsNullOrEmpty(car.Category))
            {
                classOfCar = Mdl.SrvClass.GetClassByEventAndName(car.EventId, car.Category);
                if (classOfCar == null)
                    classOfCar = Mdl.SrvClass.GetDefaultClass(car.EventId);
            }

            // On récupère le laptimeRef de la classe si elle a été renseignée
            if (classOfCar != null && classOfCar.LapTimeRef != null)
                return classOfCar.LapTimeRef.Value;

            // on regarde si la track a une durée évènement
            var track = Mdl.SrvTrack.GetEventTrack(car.EventId);
            if (track != null)
                return track.TrackLaptime;

        }

        // NaN means the car is unknown or no source is set, whether car, class or track.
        return double.NaN;
    }

    /// <summary>
    /// Retourne le laptimeRef et le LapStint disponibles pour la voiture (détermine la source).
    /// </summary>
    /// <param name="carId">Id de la voiture candidate au calcul.</param>
    /// <returns>Le temps d'un tour et le nombre de tour pour un relais du pilote</returns>
    public RaceParameters GetCarParameters(long carId)
    {
        var car = Mdl.CarManager.GetValue(carId);

        if (car != null)
        {
            // Here an empty category still falls back to the default class, so the class source
            // can differ from CarLaptimeRef.
            var classOfCar = GetClassFromCar(car);

            var raceParamsSource = new RaceParametersSource();

            double laptimeRef = 0;
            int    lapStint   = 0;
            double pitStop    = 0;
            double lastPit    = 0;
            int    stintDur   = 0;
            bool   endRace    = false;

            // LaptimeRef
            if (car.DefaultLapTime != null && car.DefaultLapTime.Value > 0)
            {
                laptimeRef = car.DefaultLapTime.Value;
                raceParamsSource.LaptimeRefSource = ParameterSource.Car;
            }
            else if (classOfCar != null && classOfCar.LapTimeRef != null)
            {
                laptimeRef = classOfCar.LapTimeRef.Value;
                raceParamsSource.LaptimeRefSource = ParameterSource.Class;
            }
            else
            {
                // Without any lap time source the whole result is null. Parameters with no source
                // otherwise stay at 0 or false.
                var track = Mdl.SrvTrack.GetEventTrack(car.EventId);
                if (track != null)
                {
                    laptimeRef = track.TrackLaptime;
                    raceParamsSource.LaptimeRefSource = ParameterSource.Track;
                }
                else
                    return null;
            }

            // LapStint
            if (car.LapStint != null)
            {
                lapStint = car.LapStint.Value;
                raceParamsSource.LapStintSource = ParameterSource.Car;
            }
            else if (classOfCar != null)
            {
                lapStint = classOfCar.LapStint;
                raceParamsSource.LapStintSource = ParameterSource.Class;
            }

            // PitStopTime
            if (car.PitStopTime != null)
            {
                pitStop = car.PitStopTime.Value;
                raceParamsSource.PitStopTimeSource = ParameterSource.Car;
            }
            else if (classOfCar != null)
            {
                pitStop = classOfCar.PitStopTime;
                raceParamsSource.PitStopTimeSource = ParameterSource.Class;
            }

            // LastPitStopTime
            if (car.LastPitStopTime != null)
            {
                lastPit = car.LastPitStopTime.Value;
                raceParamsSource.LastPitStopTimeSource = ParameterSource.Car;
            }
            else if (classOfCar != null)
            {
                lastPit = classOfCar.LastPitStopTime;
                raceParamsSource.LastPitStopTimeSource = ParameterSource.Class;
            }

            // StintDuration + EndRaceMode
            if (classOfCar != null)
            {
                // Stint duration and end-race mode come only from the class; a car cannot override
                // them.
                stintDur = classOfCar.StintDuration;
                endRace = classOfCar.EndRaceMode;
                raceParamsSource.StintDurationSource = ParameterSource.Class;
            }

            return new RaceParameters(laptimeRef, lapStint, pitStop, lastPit, stintDur, endRace, raceParamsSource);
        }
        else
            return null;
    }

    /// <summary>
    /// Retourne les paramètres de conduite du pilote (temps de pilotage max, min et cible).
    /// Les valeurs du pilote sont hérités de la classe si elles sont manquantes.
    /// </summary>
    /// <param name="drvId">Id du pilote.</param>
    /// <returns>Les paramètres de conduite du pilote</returns>
    public DriverParameters GetDriverParameters(long drvId)
    {
        var drv = Mdl.DrvManager.GetValue(drvId);
        // An unknown driver or car gives empty parameters rather than null.
        if (drv == null)
            return new DriverParameters();

        var car = Mdl.CarManager.GetValue(drv.CarId);
        if (car == null)
            return new DriverParameters();

        var classOfCar = GetClassFromCar(car);

        // On renvoi les paramètres qui ont été renseignés

        // Fenêtre glissante
        var drivingTimeWindowSize    = (drv.DrivingTimeWindowSize != null ?            drv.DrivingTimeWindowSize.Value.TotalSeconds      : classOfCar?.DrivingTimeWindowSize);

        var drivingTimeMaxTimeInWindow = (drv.DrivingTimeMaxTimeInWindow != null ?     drv.DrivingTimeMaxTimeInWindow.Value.TotalSeconds : classOfCar?.DrivingTimeMaxTimeInWindow);

        var drivingTimeMaxTimeInRace = (drv.DrivingTimeMaxTimeInRace != null ?         drv.DrivingTimeMaxTimeInRace.Value.TotalSeconds   : classOfCar?.DrivingTimeMaxTimeInRace);

        var drivingTimeMinTimeInRace = (drv.DrivingTimeMinTimeInRace != null ?         drv.DrivingTimeMinTimeInRace.Value.TotalSeconds   : classOfCar?.DrivingTimeMinTimeInRace);

        return new DriverParameters(drivingTimeWindowSize, drivingTimeMaxTimeInWindow, drivingTimeMaxTimeInRace, drivingTimeMinTimeInRace);
    }

    /// <summary>
    /// Retourne les paramètres de conduite de tous les pilotes d'une voiture,
    /// héritants de la classe si nécessaire.
    /// </summary>
    /// <param name="carId">Id de la voiture.</param>
    /// <returns>Dictionnaire DrvId -> paramètres de conduite.</returns>
    public Dictionary<long, DriverParameters> GetDriverParametersByCar(long carId)
    {
        var results = new Dictionary<long, DriverParameters>();

        var drivers = Mdl.SrvCarDriver.GetAllDrivers(carId);
        if (drivers != null)
            foreach (var drv in drivers)
            {
                var p = GetDriverParameters(drv.Id);
                if (p != null)
                    results[drv.Id] = p;
            }

        return results;
    }


    /// <summary>
    /// An empty or unknown category falls back to the event's default class, which may itself be
    /// null.
    /// </summary>
    private LorroRix.ObjectData.Class GetClassFromCar(LorroRix.ObjectData.Car car)
    {
        // On récupère la class associée à la voiture
        LorroRix.ObjectData.Class res = null;

        if (!string.IsNullOrEmpty(car.Category))
        {
            res = Mdl.SrvClass.GetClassByEventAndName(car.EventId, car.Category);
            if (res == null)
                res = Mdl.SrvClass.GetDefaultClass(car.EventId);
        }
        else
            res = Mdl.SrvClass.GetDefaultClass(car.EventId);

        return res;
    }

    /// <summary>
    /// Offsets are keyed by ghost id and ids are reused after a clear, so both maps must be emptied
    /// together or a new ghost would inherit an old offset. The locks are taken in the order
    /// GetGhostTimeOffset takes them, so the two cannot wait on each other.
    /// </summary>
    private void ClearGhostIdsByCar()
    {
        lock (_ghostTimeOffsets)
            lock (_ghostIdsByCar)
            {
                _ghostIdsByCar.Clear();
                _ghostTimeOffsets.Clear();
            }
    }

    /// <summary>
    /// Vide le cache du dernier LapTime + GpsInfo par voiture.
    /// Appelé sur les events de session pour repartir d'une vision fraîche.
    /// </summary>
    private void ClearLapTimeGpsInfo()
    {
        lock (_lastLapTimeGpsInfo)
            _lastLapTimeGpsInfo.Clear();
    }

    /// <summary>
    /// Initialise le cache du dernier LapTime par voiture en parcourant les LapTimes
    /// des voitures sélectionnées de l'event en cours.
    /// </summary>
    private void InitLastLapTimeGpsInfo()
    {
        // The selection is read before the cache is cleared, and each selected car is then
        // refilled one by one.
        var carIds = ComputeCarIdFromCarSelection();

        // On vide le cache
        ClearLapTimeGpsInfo();

        // Pour chaque voiture on refresh le lapTime
        // qui de surcroit a une liste de positions
        foreach (long carId in carIds)
            TryRefreshLastLapTimeGpsInfo(carId);

    }

    private List<long> ComputeCarIdFromCarSelection()
    {
        return Mdl.CarSelectionManager.GetAllCarSelectionByEvent(Mdl.SrvContextSelector.CurrentEventId)
            .Where(cs => cs.ShowInGraph)
            .Select(cs => cs.CarId).ToList();
    }

    private LorroRix.ObjectData.LapTime ComputeLastLapTime(LorroRix.ObjectData.GpsInfo gpsInfo)
    {
        return Mdl.LapTimeManager.GetLapTime(gpsInfo.LapId);
    }

    private bool ComputeLastLapTimeWithoutGps(LorroRix.ObjectData.LapTime lapTime)
    {
        return !Mdl.GpsInfoManager.HasValue(lapTime.Id);
    }

    private int ComputeGpsPositionCount(LorroRix.ObjectData.LapTime lapTime)
    {
        return Mdl.GpsInfoManager.PositionCount(lapTime.Id);
    }

    /// <summary>
    /// Met a jour le cache LastLapTimeGpsInfo pour une voiture donnée.
    /// Parmi les 5 meilleurs LapTime avec un Laptime > 0, prend celui qui a le plus de positions GPS
    /// et demande au serveur les positions GPS manquantes.
    /// </summary>
    /// <param name="carId">Id de la voiture réelle.</param>
    private void TryRefreshLastLapTimeGpsInfo(long carId)
    {
        // On récupère les lapTimes de la voiture dans inclu les tour IN/OUT
        var carLapTimes = Mdl.LapTimeManager.GetAllLapTimeByCarFilteredByRaceTime(carId,
                                                                                  Mdl.SrvContextSelector.CurrentSessionId,
                                                                                  Mdl.SrvRaceTime.CurrentRaceTimeFilter,
                                                                                  false);

        // on ne garde que les 5 lapTime les plus rentable
        var candidates = carLapTimes?.Where(lt => lt.Laptime > 0)
                            .OrderBy(lt => lt.Laptime)
                            .Take(5);

        if (candidates.IsNullOrEmpty())
            return;

        // On veut absolument la position GPS (pas de reaffecttion sur les tour IN/OUT), on recupere aussi le tour IN/OUT
        var lapTimesWithoutGps = candidates.Where(ComputeLastLapTimeWithoutGps)
            .Select(lt => lt.Id).ToList();

        // On lance une requete asynchrone pour reccuperer les positions gps des tours les plus rentables
        // avec aussi les tours courant du serveur.
        // On regarde uniquement se dont on n'a pas les positions, les autres sont deja arrivé apres un refresh par exemple
        if (!lapTimesWithoutGps.IsNullOrEmpty())
            Mdl.SrvGps.AskAllGpsInfos(lapTimesWithoutGps, false);

        // On récupère le tour qui a le plus de positions GPS

        var lastLap = candidates.OrderByDescending(ComputeGpsPositionCount)
                                                         .FirstOrDefault();
        if (lastLap == null)
            return;

        // Quoiqu'il en soit on prend le gpsInfo du server (il peut etre a null)
        var gpsInfo = Mdl.GpsInfoManager.GetValue(lastLap.Id);

        // Lap and positions are stored as one tuple so readers always see a pair from the same
        // refresh.
        lock (_lastLapTimeGpsInfo)
            _lastLapTimeGpsInfo[carId] = (lastLap, gpsInfo);
    }
}
