namespace Atom.LibRecord.Models.Results
{
    /// <summary>
    /// Byte range kept from one record file on export: from Beginning up to End, out of FullLength.
    /// </summary>
    internal readonly record struct RecordSegment(long Beginning, long End, long FullLength)
    {
        public long Length => End - Beginning;
    }
}
