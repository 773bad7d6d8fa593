/*
 * Defines per-stream storage. Record files are addressed by an integer file number and can be
 * opened for reading or writing, described, or deleted. The stream configuration entity is saved
 * and loaded asynchronously.
 */
using Atom.LibRecord.Models.Persistence;
using System.IO;
using System.Threading.Tasks;

namespace Atom.LibRecord.Storage
{
  public interface IRecordStore
  {
    Stream OpenRecordFileRead(int fileNumber);
    Stream OpenRecordFileWrite(int fileNumber);
    RecordFileInfo GetFileInfo(int fileNumber);
    void DeleteRecordFile(int fileNumber);
    Task SaveStreamConfigurationAsync(StreamConfigurationEntity configuration);
    Task<StreamConfigurationEntity> LoadStreamConfigurationAsync();
  }

}
