/*
 * Declares, as interfaces only, the data the strategy engines work with: event, session, track,
 * drivers and their limits, cars and race parameters, laps, car results, custom fields and values,
 * and custom view layouts. Objects refer to each other mostly by id. A few members return another
 * interface instead: ISeCar.Drivers, ISeCar.CarParameters, ISeDriver.DriverParameters and
 * ISeCustomView.Items. Only some members have setters; the others are read-only through these
 * interfaces.
 */
namespace LorroRix.StrategyEngine.ISe.Model;

// What the strategy engines read from the client (and write back through the proxies). Times are in
// seconds, passing times in milliseconds; the implementers convert from their wire units.

public interface ISeEvent
{
    long Id { get; }
    DateTime DateEvent { get; }
}

/// <summary>
/// DurationType takes the values 0, 1, 2 and 4, so Both is not the sum of Distance and Duration as
/// flags.
/// </summary>
public interface ISeSession
{
    long Id { get; }
    ISeSessionTypeEnum SessionType { get; }
    ISeDurationTypeEnum DurationType { get; }
    /// <summary>Race distance, in laps.</summary>
    int SessionDistance { get; }
    /// <summary>Race duration, in seconds.</summary>
    int SessionDuration { get; }
}

/// <summary>
/// Length, DistanceIn and DistanceOut are whole numbers, while the times, ratios and speed are
/// doubles.
/// </summary>
public interface ISeTrack
{
    long Id { get; }
    string Name { get; }
    int Length { get; }
    double Laptime { get; }
    double DriveThroughLostTime { get; }
    int DistanceIn { get; }
    int DistanceOut { get; }
    double RatioIN { get; }
    double RatioOUT { get; }
    /// <summary>In m/s.</summary>
    double PitlaneSpeed { get; }
    bool IsFLoutsideINOUT { get; }
    double TimePitlane { get; }
    double TimeInPitlane { get; }
    double TimeOutPitlane { get; }
    double TimeTrackInRefCircuit { get; }
    double TimeTrackOutRefCircuit { get; }
}

/// <summary>
/// All four driving-time limits are nullable, so a missing limit is null rather than 0.
/// </summary>
public interface ISeDriverParameters
{
    double? DrivingTimeWindowSize { get; }
    double? DrivingTimeMaxTimeInWindow { get; }
    double? DrivingTimeMaxTimeInRace { get; }
    double? DrivingTimeMinTimeInRace { get; }
    long DriverId { get; }
}

public interface ISeDriver
{
    long Id { get; set; }
    long CarId { get; set; }
    string Name { get; }
    string Class { get; set; }
    int Order { get; set; }
    bool IsUsed { get; set; }
    string ProviderId { get; }
    string ShortName { get; set; }
    ISeDriverParameters DriverParameters { get; }
}

/// <summary>
/// LapTimeRef can be null; LapTimeRefSource, an ISeParameterSourceEnum, is Car, Class, Track or
/// NotDefined.
/// </summary>
public interface ISeRaceParameters
{
    long CarId { get; }
    double? LapTimeRef { get; }
    ISeParameterSourceEnum LapTimeRefSource { get; }
    int LapStint { get; }
    double PitStopTime { get; }
    double LastPitStopTime { get; }
    /// <summary>In seconds.</summary>
    double StintDuration { get; }
    bool EndRaceMode { get; }
}

/// <summary>
/// DefaultLapTime is nullable. PitPosition takes the ISePitPositionEnum values, whose comments say
/// which lap holds a stop.
/// </summary>
public interface ISeCar
{
    long Id { get; }
    string CarNumber { get; }
    string TeamName { get; }
    string Class { get; }
    IEnumerable<ISeDriver> Drivers { get; }
    double? DefaultLapTime { get; }
    ISePitPositionEnum PitPosition { get; }
    bool Watch { get; }
    ISeRaceParameters CarParameters { get; }
}

/// <summary>
/// Laptime and RaceTime are in seconds and PassingTimeMs in milliseconds: a lap of 1:23.456 has
/// Laptime 83.456. Yellow, FCY, slow-zone and safety-car flags each have a matching percentage,
/// while IsGreen and IsRed have none.
/// </summary>
public interface ISeLap
{
    int LapNumber { get; set; }
    long CarId { get; set; }
    string CarNumber { get; set; }
    double Laptime { get; set; }
    long PassingTimeMs { get; set; }
    double RaceTime { get; set; }
    long DriverId { get; set; }
    string DriverName { get; set; }
    bool IsSpecialLap { get; }
    bool IsCurrentRunningLap { get; }
    bool IsUsed { get; set; }
    bool IsRetired { get; }
    int IsRetiredLapNumber { get; }
    bool IsRunning { get; }
    double PitInRacetime { get; set; }
    double PitOutRacetime { get; set; }
    int NbPitStop { get; set; }
    bool PowerModeAttackOn { get; set; }
    double PowerModeAttackDuration { get; set; }
    bool PowerModeFanboostOn { get; set; }
    double PowerModeFanboostDuration { get; set; }
    double PitTime { get; set; }
    double PowerModeAttackPercentage { get; set; }
    double PowerModeFanboostPercentage { get; set; }
    bool IsGreen { get; }
    bool IsYellow { get; }
    double PercentageYellow { get; }
    bool IsFCY { get; }
    double PercentageFCY { get; }
    bool IsSlowZone { get; }
    double PercentageSlowZone { get; }
    bool IsSafetyCar { get; }
    double PercentageSafetyCar { get; }
    bool IsRed { get; }
}

/// <summary>
/// Rank and every single time here are nullable, so readers must handle null; the two sector arrays
/// are plain sequences.
/// </summary>
public interface ISeCarResult
{
    long CarId { get; }
    string CarNumber { get; }
    int? Rank { get; }
    double? BestLaptime { get; }
    double? BestOverallLaptime { get; }
    IEnumerable<double> BestCarSectorArray { get; }
    IEnumerable<double> BestOverallSectorArray { get; }
    double? Diff { get; }
    double? Gap { get; }
    bool IsRetired { get; }
    double? MovingAverageLaptime { get; }
    double? IdealLaptime { get; }
}

public interface ISeCustomField
{
    long Id { get; set; }
    long EventId { get; set; }
    string Name { get; set; }
    string Description { get; set; }
    ISeCustomFieldValueTypeEnum ValueType { get; set; }
    ISeCustomFieldParentTypeEnum ParentType { get; set; }
    string DefaultStringValue { get; set; }
    double? DefaultNumberValue { get; set; }
    double? DefaultTimespanValue { get; set; }
    string DisplayFormat { get; set; }
    IEnumerable<string> EnumValues { get; set; }
}

/// <summary>
/// Besides EventId, a value's owner is set through the nullable CarId, SessionId and LapNumber.
/// CustomFieldId names the field it belongs to.
/// </summary>
public interface ISeCustomValue
{
    long Id { get; set; }
    long CustomFieldId { get; set; }
    long EventId { get; set; }
    long? CarId { get; set; }
    long? SessionId { get; set; }
    int? LapNumber { get; set; }
    string StringValue { get; set; }
    double? NumberValue { get; set; }
    double? TimespanValue { get; set; }
}

/// <summary>
/// Position and size are ints while FontSize is a double, and the colours are kept as strings.
/// </summary>
public interface ISeDisplayItemInformation
{
    Guid Id { get; set; }
    int LocationX { get; set; }
    int LocationY { get; set; }
    int Width { get; set; }
    int Height { get; set; }
    string BackColorArgb { get; set; }
    string ForeColorArgb { get; set; }
    string FontFamilyName { get; set; }
    double FontSize { get; set; }
    ISeFontStyleEnum FontStyle { get; set; }
    ISeFontStretchEnum FontStretch { get; set; }
    ISeFontWeightEnum FontWeight { get; set; }
    int ZOrder { get; set; }
    int TabOrder { get; set; }
}

/// <summary>
/// Binds a display item to a custom field through CustomFieldId.
/// </summary>
public interface ISeDisplayFieldInformation : ISeDisplayItemInformation
{
    long CustomFieldId { get; set; }
    ISeViewItemTypeEnum ViewItemType { get; set; }
}

public interface ISeDisplayLabelInformation : ISeDisplayItemInformation
{
    string LabelText { get; set; }
}

public interface ISeDisplayImageInformation : ISeDisplayItemInformation
{
    byte[] Image { get; set; }
}

/// <summary>
/// Items are split by kind into three sequences with getters only; ISeCustomView has one Add method
/// per kind.
/// </summary>
public interface ISeDisplayItemCollection
{
    IEnumerable<ISeDisplayFieldInformation> CustomFields { get; }
    IEnumerable<ISeDisplayImageInformation> Images { get; }
    IEnumerable<ISeDisplayLabelInformation> Labels { get; }
}

public interface ISeCustomView
{
    long Id { get; set; }
    long EventId { get; set; }
    string Name { get; set; }
    ISeDisplayItemCollection Items { get; set; }
    void AddDisplayFieldInformation(ISeDisplayFieldInformation displayField);
    void AddDisplayImageInformation(ISeDisplayImageInformation displayImage);
    void AddDisplayLabelInformation(ISeDisplayLabelInformation displayLabel);
}
