using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.Client.ObjectData.Interfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;

namespace LorroRix.Client.ObjectData.ViewModel.Scheduler
{
    /// <summary>
    /// View Model représentant une voiture complète dans le scheduler.
    /// Contient :
    /// - les items simples (blank, driving, pit stop)
    /// - les headers de stint
    /// Ce view model est utilisé directement par le composant principal Scheduler
    /// pour construire toute la timeline d'une voiture.
    /// </summary>
    public sealed class CarItem : Atom.Mvp.Wpf.ViewModelBase, IKeyItem
    {
        /// <summary>
        /// Floor for the row height; the Height setter never goes below it.
        /// </summary>
        private const double MinHeight = 40;

        #region Champs

        private long _carId;
        private string _carNumber;
        private string _teamName;
        private string _className;
        private string _color;
        private string _foregroundColor;
        private bool _isDriverVisible;
        private bool _isTyresVisible;
        private bool _isStintsVisible;
        private bool _isLapsVisible;
        private bool _isPitWindowVisible;
        private bool _isSummaryvisible;
        private CrossThreadBindingList<SchedulerItemBase> _schedulerItems;
        private CarSummary _carSummary;
        private double _height = MinHeight;

        #endregion Champs

        /// <summary>
        /// Constructeur.
        /// Initialise la collection observable contenant les items de scheduler.
        /// </summary>
        public CarItem(SynchronizationContext synchronizationContext)
        {
            // The list is bound to the given synchronization context, so changes made off the UI
            // thread are raised on that context.
            _schedulerItems = new(false, synchronizationContext);
        }

        #region Propriétés

        /// <summary>
        /// Indique si le nom court du pilote est affiché à la place du numéro de voiture.
        /// </summary>
        public static bool UseShortNameDisplayOption { get; set; }

        /// <summary>
        /// Identity used by IKeyItem; it changes whenever CarId changes.
        /// </summary>
        public string Key => _carId.ToString();

        public double Height
        {
            get => _height;
            set
            {
                // Values below MinHeight are raised to it, so the row never collapses.
                double newHeight = Math.Max(MinHeight, value);
                if (_height != newHeight)
                {
                    _height = newHeight;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Identifiant technique de la voiture.
        /// </summary>
        public long CarId
        {
            get => _carId;
            set
            {
                if (_carId != value)
                {
                    _carId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Numéro de voiture affiché.
        /// </summary>
        public string CarNumber
        {
            get => _carNumber;
            set
            {
                if (_carNumber != value)
                {
                    _carNumber = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(CarDisplayName));
                }
            }
        }

        /// <summary>
        /// Nom d'équipe.
        /// </summary>
        public string TeamName
        {
            get => _teamName;
            set
            {
                if (_teamName != value)
                {
                    _teamName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Nom de la classe de voiture.
        /// </summary>
        public string ClassName
        {
            get => _className;
            set
            {
                if (_className != value)
                {
                    _className = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Retourne le nom court du pilote si l'option UseShortNameDisplayOption est activée,
        /// et que le nom court est disponible. 
        /// Sinon, retourne le numéro de voiture.
        /// </summary>
        public string CarDisplayName => UseShortNameDisplayOption && !string.IsNullOrEmpty(_driverShortName)
            ? _driverShortName
            : _carNumber;

        private string _driverShortName;
        /// <summary>
        /// Nom court du pilote en cours.
        /// </summary>
        public string DriverShortName
        {
            get => _driverShortName;
            set
            {
                if (_driverShortName != value)
                {
                    _driverShortName = value;
                    OnPropertyChanged();
                    // CarDisplayName depends on the short name, so it is notified here too.
                    OnPropertyChanged(nameof(CarDisplayName));
                }
            }
        }

        /// <summary>
        /// Couleur de fond de la voiture.
        /// </summary>
        public string CarColor
        {
            get => _color;
            set
            {
                if (_color != value)
                {
                    _color = value;
                    // The foreground is derived from the background for contrast. A string that is
                    // not a valid colour makes ConvertFromString throw. A null or empty value
                    // leaves the previous foreground unchanged.
                    if (!string.IsNullOrEmpty(value))
                        ForegroundColor = CarColorHelper
                            .GetForeColor((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(value))
                            .ToString();
                    OnPropertyChanged();
                }
            }
        }

        public string ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indique si le nom du pilote doit être affiché.
        /// </summary>
        public bool IsDriverVisible
        {
            get => _isDriverVisible;
            set
            {
                if (_isDriverVisible != value)
                {
                    _isDriverVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indique si les informations sur les pneus doivent être affichées.
        /// </summary>
        public bool IsTyresVisible
        {
            get => _isTyresVisible;
            set
            {
                if (_isTyresVisible != value)
                {
                    _isTyresVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indique si les informations sur les stints doivent être affichées.
        /// </summary>
        public bool IsStintsVisible
        {
            get => _isStintsVisible;
            set
            {
                if (_isStintsVisible != value)
                {
                    _isStintsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indique si les informations sur les tours doivent être affichées.
        /// </summary>
        public bool IsLapsVisible
        {
            get => _isLapsVisible;
            set
            {
                if (_isLapsVisible != value)
                {
                    _isLapsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indique si les informations sur la fenêtre d'arrêt doivent être affichées.
        /// </summary>
        public bool IsPitWindowVisible
        {
            get => _isPitWindowVisible;
            set
            {
                if (_isPitWindowVisible != value)
                {
                    _isPitWindowVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Indique si les informations de résumé doivent être affichées.
        /// </summary>
        public bool IsSummaryvisible
        {
            get => _isSummaryvisible;
            set
            {
                if (_isSummaryvisible != value)
                {
                    _isSummaryvisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Collection des items de scheduler pour la voiture.
        /// </summary>
        public CrossThreadBindingList<SchedulerItemBase> SchedulerItems
        {
            get => _schedulerItems;
            set
            {
                if (_schedulerItems != value)
                {
                    _schedulerItems = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// View model de résumé affiché à gauche de la timeline.
        /// </summary>
        public CarSummary CarSummary
        {
            get => _carSummary;
            set
            {
                if (_carSummary != value)
                {
                    _carSummary = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsRace { get; set; }

        /// <summary>
        /// Indique si la voiture est suivie.
        /// </summary>
        public bool IsWatchedCar {  get; set; }

        public bool IsInMyTeam { get; set; }

        public bool IsEnemy { get; set; }

        #endregion

        #region Méthodes

        /// <summary>
        /// Rafraîchit tous les stints de la voiture avec une nouvelle échelle temporelle.
        /// Cette méthode est utile si le scheduler change de zoom ou de vue globale.
        /// </summary>
        /// <param name="timeScaletoMilliseconds">
        /// Facteur de conversion entre unités de timeline et millisecondes.
        /// </param>
        /// <param name="timeScaleWidth">
        /// Largeur en pixels d'une unité de timeline.
        /// </param>
        public void Refresh(double timeScaletoMilliseconds, double timeScaleWidth)
        {
            if (SchedulerItems != null)
            {
                // All items are wrapped in one update batch so the width changes are published
                // together at EndUpdateCascade.
                BeginUpdateCascade();
                foreach (SchedulerItemBase item in SchedulerItems)
                {
                    item.InvalidateDisplayWidth(timeScaletoMilliseconds, timeScaleWidth);
                }
                EndUpdateCascade();
            }
        }

        /// <summary>
        /// Applique les options de visibilité aux items de la voiture.
        /// </summary>
        public void ApplyVisibleOptions(SchedulerOptions options)
        {
            if (options == null) return;

            IsDriverVisible = options.IsDriverVisible;
            IsLapsVisible = options.IsLapsVisible;
            IsPitWindowVisible = options.IsPitWindowVisible;
            IsStintsVisible = options.IsStintsVisible;
            IsTyresVisible = options.IsTyresVisible;
            IsSummaryvisible = options.IsSummaryVisible;

            if (CarSummary != null)
            {
                // Rank and total race time appear only for a watched car in a race, and only when
                // the driver option is on.
                CarSummary.IsRankVisible = options.IsDriverVisible && IsRace && IsWatchedCar;
                CarSummary.IsTotalRacetimeVisible = options.IsDriverVisible && IsRace && IsWatchedCar;
                CarSummary.IsTotalStintCountVisible = options.IsStintNumberVisible;
                CarSummary.IsTyreSummaryVisible = options.IsTyreTypeVisible;
                CarSummary.IsTyreDegrationSummaryVisible = options.IsDegradationInfosVisible;
                CarSummary.IsAvgLaptimeVisible = options.IsAvgLaptimeVisible;
                CarSummary.IsTotalLapCountVisible = options.IsLapCountVisible;
                CarSummary.IsTotalStopTimeVisible = options.IsPitStopDurationVisible;
                CarSummary.IsTotalDrivingTimeVisible = options.IsStintDurationVisible;
                // Pit window details need both the pit window option and their own option.
                CarSummary.IsPitWindowLapCountVisible = options.IsPitWindowVisible && options.IsPitWindowLapCountVisible;
                CarSummary.IsPitWindowTimeVisible = options.IsPitWindowVisible && options.IsPitWindowTimeVisible;
                CarSummary.IsLapLaptimeVisible = options.IsLaptimeVisible;
                CarSummary.IsLapRelativeLaptCountVisible = options.IsRelativeLapNumberVisible;
                CarSummary.IsLapAbsoluteLaptCountVisible = options.IsAbsoluteLapNumberVisible;
                CarSummary.IsTrackTimeInAvgVisible = options.IsTrackTimeInVisible;
                CarSummary.IsTrackTimeOutAvgVisible = options.IsTrackTimeOutVisible;
            }

            // Options are passed down to each child item after the row and summary are updated.
            if (!SchedulerItems.IsNullOrEmpty())
            {
                foreach (SchedulerItemBase schedulerItem in SchedulerItems)
                {
                    schedulerItem.ApplyVisibleOptions(options);
                }
            }
        }

        /// <summary>
        /// Applique le jeu de couleurs qui définit le paramétrage des couleurs des items.
        /// </summary>
        public void ApplyColors((string BlankColor, string StuntTimeColor, string RaceTimeColor, string PitEntryTimeColor, string PitStopTimeColor, string PitExitTimeColor, string PitWindowTimeColor, string carItemColor) colors)
        {
            // The first two tuple entries set the row's background and foreground; the CarColor
            // setter also derives a foreground, which the explicit value then replaces.
            CarColor = colors.Item1;
            ForegroundColor = colors.Item2;
            if (CarSummary != null)
            {
                CarSummary.CarColor = colors.Item1;
                CarSummary.ForegroundColor = colors.Item2;
            }

            if (!SchedulerItems.IsNullOrEmpty())
            {
                foreach (SchedulerItemBase item in SchedulerItems)
                {
                    item.ApplyColors(colors);
                }
            }
        }

        /// <summary>
        /// Sets the dispatcher on this row and on every child item.
        /// </summary>
        public void SetDispatcherCascade(System.Windows.Threading.Dispatcher syncCtx)
        {
            SyncContext = syncCtx;
            if (!SchedulerItems.IsNullOrEmpty())
            {
                foreach (SchedulerItemBase item in SchedulerItems)
                {
                    item.SetDispatcherCascade(syncCtx);
                }
            }
        }

        public void BeginUpdateCascade()
        {
            // The row, the list and each item enter update mode. EndUpdateCascade must be called
            // to match it in the same order.
            BeginUpdate();
            if (!SchedulerItems.IsNullOrEmpty())
            {
                SchedulerItems.BeginUpdate();
                foreach (SchedulerItemBase item in SchedulerItems)
                    item.BeginUpdateCascade();
            }
        }

        public void EndUpdateCascade()
        {
            EndUpdate();
            if (!SchedulerItems.IsNullOrEmpty())
            {
                SchedulerItems.EndUpdate();
                foreach (SchedulerItemBase item in SchedulerItems)
                    item.EndUpdateCascade();
            }
        }

        /// <summary>
        /// Copies car data and timeline items from another CarItem. Visibility options and colour
        /// scheme settings are left as they are.
        /// </summary>
        public void CopyDataExceptOptionsFrom(CarItem carItem)
        {
            if (carItem is null) return;

            // Mise à jour de la voiture
            CarColor = carItem.CarColor;
            CarNumber = carItem.CarNumber;
            TeamName = carItem.TeamName;
            ClassName = carItem.ClassName;
            IsInMyTeam = carItem.IsInMyTeam;
            IsEnemy = carItem.IsEnemy;
            DriverShortName = carItem.DriverShortName;
            // With no summary of its own, this row takes the other row's summary instance, so both
            // rows share it afterwards. An existing summary is reset or filled in place instead.
            if (CarSummary == null)
                CarSummary = carItem.CarSummary; // Pas de copie ici
            else if (carItem.CarSummary == null)
                CarSummary.ResetSummaryData();
            else
                CarSummary.CopySummaryDataFrom(carItem.CarSummary);

            var targetCount = carItem.SchedulerItems == null ? 0 : carItem.SchedulerItems.Count;
            // Counted before the merge. A positive value is the number of trailing items to drop
            // once the source items are applied.
            var excess = SchedulerItems.Count - targetCount;

            // An empty or null source timeline clears this row's items.
            if (carItem.SchedulerItems.IsNullOrEmpty())
            {
                SchedulerItems.Clear();
                return;
            }

            for (int i = 0; i < carItem.SchedulerItems.Count; i++)
            {
                SchedulerItemBase newItem = carItem.SchedulerItems[i];
                if (SchedulerItems.Count > i)
                {
                    // Items of the same type at the same position are updated in place, so their
                    // bound views are kept. A type change replaces the item with the source
                    // instance itself, which is not a copy.
                    if (SchedulerItems[i].GetType() == newItem.GetType())
                    {
                        SchedulerItems[i].CopyValueFrom(newItem);
                    }
                    else
                    {
                        SchedulerItems.RemoveAt(i);
                        SchedulerItems.Insert(i, newItem);
                    }
                }
                else
                {
                    SchedulerItems.Add(newItem);
                }
            }

            // Suppression des éléments excédentaires
            if (excess > 0)
            {
                // Removes from the end, so the items at indexes below the source count stay in
                // place.
                int index = SchedulerItems.Count - 1;
                while (excess > 0)
                {
                    SchedulerItems.RemoveAt(index);
                    excess--;
                    index--;
                }
            }
        }

        /// <summary>
        /// Retourne une représentation textuelle de la voiture.
        /// </summary>
        public override string ToString()
        {
            // Returns the car number, which may be null.
            return CarNumber;
        }

        #endregion Méthodes
    }
}
