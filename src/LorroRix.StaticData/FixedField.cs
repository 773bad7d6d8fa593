/*
 * Fixed fields that can be shown for a car, such as position, stint laps and the gaps to nearby
 * cars or class leaders. Each member carries two attributes: a Value with a short code, and a
 * Display name built from that code and a longer label.
 */
using Atom.Core.Attributes;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    public enum FixedField
    {
        /// <summary>
        /// None is the only member whose Value is empty and whose Display name has no '#' code.
        /// </summary>
        [Value("")]
        [Display(Name = "None")]
        None = 0,
        /// <summary>
        /// The Display name is '#', the Value code, a tab, then the label: CarNumber has code "Car"
        /// and shows "#Car\tCar Number".
        /// </summary>
        [Value("Car")]
        [Display(Name = "#Car\tCar Number")]
        CarNumber = 1,
        [Display(Name = "#SN\tDriver Short Name")]
        [Value("SN")]
        DrvShortName = 2,
        [Display(Name = "#GapL\tGap to Leader")]
        [Value("GapL")]
        GapLeader = 3,
        [Display(Name = "#GapCL\tGap to Class Leader")]
        [Value("GapCL")]
        GapClassLeader = 4,
        [Display(Name = "#GapF\tGap to Car in front")]
        [Value("GapF")]
        DiffCarFront = 5,
        [Display(Name = "#GapB\tGap to Car behind")]
        [Value("GapB")]
        DiffCarBehind = 6,
        [Display(Name = "#GapCF\tGap to next Car of Class in front")]
        [Value("GapCF")]
        DiffClassCarFront = 7,
        [Display(Name = "#GapCB\tGap to next Car of Class behind")]
        [Value("GapCB")]
        DiffClassCarBehind = 8,
        [Display(Name = "#Pos\tPosition")]
        [Value("Pos")]
        Position = 9,
        [Display(Name = "#PosC\tPosition in Class")]
        [Value("PosC")]
        PositionClass = 10,
        [Display(Name = "#Laps\tLaps done in Stint")]
        [Value("Laps")]
        LapStintDone = 11,        
        [Display(Name = "#Todo\tLaps to do in Stint")]
        [Value("Todo")]
        LapStintTodo = 12,

    }
}
