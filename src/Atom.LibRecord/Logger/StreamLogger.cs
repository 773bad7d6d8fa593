/*
 * Adapts Microsoft.Extensions.Logging to a stream-scoped receiver. Each log call is forwarded with
 * the stream id and category the logger was built with. Every level is reported as enabled, and
 * scopes are not supported.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Atom.LibRecord.Logger
{
    public class StreamLogger : ILogger
    {
        private readonly Guid _streamId;
        private readonly string _categoryName;
        private readonly IStreamLogReceiver _receiver;

        public StreamLogger(Guid streamId, string categoryName, IStreamLogReceiver receiver)
        {
            _streamId = streamId;
            _categoryName = categoryName;
            _receiver = receiver;
        }

        /// <summary>
        /// The lock is static, so calls from all StreamLogger instances, whatever their stream,
        /// reach receivers one at a time.
        /// </summary>
        private static readonly object locker = new object();

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            lock (locker)
            {
                _receiver.Log(_streamId, _categoryName, logLevel, eventId, state, exception, formatter);
            }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return true;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            // Returning null means callers that write "using (logger.BeginScope(...))" get no
            // scope object.
            return null;
        }
    }
}
