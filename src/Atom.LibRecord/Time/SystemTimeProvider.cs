/*
 * Implements the time provider by returning the system's current UTC time.
 */
using System;

namespace Atom.LibRecord.Time
{
  public class SystemTimeProvider : ITimeProvider
  {
    public SystemTimeProvider()
    {
    }

    public DateTime GetUtcNow()
    {
      return DateTime.UtcNow;
    }
  }
}
