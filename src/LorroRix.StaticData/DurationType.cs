/*
 * How a session's length is set: in laps, in minutes, or both. DurationTypeTypeConverter returns
 * the Display names below when it turns a value into a string.
 */
using LorroRix.StaticData.TypeConverters;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    [TypeConverter(typeof(DurationTypeTypeConverter))]
    public enum DurationType
    {
        [Display(Name = "Not Defined")]
        Not_Defined = 0,
        [Display(Name = "Distance (laps)")]
        Distance = 1,
        [Display(Name = "Duration (mn)")]
        Duration = 2,
        [Display(Name = "Duration (mn) and Distance (laps)")]
        DurationAndDistance = 4,

    }
}
