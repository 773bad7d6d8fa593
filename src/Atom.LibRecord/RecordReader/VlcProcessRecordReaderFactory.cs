/*
 * Creates record readers for streams. Each reader is a ProcessPipeReader that runs the configured
 * executable, and it gets its own logger from the shared logger factory.
 */
using Atom.LibRecord.Models.Persistence;
using Microsoft.Extensions.Logging;

namespace Atom.LibRecord.RecordReader
{
    public class VlcProcessRecordReaderFactory : IRecordReaderFactory
    {
        private readonly ILoggerFactory _loggerFactory;
        private readonly string _vlcExecutablePath;

        public VlcProcessRecordReaderFactory(ILoggerFactory loggerFactory, string vlcExecutablePath)
        {
            _loggerFactory = loggerFactory;
            _vlcExecutablePath = vlcExecutablePath;
        }

        /// <summary>
        /// Every call returns a new reader; no reader is cached or shared between calls.
        /// </summary>
        public IRecordReader Create(StreamEntity stream)
        {
            var logger = _loggerFactory.CreateLogger<ProcessPipeReader>();
            return new ProcessPipeReader(stream, _vlcExecutablePath, logger);
        }
    }
}
