/*
 * Holds the LorroRixConfig and declares saving and loading it.
 */
using Atom.Mvp;
using LorroRix.ObjectData;

namespace LorroRix.IService
{
    public interface IServiceConfig : Atom.Mvp.IService
    {
        LorroRixConfig Config { get; set; }
        void SaveConfig();
        void LoadConfig();
    }
}
