/*
 * Languages for the user interface. Each member's Value attribute holds its culture name, for
 * example French holds "fr-FR". English is 0.
 */
using Atom.Core.Attributes;

namespace LorroRix.StaticData
{
    public enum Language
    {
        [Value("en-US")]
        English = 0,
        [Value("fr-FR")]
        French = 1,
        [Value("de-DE")]
        German = 2,
        [Value("it-IT")]
        Italian = 3,
        [Value("pt-PT")]
        Portuguese = 4,
        [Value("es-ES")]
        Spanish = 5
    }
}
