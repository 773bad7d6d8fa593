/*
 * Holds the configured port number; Json.NET skips AutoUpdateEnabled when serializing or
 * deserializing this object.
 */
using Newtonsoft.Json;

namespace LorroRix.Addin.MenuGui
{
    internal class ConfigMenuParameters
    {
        public int PortNumber { get; set; }
        
        [JsonIgnore]
        public bool AutoUpdateEnabled { get; set; }
    }
}
