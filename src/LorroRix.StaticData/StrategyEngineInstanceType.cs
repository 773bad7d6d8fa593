/*
 * Strategy engine kinds, each shown by its Display name.
 */
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    /// <summary>
    /// Explicit numbers keep stored kinds stable, and Not_Defined is 0.
    /// </summary>
    public enum StrategyEngineInstanceType
    {
        [Display(Name = "Not Defined")]
        Not_Defined = 0,
        [Display(Name = "Custom")]
        Custom = 1,
        [Display(Name = "Endurance")]
        Endurance = 2,
        [Display(Name = "ZENVETOR")]
        Zenvetor = 3,
    }
}
