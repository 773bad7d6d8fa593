/*
 * Wraps a race car record as a bindable, editable view model that property grids and lists can
 * show. The constructors and CopyValueFromCar both read a Car plus separately passed colour
 * strings, drivers, race parameters and ghosts. Colour strings are parsed with a fixed fallback,
 * and the foreground colour and each uncoloured driver's colour are derived from the displayed
 * colour. IsInMyTeam, IsEnemyToFollow and Watch guard each other: the first two exclude one
 * another, and either one forces Watch on and keeps it on. Duplicate builds an independent copy,
 * and GetValues limits the pit-position choices the editor offers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;
using Atom.Core;
using Atom.Core.Editors;
using Atom.Mvp;
using Atom.Mvp.Wpf;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Helpers;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ObjectData.ViewModel
{
  /// <summary>
  /// Implements IValuesProviderForTypeConverter so that an editor asks GetValues for the allowed
  /// CarPitStopPosition values instead of listing every enum member.
  /// </summary>
  public class CarViewModel : ViewModelBase, IValuesProviderForTypeConverter<CarPitStopPosition>
  {
    #region Fields

    private long _id;
    private long _eventId;
    private string _carNumber;
    private string _teamName;
    private string _category;
    private Color _color;
    /// <summary>
    /// Null means no local override; CarColorDisplay then falls back to _color.
    /// </summary>
    private Color? _localColor;
    private Color _foreColor;
    private DriversViewModel _drivers;
    private double? _defaultLapTime;
    private CarPitStopPosition _pitPosition;
    private string _providerId;
    private bool _isInMyTeam;
    private bool _isEnemyToFollow;
    private bool _watch;
    private int? _lapStint;
    private double? _pitStopTime;
    private double? _lastPitStopTime;
    private RaceParameters _raceParameters;
    /// <summary>
    /// Id of the driver currently in the car; CarDisplayName and CurrentDriverShortName look the
    /// driver up by this value.
    /// </summary>
    private long _currentCarDriverId;
    private string _tyreManufacturer;
    private bool _isSafetyCar;
    private GhostsViewModel _ghosts;

    #endregion

    #region Constructor

    /// <summary>
    /// Creates empty driver and ghost collections so Drivers and Ghosts are never null on a fresh
    /// instance, even when a later constructor returns early.
    /// </summary>
    public CarViewModel()
    {
      this._drivers = new DriversViewModel();
      this._ghosts = new GhostsViewModel();
    }

    public CarViewModel(Car car, string carColor, string localCarColor, IEnumerable<Driver> drivers)
      : this()
    {
      // With a null car every field keeps its default, and DriverItemInitializer stays null
      // because its assignment at the end is skipped.
      if (car == null)
      {
        return;
      }

      _id = car.Id;
      _carNumber = car.CarNumber;
      _category = car.Category;
      _providerId = car.ProviderId;
      _isInMyTeam = car.IsInMyTeam;
      _isEnemyToFollow = car.IsEnemyToFollow;
      _watch = car.Watch;
      _lapStint = car.LapStint;
      _pitStopTime = car.PitStopTime;
      _lastPitStopTime = car.LastPitStopTime;

      #region Color init

      // EditCarColor keeps the car's raw colour string, while _color is parsed from the carColor
      // argument; the two strings are independent inputs. A null argument uses the same fallback
      // colour that the alpha check below applies.
      try
      {
        this.EditCarColor = car.Color;
        _color = (Color)ColorConverter.ConvertFromString(carColor ?? "#428AFF");
      }
      catch (Exception)
      {
        // ColorConverter throws on an unparsable string; default(Color) has alpha 0, so the next
        // check turns it into the opaque fallback. Example: "abc" throws, _color becomes
        // transparent black, then becomes the 255-alpha fallback.
        _color = default;
      }

      // Also replaces any colour that parsed successfully but is fully transparent, so the car is
      // always drawn visibly.
      if (_color.A == 0)
      {
        _color = Color.FromArgb(255, 0x42, 0x8A, 0xFF);
      }

      try
      {
        this.EditLocalCarColor = localCarColor;
        // An empty or null string means no override rather than an error.
        _localColor = string.IsNullOrEmpty(localCarColor) ? null : (Color)ColorConverter.ConvertFromString(localCarColor );
      }
      catch (Exception)
      {
        _localColor = null;
      }

      // Only a local colour that is present is checked; a transparent override is replaced by the
      // same opaque fallback as the base colour.
      if (_localColor.HasValue)
      {
        if (_localColor.Value.A == 0)
        {
          _localColor = Color.FromArgb(255, 0x42, 0x8A, 0xFF);
        }
      }

      try
      {
        // The text colour is computed from whichever colour is actually shown, so a local override
        // takes precedence over the base colour.
        _foreColor = CarColorHelper.GetForeColor(_localColor ?? _color);
      }
      catch (Exception)
      {
        _foreColor = default;
      }

      #endregion

      _eventId = car.EventId;
      _teamName = car.TeamName;
      _defaultLapTime = car.DefaultLapTime;
      _pitPosition = car.PitPosition;
      _tyreManufacturer = car.TyreManufacturer;
      // Goes through the property setter, unlike the other fields, so it raises IsSafetyCar change
      // notification during construction.
      this.IsSafetyCar = car.IsSafetyCar;

      // This step must follow the colour initialisation because drivers with no colour of their
      // own inherit CarColorDisplay. Null entries are skipped and drivers are stored sorted by
      // Order.
      if (null != drivers)
      {
        foreach (Driver driver in drivers.Where(x => null != x).OrderBy(x => x.Order))
        {
          // Stores writable copies, so editing a driver here does not change the Driver objects
          // passed in.
          Driver copyToAdd = driver.CreateWritableCopy<Driver>();
          if (string.IsNullOrEmpty(copyToAdd.Color))
          {
            copyToAdd.DriverColor = this.CarColorDisplay;
          }
          else
          {
            // Unlike the car colour, a driver's colour string is converted here with no fallback.
            copyToAdd.DriverColor = (Color)ColorConverter.ConvertFromString(copyToAdd.Color);
          }

          _drivers.Add(copyToAdd);
        }
      }

      // Created last so the initializer receives a fully populated view model.
      this.DriverItemInitializer = new DriverItemInitializer(this);
    }

    public CarViewModel(Car car, string carColor, string localCarColor, IEnumerable<Driver> drivers, RaceParameters raceParameters, IEnumerable<Ghost> ghosts)
      : this(car, carColor, localCarColor, drivers)
      
    {
      // The race parameters object is kept by reference, not copied.
      _raceParameters = raceParameters;

      if (null != ghosts)
      {
        // Ghosts are added as writable copies, with null entries dropped, just as drivers are.
        foreach (Ghost ghost in ghosts.Where(x => null != x))
        {
          _ghosts.Add(ghost.CreateWritableCopy<Ghost>());
        }
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Static, so the option applies to every car at once; changing it raises no change
    /// notification on existing instances.
    /// </summary>
    public static bool UseShortNameDisplayOption { get; set; }

    [Browsable(false)]
    public string CarDisplayName
    {
      get
      {
        // Example: with the option off, car "7" shows "7". With it on and the current driver's
        // short name "ABC", it shows "ABC". If no driver matches CurrentCarDriverId, or that
        // driver's short name is null, it shows "7".
        if (!CarViewModel.UseShortNameDisplayOption)
        {
          return this._carNumber;
        }

        Driver firstDriver = this._drivers.FirstOrDefault(x=>x.Id == this.CurrentCarDriverId);
        return firstDriver?.ShortName ?? this._carNumber;

      }
    }

    [Browsable(false)]
    public long CurrentCarDriverId
    {
      get
      {
        return this._currentCarDriverId;
      }
      set
      {
        // Raises a change for CarDisplayName only, since that is the displayed value that depends
        // on the current driver.
        if (_currentCarDriverId != value)
        {
          _currentCarDriverId = value;
          OnPropertyChanged(nameof(CarDisplayName));
        }
      }
    }

    [Browsable(false)]
    public DriverItemInitializer DriverItemInitializer { get; private set; }

    [Browsable(false)]
    public long Id
    {
      get
      {
        return this._id;
      }
      set
      {
        if (_id != value)
        {
          _id = value;
          OnPropertyChanged(nameof(Id));
        }
      }
    }

    [Browsable(false)]
    public long EventId
    {
      get
      {
        return this._eventId;
      }
      set
      {
        if (_eventId != value)
        {
          _eventId = value;
          OnPropertyChanged(nameof(EventId));
        }
      }
    }

    [Category("Car")]
    [DisplayName("Car number")]
    [Description("The car number.")]
    [PropertyOrder(1)]
    [Browsable(true)]
    public string CarNumber
    {
      get
      {
        return this._carNumber;
      }
      set
      {
        if (_carNumber != value)
        {
          _carNumber = value;
          OnPropertyChanged(nameof(CarNumber));
        }
      }
    }

    [Category("Car")]
    [DisplayName("Team")]
    [Description("The team name.")]
    [PropertyOrder(2)]
    [Browsable(true)]
    public string TeamName
    {
      get
      {
        return this._teamName;
      }
      set
      {
        _teamName = value;
        OnPropertyChanged(nameof(TeamName));
      }
    }

    [Category("Car")]
    [DisplayName("Class")]
    [Description("The car class.")]
    [PropertyOrder(3)]
    [Browsable(true)]
    public string Category
    {
      get
      {
        return this._category;
      }
      set
      {
        if (_category != value)
        {
          _category = value;
          OnPropertyChanged(nameof(Category));
        }
      }
    }

    [Category("Car")]
    [DisplayName("Color")]
    [Description("The car color.")]
    [PropertyOrder(4)]
    [Browsable(true)]
    public Color Color
    {
      get
      {
        return this._color;
      }
      set
      {
        if (_color != value)
        {
          // ForeColor is recomputed from the new base colour value, and CarColorDisplay is
          // announced because it may return this colour.
          _color = value;
          this.ForeColor = CarColorHelper.GetForeColor(value);
          OnPropertyChanged(nameof(Color));
          OnPropertyChanged(nameof(CarColorDisplay));
        }
      }
    }

    [Category("Car")]
    [DisplayName("Custom Color")]
    [Description("The custom local car color.")]
    [PropertyOrder(5)]
    [Browsable(true)]
    public Color? LocalColor
    {
      get
      {
        return this._localColor;
      }
      set
      {
        if (_localColor != value)
        {
          _localColor = value;
          // Clearing the override recomputes the text colour from the base colour, which becomes
          // the displayed colour again.
          this.ForeColor = value.HasValue ? CarColorHelper.GetForeColor(value.Value) : CarColorHelper.GetForeColor(this._color);
          OnPropertyChanged(nameof(LocalColor));
          OnPropertyChanged(nameof(CarColorDisplay));
        }
      }
    }

    [Browsable(false)]
    public Color CarColorDisplay
    {
      get
      {
        // The local override, when present, wins over the base colour.
        if( !this._localColor.HasValue)
        {
          return this._color;
        }

        return this._localColor.Value;
      }
    }

    [Browsable(false)]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public string EditCarColor { get; set; }

    [Browsable(false)]
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    public string EditLocalCarColor { get; set; }

    [Browsable(false)]
    public Color ForeColor
    {
      get
      {
        return this._foreColor;
      }
      set
      {
        if (_foreColor != value)
        {
          _foreColor = value;
          OnPropertyChanged(nameof(ForeColor));
        }
      }
    }

    [Category("Driver")]
    [DisplayName("Drivers")]
    [Description("The car drivers.")]
    [PropertyOrder(5)]
    [Browsable(true)]
    public DriversViewModel Drivers
    {
      get { return _drivers; } 
      set
      {
        // Compares by reference, so swapping in a different collection always notifies, even if
        // its contents are equal.
        if (!ReferenceEquals(this._drivers, value))
        {
          _drivers = value;
          OnPropertyChanged(nameof(Drivers));
          // The display name depends on the driver list when short names are in use.
          OnPropertyChanged(nameof(CarDisplayName));
        }
      }
    }

    [Browsable(false)]
    public string Driver1 => this._drivers == null || _drivers.Count < 1 ? null : this._drivers[0]?.Name;
    [Browsable(false)]
    public string DriverShortName1 => this._drivers == null || _drivers.Count < 1 ? null : this._drivers[0]?.ShortName;
    [Browsable(false)]
    public string Driver2 => this._drivers == null || _drivers.Count < 2 ? null : this._drivers[1]?.Name;
    [Browsable(false)]
    public string DriverShortName2 => this._drivers == null || _drivers.Count < 2 ? null : this._drivers[1]?.ShortName;
    [Browsable(false)]
    public string Driver3 => this._drivers == null || _drivers.Count < 3 ? null : this._drivers[2]?.Name;
    [Browsable(false)]
    public string DriverShortName3 => this._drivers == null || _drivers.Count < 3 ? null : this._drivers[2]?.ShortName;
    [Browsable(false)]
    public string Driver4 => this._drivers == null || _drivers.Count < 4 ? null : this._drivers[3]?.Name;
    [Browsable(false)]
    public string DriverShortName4 => this._drivers == null || _drivers.Count < 4 ? null : this._drivers[3]?.ShortName;
    
    /// <summary>
    /// Null when no driver has CurrentCarDriverId, or when Drivers is null.
    /// </summary>
    [Browsable(false)]
    public string CurrentDriverShortName => this.Drivers?.FirstOrDefault(x => x.Id == this.CurrentCarDriverId)?.ShortName;

    [Category("Parameters")]
    [DisplayName("Laptime ref")]
    [Description("The reference laptime.")]
    [PropertyOrder(7)]
    [Browsable(true)]
    public double? DefaultLaptime
    {
      get
      {
        return this._defaultLapTime;
      }
      set
      {
        if (_defaultLapTime != value)
        {
          _defaultLapTime = value;
          OnPropertyChanged(nameof(DefaultLaptime));
        }
      }
    }

    [Category("Car")]
    [DisplayName("Pit position")]
    [Description(
      "The car position inside the pitlane. Between IN and FL, or between FL and OUT or between IN and OUT with FL before or after.")]
    [PropertyOrder(8)]
    [Browsable(true)]
    public CarPitStopPosition PitPosition
    {
      get { return this._pitPosition; }
      set
      {
        if (_pitPosition != value)
        {
          _pitPosition = value;
          OnPropertyChanged(nameof(PitPosition));
        }
      }
    }

    [Category("Car")]
    [DisplayName("In my team")]
    [Description("Indicates if the car is part of my team.")]
    [PropertyOrder(9)]
    [Browsable(true)]
    public bool IsInMyTeam
    {
      get { return this._isInMyTeam; }
      set
      {
        if (_isInMyTeam != value)
        {
          _isInMyTeam = value;
          OnPropertyChanged(nameof(IsInMyTeam));
          OnPropertyChanged(nameof(IsWatchReadOnly));
        }

        // Keeps my-team and enemy-to-follow exclusive. When this setter runs with true, it calls
        // the enemy setter with false, which neither calls back here nor touches Watch, so the two
        // setters do not recurse.
        if (_isEnemyToFollow && value)
        {
          this.IsEnemyToFollow = false;
        }

        // A car in my team must be watched; Watch is switched on if it is off. These two checks
        // run even when the team flag did not change.
        if (!_watch && value)
        {
          this.Watch = true;
        }
      }
    }

    [Category("Car")]
    [DisplayName("Enemy to follow")]
    [Description("Indicates if the car is an enemy to follow.")]
    [PropertyOrder(10)]
    [Browsable(true)]
    public bool IsEnemyToFollow
    {
      get { return this._isEnemyToFollow; }
      set
      {
        if (_isEnemyToFollow != value)
        {
          _isEnemyToFollow = value;
          OnPropertyChanged(nameof(IsEnemyToFollow));
          OnPropertyChanged(nameof(IsWatchReadOnly));
        }

        // Mirrors IsInMyTeam: turning this on clears the my-team flag and forces Watch on.
        if (_isInMyTeam && value)
        {
          IsInMyTeam = false;
        }
        if (!_watch && value)
        {
          Watch = true;
        }
      }

    }

    [Category("Car")]
    [DisplayName("Watch")]
    [Description("Only “watch” tagged cars can be displayed in graphs.")]
    [PropertyOrder(11)]
    [Browsable(true)]
    public bool Watch
    {
      get { return this._watch; }
      set
      {
        if (_watch != value)
        {
          // While the car is in my team or an enemy to follow, requests to turn Watch off are
          // silently ignored; turning it on is always accepted.
          if (_isInMyTeam || IsEnemyToFollow)
          {
            if (!value)
            {
              return;
            }
          }

          _watch = value;
          OnPropertyChanged(nameof(Watch));
        }
      }
    }

    [Category("Parameters")]
    [DisplayName("Laps stint")]
    [Description("Maximum number of laps for a full stint.")]
    [PropertyOrder(12)]
    [Browsable(true)]
    public int? LapStint
    {
      get
      {
        return this._lapStint;
      }
      set
      {
        if (_lapStint != value)
        {
          _lapStint = value;
          OnPropertyChanged(nameof(LapStint));
        }
      }
    }

    [Category("Parameters")]
    [DisplayName("Pitstop time")]
    [Description("Standard pitstop time in s (pitlane time excluded).")]
    [PropertyOrder(13)]
    [Browsable(true)]
    public double? PitStopTime
    {
      get
      {
        return this._pitStopTime;
      }
      set
      {
        if (_pitStopTime != value)
        {
          _pitStopTime = value;
          OnPropertyChanged(nameof(PitStopTime));
        }
      }
    }

    [Category("Parameters")]
    [DisplayName("Last pitstop time")]
    [Description("Last pitstop time in s (pitlane time excluded).")]
    [PropertyOrder(14)]
    [Browsable(true)]
    public double? LastPitStopTime
    {
      get
      {
        return this._lastPitStopTime;
      }
      set
      {
        if (_lastPitStopTime != value)
        {
          _lastPitStopTime = value;
          OnPropertyChanged(nameof(LastPitStopTime));
        }
      }
    }

    [Browsable(false)]
    public string ProviderId
    {
      get { return this._providerId; }
      // Assigned without change notification, unlike most other properties.
      set { _providerId = value; }
    }

    [Browsable(false)]
    public bool IsWatchReadOnly
    {
      get
      {
        // True exactly when Watch cannot be switched off, matching the guard in the Watch setter.
        return _isEnemyToFollow || _isInMyTeam;
      }
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Browsable(false)]
    public RaceParameters RaceParameters
    {
      get { return this._raceParameters; }
      set
      {
        // Reference comparison: assigning a different object with the same values still raises a
        // change.
        if (!ReferenceEquals(_raceParameters, value))
        {
          _raceParameters = value;
          OnPropertyChanged(nameof(RaceParameters));
        }
      }
    }

    [Category("Car")]
    [DisplayName("Tyre manufacturer")]
    [Description("The tyre manufacturer.")]
    [PropertyOrder(15)]
    [Browsable(true)]
    public string TyreManufacturer
    {
      get
      {
        return this._tyreManufacturer;
      }
      set
      {
        if (_tyreManufacturer != value)
        {
          _tyreManufacturer = value;
          OnPropertyChanged(nameof(TyreManufacturer));
        }
      }
    }

    [Browsable(false)]
    public bool IsSafetyCar
    {
      get
      {
        return this._isSafetyCar;
      }
      set
      {
        if (this._isSafetyCar != value)
        {
          this._isSafetyCar = value;
          OnPropertyChanged(nameof(IsSafetyCar));
        }
      }
    }

    [DisplayName("Ghosts")]
    [Description("Ghost cars definition")]
    [Category("Ghosts")]
    [PropertyOrder(16)]
    [Browsable(true)]
    public GhostsViewModel Ghosts
    {
      get
      {
        return this._ghosts;
      }
      set
      {
        if (!ReferenceEquals(_ghosts, value))
        {
          _ghosts = value;
          this.OnPropertyChanged(nameof(Ghosts));
        }
      }
    }

    #endregion
    #region Methods

    /// <summary>
    /// Call this after changing the contents of Drivers; the eight positional properties are
    /// computed and raise no events by themselves.
    /// </summary>
    public void NotifyDriversChanged()
    {
      OnPropertyChanged(nameof(Driver1));
      OnPropertyChanged(nameof(Driver2));
      OnPropertyChanged(nameof(Driver3));
      OnPropertyChanged(nameof(Driver4));
      OnPropertyChanged(nameof(DriverShortName1));
      OnPropertyChanged(nameof(DriverShortName2));
      OnPropertyChanged(nameof(DriverShortName3));
      OnPropertyChanged(nameof(DriverShortName4));
    }

    /// <summary>
    /// Updates this instance in place from a car, mostly through property setters, so bound views
    /// receive change notifications; a null car leaves everything unchanged. Existing Driver
    /// objects are reused where they match, which keeps the objects referenced elsewhere.
    /// </summary>
    public void CopyValueFromCar(Car car, IEnumerable<Driver> drivers, RaceParameters raceParameters, IEnumerable<Ghost> ghosts, string carColor, string localCarColor, bool createWritableCopy)
    {
      if (car == null)
      {
        return;
      }

      Id = car.Id;
      CarNumber = car.CarNumber;
      Category = car.Category;
      _providerId = car.ProviderId;

      #region Color init

      try
      {
        this.EditCarColor = car.Color;
        Color = (Color)ColorConverter.ConvertFromString(carColor ?? "#428AFF");
      }
      catch (Exception)
      {
        // A parse failure sets a transparent default colour here.
        Color = default;
      }

      try
      {
        this.EditLocalCarColor = localCarColor;
        LocalColor = string.IsNullOrEmpty(localCarColor) ? null : (Color)ColorConverter.ConvertFromString(localCarColor);
      }
      catch (Exception)
      {
        LocalColor = null;
      }

      #endregion

      EventId = car.EventId;
      TeamName = car.TeamName;
      DefaultLaptime = car.DefaultLapTime;
      PitPosition = car.PitPosition;
      // These three steps run in order, so the cross-guards decide the final state. Example: a car
      // with both flags true ends with IsInMyTeam false and IsEnemyToFollow true. Watch is
      // assigned last and, if either flag is set, its false value is ignored.
      IsInMyTeam = car.IsInMyTeam;
      IsEnemyToFollow = car.IsEnemyToFollow;
      Watch = car.Watch;
      LapStint = car.LapStint;
      PitStopTime = car.PitStopTime;
      LastPitStopTime = car.LastPitStopTime;
      TyreManufacturer = car.TyreManufacturer;
      IsSafetyCar = car.IsSafetyCar;

      // The driver list is changed only when a drivers sequence is supplied; a null sequence keeps
      // the current drivers.
      if (null != drivers)
      {
        if (this._drivers == null)
        {
          this.Drivers = new DriversViewModel();
        }

        foreach (Driver driver in drivers.Where(x => null != x).OrderBy(x => x.Order))
        {
          // Matches an existing driver by Id or by name, ignoring case, so a driver whose Id
          // changed is updated rather than duplicated. Unmatched drivers are added as new empty
          // objects and then filled in.
          Driver alreadyExistingDriver = this.Drivers.FirstOrDefault(x => x.Id == driver.Id || driver.Name.Equals(x.Name, StringComparison.InvariantCultureIgnoreCase));
          if (alreadyExistingDriver == null)
          {
            alreadyExistingDriver = new Driver();
            this.Drivers.Add(alreadyExistingDriver);
          }
          alreadyExistingDriver.Id = driver.Id;
          alreadyExistingDriver.Category = driver.Category;
          alreadyExistingDriver.Name = driver.Name;
          alreadyExistingDriver.Order = driver.Order;
          alreadyExistingDriver.ProviderId = driver.ProviderId;
          alreadyExistingDriver.IsUsed = driver.IsUsed;
          alreadyExistingDriver.ShortName = driver.ShortName;
          alreadyExistingDriver.DrivingTimeMaxTimeInRace = driver.DrivingTimeMaxTimeInRace;
          alreadyExistingDriver.DrivingTimeMaxTimeInWindow = driver.DrivingTimeMaxTimeInWindow;
          alreadyExistingDriver.DrivingTimeMinTimeInRace = driver.DrivingTimeMinTimeInRace;
          alreadyExistingDriver.DrivingTimeWindowSize = driver.DrivingTimeWindowSize;
          alreadyExistingDriver.Color = driver.Color;
          // The copied DriverColor is overwritten just below; the colour string decides it, with
          // the car's displayed colour when the string is empty.
          alreadyExistingDriver.DriverColor = driver.DriverColor;
          alreadyExistingDriver.DriverLineStyle = driver.DriverLineStyle;

          if (string.IsNullOrEmpty(alreadyExistingDriver.Color))
          {
            alreadyExistingDriver.DriverColor = this.CarColorDisplay;
          }
          else
          {
            alreadyExistingDriver.DriverColor = (Color)ColorConverter.ConvertFromString(alreadyExistingDriver.Color);
          }
        }

        // Removes drivers whose positive Id is absent from the incoming list. Drivers with an Id
        // of zero or less are kept, since they have not been stored yet. ToArray snapshots the
        // list so it can be changed inside the loop.
        foreach (Driver drv in this._drivers.ToArray())
        {
          if( drv.Id > 0 && drivers.Any(x=>null != x && x.Id == drv.Id) == false)
          {
            this.Drivers.Remove(drv);
          }
        }

        // Rebuilds the collection sorted by Order. With createWritableCopy set, the items become
        // fresh copies, so the objects reused above are swapped out.
        Driver[] newDrivers = this.Drivers.OrderBy(x => x.Order).ToArray();
        this.Drivers.Clear();
        foreach (Driver driver in newDrivers)
        {
          Drivers.Add(createWritableCopy ? driver.CreateWritableCopy<Driver>() : driver);
        }
        
        if( !this.Drivers.IsNullOrEmpty())
        {
          // The first driver in Order becomes current. The field is set directly, so no
          // CarDisplayName notification is raised here.
          this._currentCarDriverId = this.Drivers.First().Id;
        }
      }


      if( null != raceParameters )
      {
        // The first race parameters object is adopted by reference and asked to announce its
        // values. Later calls copy values into the existing object, so bindings to it stay valid.
        if ( null == this.RaceParameters )
        {
          this.RaceParameters = raceParameters;
          this.RaceParameters.NotifyPropertychanged();
        }
        else
        {
          this.RaceParameters.CopyValueFrom(raceParameters);
        }
      }


      if (null != ghosts)
      {
        // Ghosts are replaced with a new collection each time, not merged as drivers are.
        this.Ghosts = new GhostsViewModel();
        foreach (Ghost ghost in ghosts.Where(x => null != x))
        {
          this.Ghosts.Add(createWritableCopy ? ghost.CreateWritableCopy<Ghost>() : ghost);
        }
      }
    }

    /// <summary>
    /// Builds an independent copy whose drivers, ghosts and race parameters do not share objects
    /// with this one.
    /// </summary>
    public CarViewModel Duplicate()
    {
      // The initializer writes fields directly, bypassing the setters, so the copy raises no
      // notifications and the flag guards are not re-run; flag combinations are copied exactly as
      // they are.
      CarViewModel copy = new CarViewModel()
      {
        _id = this.Id, 
        _carNumber = this.CarNumber,
        _category = this.Category,
        _color = this.Color,
        _localColor = this.LocalColor,
        _foreColor = this._foreColor,
        _eventId = this.EventId,
        _teamName = this.TeamName,
        _defaultLapTime = this.DefaultLaptime,
        _pitPosition = this.PitPosition,
        _providerId = this._providerId,
        _isInMyTeam = this._isInMyTeam,
        _isEnemyToFollow = this._isEnemyToFollow,
        _watch = this._watch, 
        _lapStint = this._lapStint,
        _pitStopTime = this._pitStopTime,
        _lastPitStopTime = this._lastPitStopTime,
        _raceParameters = this._raceParameters?.Clone() ?? RaceParameters.CreateDefaultInstace(),
        _currentCarDriverId = this._currentCarDriverId,
        _tyreManufacturer = this._tyreManufacturer,
        _isSafetyCar = this._isSafetyCar,
        EditCarColor = this.EditCarColor,
        EditLocalCarColor = this.EditLocalCarColor,
      };

      // Drivers are re-sorted by Order and copied; if this list is null, the copy keeps the empty
      // list created by the default constructor.
      if( null != this.Drivers )
      {
        copy._drivers = new DriversViewModel();
        foreach (Driver driver in this.Drivers.Where(x => null != x).OrderBy(x => x.Order))
        {
          copy._drivers.Add(driver.CreateWritableCopy<Driver>());
        }
      }

      // Created for the copy itself, so editing the copy's drivers does not refer back to the
      // original car.
      copy.DriverItemInitializer = new DriverItemInitializer(copy);

      if (null != this.Ghosts)
      {
        copy._ghosts = new GhostsViewModel();
        foreach (Ghost ghost in this.Ghosts.Where(x => null != x))
        {
          copy._ghosts.Add(ghost.CreateWritableCopy<Ghost>());
        }
      }



      return copy;
    }
    
    /// <summary>
    /// Returns the three pit-position values the editor offers, in this order.
    /// </summary>
    public ICollection<CarPitStopPosition> GetValues()
    {
      return new[] {CarPitStopPosition.None, CarPitStopPosition.IN_PIT_FL_OUT, CarPitStopPosition.FL_IN_PIT_OUT};
    }

    #endregion

    /// <summary>Colour of the car's class (shown in the car editor).</summary>
    public System.Windows.Media.Color? BestClassColor { get; set; }

    /// <summary>The event track has its finish line outside the pit in/out section.</summary>
    public bool IsFLoutsideINOUT { get; set; }
  }
}
