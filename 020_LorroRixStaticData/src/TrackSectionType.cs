using LorroRix.StaticData.TypeConverters;
using System.ComponentModel;

namespace LorroRix.StaticData
{
    /// <summary>
    /// The converter takes its choices from the edited object. Implicit numbers depend on the order
    /// of the members.
    /// </summary>
    [TypeConverter(typeof(TrackSectionTypeConverter))]
    public enum TrackSectionType
    {
        Intermediary,
        Speed,
        Acceleration,
        FinishLine,
        FinishLineBox,
        IN,
        OUT,
        Section,
        Marker,
        PacelapSection,
        CordonSection,
        /// <summary>
        /// Section of former tracks, removed by the database migration.
        /// </summary>
        OPTIONAL,
        // The pit lane drawn on the map, and the reference kind the views show.
        PitLane,
        KotRefComplete,

        // Names the track model uses for the same sections.
        IntermediateSection = Intermediary,
        SpeedSection = Speed,
        DecelerationSection = Acceleration,
        PitinSection = IN,
        PitoutSection = OUT,
        FL = FinishLine,
        // Names the track editor and position service use for the same sections.
        StartFinish = FinishLine,
        BoxInput = IN,
        BoxOutput = OUT,
        DetectionLoop = Marker,
        TrackStart = Intermediary,
        TrackSectionInOut = OUT,
        TrackSectionTransistion = IN,
        TrackSectionZone = CordonSection
    }
}
