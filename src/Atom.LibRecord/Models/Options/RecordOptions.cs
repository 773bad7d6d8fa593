/*
 * A mutable settings bag. Its properties start with fixed defaults that callers may overwrite, and
 * no value is checked here.
 */
namespace Atom.LibRecord.Models.Options
{
    public class RecordOptions
    {
        public RecordOptions()
        {
        }

        public long MaxFileDuration { get; set; } = 15;

        public int ShortRetryTime { get; set; } = 5;

        public int LongRetryTime { get; set; } = 60;

        public int AttemptsBeforeLongRetry { get; set; } = 3;

        public int RecordingTimeout { get; set; } = 1000 * 60 * 5; // 5 minutes
    }
}
