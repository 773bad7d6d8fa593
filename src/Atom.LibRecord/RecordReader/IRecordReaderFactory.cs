/*
 * Defines a factory that builds a record reader for a given stream entity.
 */
using Atom.LibRecord.Models.Persistence;

namespace Atom.LibRecord.RecordReader
{
  public interface IRecordReaderFactory
  {
    IRecordReader Create(StreamEntity stream);
  }
}
