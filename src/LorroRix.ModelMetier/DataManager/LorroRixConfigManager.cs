/*
 * Config manager for LorroRixConfig that adds no members; its behaviour comes from the
 * DataManagerXml base.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.IService.DataManager;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.ModelMetier.DataManager
{
    public class LorroRixConfigManager : DataManagerXml<LorroRixConfig>, ILorroRixConfigManager<LorroRixConfig>
    {
        
    }
}
