/*
 * Defines a generic logging callback whose entries are tagged with the identifier of the stream
 * they belong to.
 */
using System;
using Microsoft.Extensions.Logging;

namespace Atom.LibRecord.Logger
{
  public interface IStreamLogReceiver
  {
    void Log<TState>(Guid streamId, string categoryName, LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception?, string> formatter);
  }
}
