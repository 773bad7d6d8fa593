using LorroRix.StaticData.TypeConverters;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    /// <summary>
    /// The numbers jump from 1 to 3, so stored values must keep their explicit numbers and not be
    /// renumbered.
    /// </summary>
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
        /// <summary>
        /// Finish line between the pit stop and the pit exit.
        /// </summary>
        Middle = IN_PIT_FL_OUT,

        // Names the data streams and views use for the same positions: Before (finish line before
        // the box), After (after the box), the line outside the pit lane, and no known position.
        Unknown = None, NO_CHANGE_MADE = None,
        Before = IN_FL_PIT_OUT, AfterExit = IN_FL_PIT_OUT,
        After = IN_PIT_FL_OUT, BatLap = IN_PIT_FL_OUT, IntoPitGarage = IN_PIT_FL_OUT, Stop = IN_PIT_FL_OUT, Box = IN_PIT_FL_OUT,
        DuringPitStop = IN_PIT_FL_OUT,
        FLoutsideINOUT = FL_IN_PIT_OUT, Lane = FL_IN_PIT_OUT, OutOfPit = FL_IN_PIT_OUT, Full = FL_IN_PIT_OUT, BeforeEnter = FL_IN_PIT_OUT,
        EntryLine = FL_IN_PIT_OUT
    }
}
