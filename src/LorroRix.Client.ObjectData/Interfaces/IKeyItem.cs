/*
 * Exposes a read-only string Key, with nullable annotations disabled here.
 */
#nullable disable

namespace LorroRix.Client.ObjectData.Interfaces
{
    public interface IKeyItem
    {
        string Key { get; }
    }
}
