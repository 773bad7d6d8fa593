namespace Atom.LibRecord.Models.Persistence
{
    /// <summary>
    /// Data of a metadata entry that marks a point or a span of time (stored as JSON in
    /// MetadataEntity.Data).
    /// </summary>
    public class MetadataTimeRangeEntity<T>
    {
        public MetadataTimeRangeEntity(T begin, T end = default)
        {
            Begin = begin;
            End = end;
        }

        public T Begin { get; set; }

        public T End { get; set; }
    }
}
