using System.Collections.Generic;

namespace LorroRix.Client.View
{
    /// <summary>
    /// Texts of the views by resource key; an unknown key reads as itself.
    /// </summary>
    public sealed class ResReader
    {
        private static readonly Dictionary<string, string> Texts = new()
        {
            ["Module_Client_GridStints_Title"] = "Stints",
        };

        public static ResReader Reader { get; } = new ResReader();

        public string GetString(string key) => Texts.TryGetValue(key, out string text) ? text : key;
    }
}
