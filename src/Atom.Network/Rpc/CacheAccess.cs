/*
 * Cache behaviour a message asks for: none, read through the cache, or invalidate contexts.
 */
namespace Atom.Network.Rpc
{
    public enum CacheAccess
    {
        None   = 0,
        Read   = 1,
        Invalidate = 2
    }
}
