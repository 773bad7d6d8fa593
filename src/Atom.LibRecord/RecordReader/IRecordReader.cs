/*
 * Defines a reader that writes record data into a PipeWriter until it finishes or is cancelled.
 */
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;

namespace Atom.LibRecord.RecordReader
{
  public interface IRecordReader
  {
    Task ExecuteAsync(PipeWriter pipeWriter, CancellationToken cancellationToken);
  }
}
