/*
 * Gives an abstraction for reading the current UTC time.
 */
using System;

namespace Atom.LibRecord.Time
{
  public interface ITimeProvider
  {
    DateTime GetUtcNow();
  }
}
