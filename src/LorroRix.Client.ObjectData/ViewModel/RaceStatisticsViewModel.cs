/*
 * Holds one car's race statistics for binding: identity, colours, rank, lap, stint and pit
 * figures, pit-window values, team and class. The constructor can fill it once from a CarItem and
 * its CarSummary; CopyFrom refreshes it from another instance and ResetData clears it. The
 * constructor writes backing fields directly and raises nothing. CopyFrom and ResetData go through
 * the setters, so only values that actually change notify the view. Setting CarColor also derives
 * ForegroundColor through CarColorHelper, which ties those two setters together and makes the
 * order of assignments in CopyFrom matter.
 */
using Atom.Mvp.Wpf;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using LorroRix.Client.ObjectData.ViewModel.Scheduler;
using LorroRix.Client.ObjectData.Helpers;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public sealed class RaceStatisticsViewModel : ViewModelBase
    {
        /// <summary>
        /// Leaves every field at its default: zero numbers, null strings and false flags.
        /// </summary>
        public RaceStatisticsViewModel()
        {            
        }

        #region Properties
   
        /// <summary>
        /// Copies straight into the backing fields, so no PropertyChanged is raised and the
        /// CarColor setter's foreground derivation does not run; ForegroundColor is taken as the
        /// summary supplies it.
        /// </summary>
        public RaceStatisticsViewModel(CarItem carItem)
        {
            // Nothing to copy when the car item or its summary is missing
            if (carItem?.CarSummary == null)
            {
                return;
            }

            // CarId, TeamName, ClassName and the two team flags come from the car item itself;
            // every other value comes from its summary.
            _carId = carItem.CarId;
            _teamName = carItem.TeamName;
            _className = carItem.ClassName;
            _avgLaptime = carItem.CarSummary.AvgLaptime;
            _avgTrackTimeIN = carItem.CarSummary.AvgTrackTimeIN;
            _avgTrackTimeOUT = carItem.CarSummary.AvgTrackTimeOUT;
            _color = carItem.CarSummary.CarColor;
            _carNumber = carItem.CarSummary.CarNumber;
            _foregroundColor = carItem.CarSummary.ForegroundColor;
            _minPitStopTime = carItem.CarSummary.MinPitStopTime;
            _nbPitStop = carItem.CarSummary.NbPitStop;
            _pitWindowLapCount = carItem.CarSummary.PitWindowLapCount;
            _pitWindowTime = carItem.CarSummary.PitWindowTime;
            _rank = carItem.CarSummary.Rank;
            _totalDrivingTime = carItem.CarSummary.TotalDrivingTime;
            _totalLapCount = carItem.CarSummary.TotalLapCount;
            _totalRacetime = carItem.CarSummary.TotalRacetime;
            _totalStintCount = carItem.CarSummary.TotalStintCount;
            _totalStopTime = carItem.CarSummary.TotalStopTime;
            _tyreSummary = carItem.CarSummary.TyreSummary;
            _isEnemy = carItem.IsEnemy;
            _isInMyTeam = carItem.IsInMyTeam;
        }

        #region Private Fields

        /// <summary>
        /// _color backs the CarColor property; the field name differs from the property name.
        /// </summary>
        private long _carId;
        private string _carNumber;
        private string _color;
        private string _foregroundColor;
        /// <summary>
        /// CopyFrom treats a rank of 0 as unknown, so an incoming 0 never replaces a non-zero rank.
        /// </summary>
        private int _rank;
        private double _totalStintCount;
        private string _tyreSummary;

        private double _avgLaptime;
        private int _totalLapCount;
        private double _totalStopTime;
        private int _nbPitStop;
        private double _minPitStopTime;
        private double _avgTrackTimeIN;
        private double _avgTrackTimeOUT;

        private double _totalRacetime;
        private double _totalDrivingTime;
        private int _pitWindowLapCount;
        private double _pitWindowTime;

        private string _teamName;
        private string _className;
        private bool _isInMyTeam;
        private bool _isEnemy;
        #endregion

        #region Publics

        /// <summary>
        /// Only the constructor and this setter change CarId; neither ResetData nor CopyFrom
        /// touches it.
        /// </summary>
        public long CarId
        {
            get
            {
                return _carId;
            }
            set
            {
                // Every setter here follows the same rule: store and notify only when the value
                // differs, so writing an equal value raises nothing; for doubles, NaN never equals
                // itself, so writing NaN notifies on every write.
                if (_carId != value)
                {
                        _carId = value;
                   
                        OnPropertyChanged("CarId");
                   
                }
            }
        }

        [Display(ShortName = "Car Number", Description = "Car number")]
        public string CarNumber
        {
            get
            {
                return _carNumber;
            }
            set
            {
                if (_carNumber != value)
                {
                    _carNumber = value;

                    OnPropertyChanged("CarNumber");                   
                }
            }
        }

        public string CarColor
        {
            get
            {
                return _color;
            }
            set
            {
                // _color is stored before the foreground is derived, so the field has already
                // changed if the conversion below throws.
                if (_color != value)
                {
                    _color = value;
                    // A null or empty colour keeps the current ForegroundColor; any other string
                    // is parsed by ColorConverter, and a string it cannot parse throws before
                    // CarColor is notified.
                    if (!string.IsNullOrEmpty(value))
                        ForegroundColor = CarColorHelper.GetForeColor((Color)ColorConverter.ConvertFromString(value)).ToString();
                    // Notified after ForegroundColor, so a handler reacting to CarColor already
                    // sees the derived foreground.
                    OnPropertyChanged("CarColor");                    
                }
            }
        }


        /// <summary>
        /// Written both by the CarColor setter and directly; a later direct write replaces the
        /// derived value.
        /// </summary>
        public string ForegroundColor
        {
            get
            {
                return _foregroundColor;
            }
            set
            {
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    OnPropertyChanged("ForegroundColor");
                }
            }
        }

        [Display(ShortName = "Rank", Description = "Car rank")]
        public int Rank
        {
            get
            {
                return _rank;
            }
            set
            {
                if (_rank != value)
                {
                    _rank = value;
                    
                    OnPropertyChanged("Rank");                   
                }
            }
        }

        [Display(ShortName = "Stint count", Description = "Total stint count")]
        public double TotalStintCount
        {
            get
            {
                return _totalStintCount;
            }
            set
            {
                if (_totalStintCount != value)
                {
                    _totalStintCount = value;

                    OnPropertyChanged("TotalStintCount");                    
                }
            }
        }

        [Display(ShortName = "TYre", Description = "Tyre summary")]
        public string TyreSummary
        {
            get
            {
                return _tyreSummary;
            }
            set
            {
                if (_tyreSummary != value)
                {
                    _tyreSummary = value;

                    OnPropertyChanged("TyreSummary");                    
                }
            }
        }

        [Display(ShortName = "Avg Laptime", Description = "Average laptime")]
        public double AvgLaptime
        {
            get
            {
                return _avgLaptime;
            }
            set
            {
                if (_avgLaptime != value)
                {
                    _avgLaptime = value;

                    OnPropertyChanged("AvgLaptime");                    
                }
            }
        }

        [Display(ShortName = "Lap count", Description = "Total lap count")]
        public int TotalLapCount
        {
            get
            {
                return _totalLapCount;
            }
            set
            {
                if (_totalLapCount != value)
                {
                    _totalLapCount = value;

                    OnPropertyChanged("TotalLapCount");                    
                }
            }
        }

        [Display(ShortName = "Pit count", Description = "Total pit stop count")]
        public int NbPitStop
        {
            get
            {
                return _nbPitStop;
            }
            set
            {
                if (_nbPitStop != value)
                {
                    _nbPitStop = value;

                    OnPropertyChanged("NbPitStop");                    
                }
            }
        }


        [Display(ShortName = "Min pit", Description = "Minimum pit stop time")]
        public double MinPitStopTime
        {
            get
            {
                return _minPitStopTime;
            }
            set
            {
                if (_minPitStopTime != value)
                {
                    _minPitStopTime = value;

                    OnPropertyChanged("MinPitStopTime");                    
                }
            }
        }

        [Display(ShortName = "Stop time", Description = "Total pit stop time")]
        public double TotalStopTime
        {
            get
            {
                return _totalStopTime;
            }
            set
            {
                if (_totalStopTime != value)
                {
                    _totalStopTime = value;

                    OnPropertyChanged("TotalStopTime");                    
                }
            }
        }

        [Display(ShortName = "Avg Track time IN", Description = "Average track time IN")]
        public double AvgTrackTimeIN
        {
            get
            {
                return _avgTrackTimeIN;
            }
            set
            {
                if (_avgTrackTimeIN != value)
                {
                    _avgTrackTimeIN = value;

                    OnPropertyChanged("AvgTrackTimeIN");                    
                }
            }
        }

        [Display(ShortName = "Avg Track time OUT", Description = "Average track time OUT")]
        public double AvgTrackTimeOUT
        {
            get
            {
                return _avgTrackTimeOUT;
            }
            set
            {
                if (_avgTrackTimeOUT != value)
                {
                    _avgTrackTimeOUT = value;

                    OnPropertyChanged("AvgTrackTimeOUT");                    
                }
            }
        }

        [Display(ShortName = "Race time", Description = "Total race time")]
        public double TotalRacetime
        {
            get
            {
                return _totalRacetime;
            }
            set
            {
                if (_totalRacetime != value)
                {
                    _totalRacetime = value;
                    OnPropertyChanged("TotalRacetime");                    
                }
            }
        }

        [Display(ShortName = "Driving time", Description = "Total driving time")]
        public double TotalDrivingTime
        {
            get
            {
                return _totalDrivingTime;
            }
            set
            {
                if (_totalDrivingTime != value)
                {
                    _totalDrivingTime = value;
                    OnPropertyChanged("TotalDrivingTime");                    
                }
            }
        }
        /// <summary>
        /// CopyFrom copies this pit-window pair and ResetData zeroes it, together with the other
        /// statistics.
        /// </summary>
        public int PitWindowLapCount
        {
            get
            {
                return _pitWindowLapCount;
            }
            set
            {
                if (_pitWindowLapCount != value)
                {
                    _pitWindowLapCount = value;
                    OnPropertyChanged("PitWindowLapCount");                    
                }
            }
        }

        public double PitWindowTime
        {
            get
            {
                return _pitWindowTime;
            }
            set
            {
                if (_pitWindowTime != value)
                {
                    _pitWindowTime = value;
                    OnPropertyChanged("PitWindowTime");                    
                }
            }
        }

        [Display(ShortName = "Team", Description = "Team name")]
        public string TeamName
        {
            get
            {
                return _teamName;
            }
            set
            {
                if (_teamName != value)
                {
                    _teamName = value;
                    OnPropertyChanged("TeamName");                    
                }
            }
        }

        [Display(ShortName = "Class", Description = "Car class")]
        public string ClassName
        {
            get
            {
                return _className;
            }
            set
            {
                if (_className != value)
                {
                    _className = value;
                    OnPropertyChanged("ClassName");                    
                }
            }
        }

        public bool IsInMyTeam
        {
            get
            {
                return _isInMyTeam;
            }
            set
            {
                if (_isInMyTeam != value)
                {
                    _isInMyTeam = value;
                    OnPropertyChanged("IsInMyTeam");                   
                }
            }
        }

        public bool IsEnemy
        {
            get
            {
                return _isEnemy;
            }
            set
            {
                if (_isEnemy != value)
                {
                    _isEnemy = value;
                    OnPropertyChanged("IsEnemy");                    
                }
            }
        }
        #endregion
       
        /// <summary>
        /// Zeroes only the computed statistics, each through its setter so that changed values
        /// notify. CarId, CarNumber, the colours, team, class and the two team flags are left as
        /// they are, so the row keeps its car while its figures clear.
        /// </summary>
        public void ResetData()
        {
            AvgLaptime = 0;
            TotalStintCount = 0;
            Rank = 0;
            TotalLapCount = 0;
            TotalRacetime = 0;
            TotalStopTime = 0;
            NbPitStop = 0;
            MinPitStopTime = 0;
            // TyreSummary becomes an empty string rather than null, the same value CopyFrom stores
            // for a missing summary.
            TyreSummary = string.Empty;
            TotalDrivingTime = 0;
            PitWindowLapCount = 0;
            PitWindowTime = 0;
            AvgTrackTimeIN = 0;
            AvgTrackTimeOUT = 0;
        }

        /// <summary>
        /// Refreshes this instance in place from vm through the setters, so bound views see only
        /// the properties whose values differ; a null vm leaves everything untouched, and CarId is
        /// never copied, so the row keeps its identity.
        /// </summary>
        public void CopyFrom(RaceStatisticsViewModel vm)
        {            
            if (vm == null) return;
            CarNumber = vm.CarNumber;
            AvgLaptime = vm.AvgLaptime;
            TotalStintCount = vm.TotalStintCount;
            // An incoming zero rank does not overwrite a known one: current 3 with incoming 0
            // keeps 3, current 3 with incoming 5 gives 5, and current 0 with incoming 0 stays 0.
            Rank = vm.Rank == 0 && Rank != 0 ? Rank : vm.Rank;
            TotalLapCount = vm.TotalLapCount;
            TotalRacetime = vm.TotalRacetime;
            TotalStopTime = vm.TotalStopTime;
            // A null tyre summary is stored as an empty string.
            TyreSummary = vm.TyreSummary ?? string.Empty;
            TotalDrivingTime = vm.TotalDrivingTime;
            PitWindowLapCount = vm.PitWindowLapCount;
            PitWindowTime = vm.PitWindowTime;
            AvgTrackTimeIN = vm.AvgTrackTimeIN;
            AvgTrackTimeOUT = vm.AvgTrackTimeOUT;
            MinPitStopTime = vm.MinPitStopTime;
            NbPitStop = vm.NbPitStop;
            TeamName = vm.TeamName;
            ClassName = vm.ClassName;
            // CarColor is set before ForegroundColor: its setter derives a foreground, then the
            // next line replaces it with vm's value, so vm's ForegroundColor wins even when it is
            // null; if the colour is unchanged, the setter does nothing and no foreground is
            // derived.
            CarColor = vm.CarColor;
            ForegroundColor = vm.ForegroundColor;
            // The team-relation flags are copied last; they are plain booleans with no derived
            // properties.
            IsEnemy = vm.IsEnemy;
            IsInMyTeam = vm.IsInMyTeam;
        }
        #endregion
    }
}
