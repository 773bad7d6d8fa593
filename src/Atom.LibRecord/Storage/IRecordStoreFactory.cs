/*
 * Defines a factory that gives storage per stream identifier, lists all streams and deletes a
 * stream.
 */
using Atom.LibRecord.Models.Persistence;
using System;

namespace Atom.LibRecord.Storage
{
  public interface IRecordStoreFactory
  {
    IRecordStore GetStorage(Guid streamIdentifier);
    Guid[] GetAllStreams();
    void DeleteStream(Guid streamId);
  }
}
