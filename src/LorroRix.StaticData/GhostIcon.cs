/*
 * Icons for ghost markers. The Value attribute of each member maps it to an SVG file name, and
 * every Description is empty. Members without an explicit number count from 0, so Fuel1 is 0 and
 * IconC is 8, while None is -1.
 */
using Atom.Core.Attributes;
using System.ComponentModel;

namespace LorroRix.StaticData
{
    public enum GhostIcon
    {
        [Description(""), Value("Ghost_Fuel1.svg")]
        Fuel1,
        [Description(""), Value("Ghost_Fuel2.svg")]
        Fuel2,
        [Description(""), Value("Ghost_Tyre1.svg")]
        Tyre1,
        [Description(""), Value("Ghost_Tyre2.svg")]
        Tyre2,
        [Description(""), Value("Ghost_Tyre3.svg")]
        Tyre3,
        [Description(""), Value("Ghost_Tyre4.svg")]
        Tyre4,
        [Description(""), Value("Ghost_A.svg")]
        IconA,
        [Description(""), Value("Ghost_B.svg")]
        IconB,
        [Description(""), Value("Ghost_C.svg")]        
        IconC,
        /// <summary>
        /// No icon chosen.
        /// </summary>
        None = -1
    }
}
