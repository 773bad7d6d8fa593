/*
 * Stages and outcomes of an audio analysis, from opening the file through speech to text and
 * setting a text message, or an error.
 */
using System.ComponentModel.DataAnnotations;

namespace LorroRix.StaticData
{
    public enum AudioAnalysisStatus
    {
        [Display(Name = "")]
        None = 0,
        CantOpenFile = 1,
        GetAudioLevel = 2,
        GetAudioLevelEdges = 3,
        GetTextFromSpeech = 4,
        SetTextMessage = 5,
        Error = 6,

    }
}
