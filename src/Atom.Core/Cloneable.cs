namespace Atom.Core
{
    /// <summary>
    /// Base of objects that clone themselves member by member.
    /// </summary>
    [Serializable]
    public abstract class Cloneable : ICloneable
    {
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
