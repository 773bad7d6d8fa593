/*
 * Time provider whose current time starts at construction-time UTC and then changes only through
 * SetUtcNow.
 */
using System;

namespace Atom.LibRecord.Time
{
  public class TestingTimeProvider : ITimeProvider
  {
    /// <summary>
    /// Captured once when the instance is created, so the value does not advance by itself between
    /// calls.
    /// </summary>
    private DateTime _utcNow = DateTime.UtcNow;

    public TestingTimeProvider()
    {
    }

    public DateTime GetUtcNow()
    {
      return _utcNow;
    }

    public void SetUtcNow(DateTime value)
    {
      _utcNow = value;
    }
  }
}
