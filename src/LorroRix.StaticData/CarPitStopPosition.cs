/*
 * Orders of pit events for a car. The type converter makes property editors offer only the
 * positions the edited object supplies, and None (-1) marks that no position is known. The Display
 * names match the member names.
 */
using LorroRix.StaticData.TypeConverters;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    [TypeConverter(typeof(CarPitStopPositionTypeConverter))]
    public enum CarPitStopPosition
    {
        [Display(Name = "IN_FL_PIT_OUT")]
        IN_FL_PIT_OUT = 0,
        [Display(Name = "IN_PIT_FL_OUT")]
        IN_PIT_FL_OUT = 1,
        [Display(Name = "FL_IN_PIT_OUT")]
        FL_IN_PIT_OUT = 3,

        /// <summary>
        /// No known position.
        /// </summary>
        None = -1,

    }
}
