namespace Atom.Core
{
    /// <summary>
    /// List whose Clone copies the list and clones each item that is cloneable.
    /// </summary>
    public class ListCloneable<T> : List<T>, ICloneable
    {
        public ListCloneable()
        {
        }

        public ListCloneable(IEnumerable<T> items)
            : base(items)
        {
        }

        public object Clone()
        {
            var clone = new ListCloneable<T>();
            foreach (T item in this)
            {
                clone.Add(item is ICloneable c ? (T)c.Clone() : item);
            }
            return clone;
        }
    }
}
