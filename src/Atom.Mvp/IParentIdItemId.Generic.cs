/*
 * Generic pair of a parent id and an item id.
 */
namespace Atom.Mvp
{
    public interface IParentIdItemId<P, I>
    {
        P ParentId { get; }

        I ItemId { get; }
    }
}
