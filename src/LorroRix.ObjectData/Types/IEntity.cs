/*
 * Entity identified by an untyped, settable Key, with a read-only IsNewEntity flag.
 */
namespace LorroRix.ObjectData.Types
{
    public interface IEntity
    {
        bool IsNewEntity { get; }
        object Key { get; set; }
    }
}
