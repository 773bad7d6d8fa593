namespace Atom.Core.Persistence
{
    /// <summary>
    /// Base of the options a view saves in the layouts; each view derives its own.
    /// </summary>
    [Serializable]
    public abstract class AtomPersistenceData : ICloneable
    {
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
