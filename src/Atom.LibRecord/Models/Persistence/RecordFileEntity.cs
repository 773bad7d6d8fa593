/*
 * Holds one record file's first PCR as a microsecond count.
 */
namespace Atom.LibRecord.Models.Persistence
{
    public class RecordFileEntity
    {
        public RecordFileEntity()
        {
        }

        public long FirstPcrMicroSec { get; set; }
    }
}
