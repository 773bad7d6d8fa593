/*
 * Holds the server configuration in memory under the base lock, storing and returning clones
 * rather than the held instance. GetConfig gives null when nothing is held. Deletion sets the
 * value to null. This class calls no write method.
 */
namespace LorroRix.Client.IService.DataManager
{
    using Atom.Core;
    using Atom.Mvp;
    using LorroRix.ObjectData;

    public class ConfigServerManager : DataManager<LorroRixConfig>, IConfigServerManager
    {
        public ConfigServerManager() : base()
        {
        }

        public LorroRixConfig GetConfig()
        {
            lock (this.Lock)
            {
                return this.Value?.Clone() as LorroRixConfig;
            }
        }

        public void SetConfig(LorroRixConfig config, bool isAdmin)
        {
            if (config == null) return;

            lock (this.Lock)
            {
                // Only admin callers run CheckUrlDatabase, and it runs on the caller's object
                // before the clone is taken.
                if (isAdmin) config.CheckUrlDatabase();

                this.Value = config.Clone() as LorroRixConfig;
            }
        }

        public void DeleteConfig()
        {
            lock (this.Lock)
            {
                this.Value = null;
            }
        }
    }
}
