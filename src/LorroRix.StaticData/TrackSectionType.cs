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

    }
}
