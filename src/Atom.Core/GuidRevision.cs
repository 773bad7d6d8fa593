namespace Atom.Core
{
    /// <summary>
    /// Key of an item with the revision of its data.
    /// </summary>
    public struct GuidRevision
    {
        public GuidRevision(Guid id, long revision)
        {
            Id = id;
            Revision = revision;
        }

        public Guid Id { get; }

        public long Revision { get; }
    }
}
