/*
 * Audio sampling rates. Each member's Value attribute holds the rate in hertz, and its Display
 * name holds the kHz label.
 */
using Atom.Core.Attributes;
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    public enum SamplingRate
    {
        [Value(8000)]
        [Display(Name = "8kHz")]
        Sampling8000 = 0,
        [Value(16000)]
        [Display(Name = "16kHz")]
        Sampling16000 = 1
    }
}
