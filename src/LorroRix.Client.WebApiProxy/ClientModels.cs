/*
 * Data models that the Web API's JSON replies decode into, several of which also implement the
 * strategy engine's ISe interfaces so API results can go straight to the engine. Enum members
 * travel as their names through StringEnumConverter. The explicit interface members turn the API's
 * nullable values into engine values, using 0, false or a neutral enum value when the reply leaves
 * a field out, and converting units where they differ.
 */
using LorroRix.StrategyEngine.ISe;
using LorroRix.StrategyEngine.ISe.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RaceParameters = LorroRix.Client.WebApiProxy.Model.RaceParameters;

// Models of the Web API that no generated file held, in the shape the client serves them (times in
// ms, durations in minutes); their ISe members convert as the client's own models do.
namespace LorroRix.Client.WebApiProxy
{
    public enum DisplayFieldInformationFontStyle { Normal = 0, Italic = 1, Oblique = 2 }
    public enum DisplayImageInformationFontStyle { Normal = 0, Italic = 1, Oblique = 2 }
    public enum DisplayLabelInformationFontStyle { Normal = 0, Italic = 1, Oblique = 2 }

    /// <summary>
    /// Only IN_PIT_CH_OUT and CH_IN_PIT_OUT have an engine counterpart; see the ISeCar.PitPosition
    /// mapping below.
    /// </summary>
    public enum CarPitStopPosition { IN_CH_PIT_OUT = 0, IN_PIT_CH_OUT = 1, CH_IN_PIT_OUT = 2 }
    public enum SessionSessionType { Not_Defined = 0, Practice = 1, Qualification = 2, Race = 3 }
    /// <summary>
    /// Values are set explicitly and 3 is unused, so DurationAndDistance is 4.
    /// </summary>
    public enum SessionDurationType { Not_Defined = 0, Distance = 1, Duration = 2, DurationAndDistance = 4 }
    public enum CustomFieldValueType { String = 0, Number = 1, Timespan = 2, Enumeration = 3 }

    public class Car : ISeCar
    {
        public long Id { get; set; }
        public string CarNumber { get; set; }
        public string TeamName { get; set; }
        public string Class { get; set; }
        public string Color { get; set; }
        public List<Driver> Drivers { get; set; }
        public double? DefaultLapTime { get; set; }
        public string ProviderId { get; set; }
        /// <summary>
        /// The position is read and written as its name, such as "IN_PIT_CH_OUT", not as a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public CarPitStopPosition? PitPosition { get; set; }
        public bool? IsInMyTeam { get; set; }
        public bool? IsEnemyToFollow { get; set; }
        public bool? Watch { get; set; }
        public int? LapStint { get; set; }
        public double? PitStopTime { get; set; }
        public double? LastPitStopTime { get; set; }
        public RaceParameters CarParameters { get; set; }
        public string TyreManufacturer { get; set; }
        public long? EventId { get; set; }

        /// <summary>
        /// The list is handed over as is through a reference conversion, not copied; a null list
        /// stays null.
        /// </summary>
        IEnumerable<ISeDriver> ISeCar.Drivers => Drivers;
        /// <summary>
        /// IN_PIT_CH_OUT gives PIT_IN and CH_IN_PIT_OUT gives PIT_OUT; IN_CH_PIT_OUT and a missing
        /// position both give NEITHER_POSITION.
        /// </summary>
        ISePitPositionEnum ISeCar.PitPosition => PitPosition switch
        {
            CarPitStopPosition.IN_PIT_CH_OUT => ISePitPositionEnum.PIT_IN,
            CarPitStopPosition.CH_IN_PIT_OUT => ISePitPositionEnum.PIT_OUT,
            _ => ISePitPositionEnum.NEITHER_POSITION,
        };
        /// <summary>
        /// A missing watch flag counts as not watched.
        /// </summary>
        bool ISeCar.Watch => Watch ?? false;
        ISeRaceParameters ISeCar.CarParameters => CarParameters;
    }

    public class Session : ISeSession
    {
        /// <summary>
        /// Every Session member is nullable, unlike Car; the ISe members below turn a missing Id,
        /// distance or duration into 0.
        /// </summary>
        public long? Id { get; set; }
        public string Name { get; set; }
        public DateTime? DateSession { get; set; }
        public string Description { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public SessionSessionType? SessionType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public SessionDurationType? DurationType { get; set; }
        public int? SessionDistance { get; set; }
        /// <summary>In minutes; the engine gets seconds.</summary>
        public int? SessionDuration { get; set; }
        public double? RefPointLatitudeLive { get; set; }
        public double? RefPointLongitudeLive { get; set; }
        public long? EventId { get; set; }

        long ISeSession.Id => Id ?? 0;
        ISeSessionTypeEnum ISeSession.SessionType => SessionType.ConvertEnum<ISeSessionTypeEnum>();
        ISeDurationTypeEnum ISeSession.DurationType => DurationType.ConvertEnum<ISeDurationTypeEnum>();
        int ISeSession.SessionDistance => SessionDistance ?? 0;
        /// <summary>
        /// Minutes to seconds: 90 gives 5400, and a missing duration gives 0.
        /// </summary>
        int ISeSession.SessionDuration => (SessionDuration ?? 0) * 60;
    }

    public class CustomField : ISeCustomField
    {
        public long Id { get; set; }
        public long EventId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public CustomFieldValueType ValueType { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public CustomFieldParentType ParentType { get; set; }
        public string DefaultStringValue { get; set; }
        public double? DefaultNumberValue { get; set; }
        public double? DefaultTimespanValue { get; set; }
        public string DisplayFormat { get; set; }
        public List<string> EnumValues { get; set; }

        /// <summary>
        /// Both directions go through ConvertEnum, so the engine can read and set the value type
        /// while it is stored as the API enum.
        /// </summary>
        ISeCustomFieldValueTypeEnum ISeCustomField.ValueType { get => ValueType.ConvertEnum<ISeCustomFieldValueTypeEnum>(); set => ValueType = value.ConvertEnum<CustomFieldValueType>(); }
        ISeCustomFieldParentTypeEnum ISeCustomField.ParentType { get => ParentType.ConvertEnum<ISeCustomFieldParentTypeEnum>(); set => ParentType = value.ConvertEnum<CustomFieldParentType>(); }
        /// <summary>
        /// The setter copies the engine's sequence into a new list; null stays null.
        /// </summary>
        IEnumerable<string> ISeCustomField.EnumValues { get => EnumValues; set => EnumValues = value?.ToList(); }
    }

    /// <summary>
    /// One row per car and lap as gapslapbylap returns it; it has no engine interface and is only
    /// decoded.
    /// </summary>
    public class CarGap
    {
        public int LapNumber { get; set; }
        public long CarId { get; set; }
        public string CarNumber { get; set; }
        public long DriverId { get; set; }
        public string DriverName { get; set; }
        public string TeamName { get; set; }
        public string Category { get; set; }
        public int? Rank { get; set; }
        public double? Diff { get; set; }
        public double? Gap { get; set; }
        public long SessionId { get; set; }
    }
}
