/*
 * Pairs a stream's settings with a flag saying whether a start was requested for it. The
 * constructor sets both through their public setters.
 */
using Atom.LibRecord.Models.Persistence;

namespace Atom.LibRecord.Models.Results
{
    public class StreamStatus
    {
        private StreamEntity _configuration;
        private bool _startRequested;

        public StreamStatus(StreamEntity configuration, bool startRequested)
        {
            Configuration = configuration;
            StartRequested = startRequested;
        }

        public StreamEntity Configuration
        {
            get => _configuration;
            set => _configuration = value;
        }

        public bool StartRequested
        {
            get => _startRequested;
            set => _startRequested = value;
        }
    }
}
