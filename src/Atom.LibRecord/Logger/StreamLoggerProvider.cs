/*
 * Creates a StreamLogger for each requested category. Every logger shares this provider's stream
 * id and receiver.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Atom.LibRecord.Logger
{
    public class StreamLoggerProvider : ILoggerProvider
    {
        private readonly Guid _streamId;
        private readonly IStreamLogReceiver _receiver;

        public StreamLoggerProvider(Guid streamId, IStreamLogReceiver receiver)
        {
            _streamId = streamId;
            _receiver = receiver;
        }

        /// <summary>
        /// Holds no resources of its own, so disposing it does nothing.
        /// </summary>
        public void Dispose()
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return new StreamLogger(_streamId, categoryName, _receiver);
        }
    }
}
