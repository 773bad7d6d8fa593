/*
 * States of a video stream's recording. Unknown (0) is the only member with a Display name, and
 * that name is empty.
 */
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    public enum VideoStreamStatus
    {
        [Display(Name = "")]
        Unknown = 0,
        NotRegistered = 1,
        Stopped = 2,
        Starting = 3,
        Recording = 4,
        Retrying = 5,
        Error = 6,

    }
}
