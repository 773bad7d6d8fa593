/*
 * Holds the add-in's settings (currently only a local port number that defaults to 9000) and saves
 * them as JSON to a file in the per-user folder that PathHelper returns. SaveConfig writes the
 * whole object. LoadConfig copies values from the file into the existing instance, so a missing or
 * empty file, or one that deserializes to null, leaves the defaults unchanged.
 */
using Newtonsoft.Json;
using LorroRix.Addin.Utils;
using System.IO;
using System.Runtime.Serialization;

namespace LorroRix.Addin
{
    [DataContract]
    public class LorroRixAddinConfig
    {
        public const string FileName = "LorroRixAddin.config";
        public LorroRixAddinConfig() { }

        [DataMember(Order = 1)]
        public int PortNumber { get; set; } = 9000;

        public void SaveConfig()
        {
            var filePath = Path.Combine(PathHelper.GetAppLocalPath(), FileName);
            var json = JsonConvert.SerializeObject(this);
            if (!string.IsNullOrEmpty(json))
            {
                File.WriteAllText(filePath, json);
            }
        }

        public void LoadConfig()
        {
            var filePath = Path.Combine(PathHelper.GetAppLocalPath(), FileName);
            if (File.Exists(filePath))
            {
                var json = File.ReadAllText(filePath);
                if (!string.IsNullOrEmpty(json))
                {
                    var config = JsonConvert.DeserializeObject<LorroRixAddinConfig>(json);
                    if (config != null)
                    {
                        // Only PortNumber is copied back, so any new DataMember needs its own
                        // assignment here or it will not survive a reload.
                        this.PortNumber = config.PortNumber;
                    }
                }
            }
        }
    }
}
