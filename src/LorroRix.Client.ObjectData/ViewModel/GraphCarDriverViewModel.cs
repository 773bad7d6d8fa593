/*
 * A graph series entry for either a whole car or one of its drivers, built from Car and Driver
 * data. Each constructor sets the Id and the car-or-driver flag, then calls Init, which copies car
 * fields, fills the driver texts and resolves colors with fallbacks. Key, DisplayName, KeyName,
 * Color and LineStyle are computed on read from that flag, the ghost state and the static
 * short-name option. Clone builds a copy mostly by assigning backing fields, so those setters'
 * change notifications do not fire.
 */
using LorroRix.Client.ObjectData.Interfaces;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.ObjectData;
using Atom.Core;
using Atom.Mvp.Wpf;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel
{
    public class GraphCarDriverViewModel : ViewModelBase, IKeyItem
    {
        private long _id;
        private long _carId;
        private string _category;
        /// <summary>
        /// Chooses a driver series (true) or a car series (false); Key, DisplayName, KeyName, Color
        /// and LineStyle all branch on it.
        /// </summary>
        private bool _isDriver; 
        private string _carNumber;
        private string _driverName;
        private string _driverShortName;
        private System.Windows.Media.Color 
            _carColor, 
            _carForeColor, 
            _driverColor;
        /// <summary>
        /// Text of the driver's Order, used only in Key for driver entries.
        /// </summary>
        private string _driverOrder;

        private bool _watch;
        private GraphLineStyle _driverLineStyle;
        private string _ghostName;
        private GhostIcon _ghostIcon;
        
        public GraphCarDriverViewModel()
        {
        }

        /// <summary>
        /// Car entry: a null car returns early, leaving Id 0, null texts and default colors because
        /// Init is never called.
        /// </summary>
        public GraphCarDriverViewModel(Car car, string carColor, Driver driver) : this()
        {
            if (car == null) return;
            
            _id = car.Id;
            _isDriver = false;
            Init(car, driver, carColor);
        }

        /// <summary>
        /// Driver entry: Id is the driver's, and a null car only leaves CarId, Category and
        /// CarNumber unset inside Init.
        /// </summary>
        public GraphCarDriverViewModel(Driver driver, Car car, string carColor) : this()
        {
            if (driver == null) return; 
            
            _id = driver.Id;
            _isDriver = true;
            Init(car, driver, carColor);
        }

        /// <summary>
        /// Static, so it is shared by every instance; it only affects DisplayName for car entries
        /// that are not ghosts.
        /// </summary>
        public static bool UseShortNameDisplayOption { get; set; }

        public string Key
        {
            get
            {
                // For example, car "7" with driver order 2 gives "7-2", and with a single point
                // data source the result is "S7-2"; a car entry with a non-single source gives
                // "D7".
                var numberOrder = _isDriver ? _carNumber + "-" + _driverOrder : _carNumber;
                return $"{(HasSinglePointDataSource ? "S" : "D")}{numberOrder}";
            }
        }

        public bool HasSinglePointDataSource { get; set; }

        /// <summary>
        /// Checked in order: driver entry, then ghost, then the short-name option, which falls back
        /// to the car number when the short name is null.
        /// </summary>
        public string DisplayName => _isDriver ? _carNumber + "-" + _driverShortName : IsGhost ? $"{_carNumber}-{GhostName}" : UseShortNameDisplayOption ? _driverShortName ?? _carNumber : _carNumber;
        public string KeyName => _isDriver ? _carNumber + "-" + _driverShortName : _carNumber;


        public System.Windows.Media.Color Color => _isDriver ? _driverColor : _carColor;

        public long Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        #region CarData

        /// <summary>
        /// The car's id and class, for a driver entry too (its Id is then the driver's).
        /// </summary>
        public long CarId => _carId;
        public string Category => _category;

        public string CarNumber
        {
            get => _carNumber;
            set
            {
                if (_carNumber != value)
                {
                    _carNumber = value;
                    OnPropertyChanged(nameof(CarNumber));
                }
            }
        }

        public string DriverShortName
        {
            get => _driverShortName;
            set
            {
                if (_driverShortName != value)
                {
                    _driverShortName = value;
                    OnPropertyChanged(nameof(DriverShortName));
                }
            }
        }


        public System.Windows.Media.Color CarColor
        {
            get => _carColor;
            set
            {
                if (_carColor != value)
                {
                    _carColor = value;
                    // The fore color is recomputed first, so CarForeColor's change notification is
                    // raised before CarColor's.
                    CarForeColor = CarColorHelper.GetForeColor(value);
                    OnPropertyChanged(nameof(CarColor));
                }
            }
        }

        public System.Windows.Media.Color CarForeColor
        {
            get => _carForeColor;
            set
            {
                if (_carForeColor != value)
                {
                    _carForeColor = value;
                    OnPropertyChanged(nameof(CarForeColor));
                }
            }
        }

        

        public bool Watch
        {
            get => _watch;
            set
            {
                if (_watch != value)
                {
                    _watch = value;
                    OnPropertyChanged(nameof(Watch));
                }
            }
        }

        /// <summary>
        /// A negative Id marks a ghost; for driver entries DisplayName and KeyName ignore this, but
        /// LineStyle still checks it.
        /// </summary>
        public bool IsGhost => _id < 0;

        public string GhostName
        {
            get => _ghostName;
            set
            {
                if (_ghostName != value)
                {
                    _ghostName = value;
                    OnPropertyChanged(nameof(GhostName));
                }
            }
        }

        public GhostIcon GhostIcon
        {
            get => _ghostIcon;
            set
            {
                if (_ghostIcon != value)
                {
                    _ghostIcon = value;
                    OnPropertyChanged(nameof(GhostIcon));
                }
            }
        }

        /// <summary>
        /// Ghosts always get Dash, car entries get Solid, and driver entries use the style taken
        /// from their Driver.
        /// </summary>
        public GraphLineStyle LineStyle => !IsGhost ? !_isDriver ? GraphLineStyle.Solid : _driverLineStyle : GraphLineStyle.Dash;

        #endregion
        
        public void Init(Car car, Driver driver, string carColor)
        {
            if (car != null)
            {
                _carId = car.Id;
                _category = car.Category;
                _carNumber = car.CarNumber;
                // The car is watched if any one of the three flags is set.
                _watch = car.Watch || car.IsInMyTeam || car.IsEnemyToFollow;
                
            }
            _driverName = driver?.Name;
            _driverShortName = driver?.ShortName;
            _driverOrder = driver?.Order.ToString();
            
            // An empty or missing short name becomes the order text, e.g. Order 3 gives "3".
            if ((_driverShortName).IsNullOrEmpty() && driver != null)
                _driverShortName = driver.Order.ToString();

            try
            {
                // A null color string falls back to "#428AFF"; a string that cannot be parsed
                // leaves the default color, whose alpha is 0.
                _carColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(carColor ?? "#428AFF");
            }
            catch (System.Exception)
            {
                _carColor = default(System.Windows.Media.Color);
            }

            // Any fully transparent result, including a parse failure, is replaced by opaque
            // 66,138,255, the same value as "#428AFF".
            if (_carColor.A == 0)
                _carColor = System.Windows.Media.Color.FromArgb(255, 66, 138, 255);

            try
            {
                _carForeColor = CarColorHelper.GetForeColor(_carColor);
            }
            catch (System.Exception)
            {
                _carForeColor = default(System.Windows.Media.Color);
            }

            // Without a driver color the driver series reuses the resolved car color.
            _driverColor = string.IsNullOrEmpty(driver?.Color)
                ? _carColor
                : (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(driver.Color);
            // Without a driver the style is Solid.
            _driverLineStyle = driver?.DriverLineStyle ?? GraphLineStyle.Solid;
        }

        public GraphCarDriverViewModel Clone()
        {
            // Backing fields are assigned directly so the copy gets the same values without
            // raising property change notifications; SyncContext and UseAsyncMode are carried over
            // through the base-class properties.
            return new GraphCarDriverViewModel()
            {
                _isDriver = _isDriver,
                _carId = _carId,
                _category = _category,
                _driverName = _driverName,
                _driverOrder = _driverOrder,
                _driverColor = _driverColor,
                _carColor = CarColor,
                _carForeColor = CarForeColor,
                _carNumber = CarNumber,
                _driverShortName = DriverShortName,
                HasSinglePointDataSource = HasSinglePointDataSource,
                _id = Id,
                SyncContext = SyncContext,
                _watch = Watch,
                UseAsyncMode = UseAsyncMode,
                _driverLineStyle = _driverLineStyle,
                _ghostName = _ghostName,
                _ghostIcon = _ghostIcon
                
            };
        }
    }
}
