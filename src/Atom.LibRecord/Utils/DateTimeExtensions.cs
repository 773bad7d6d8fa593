/*
 * Extension helpers for DateTime arithmetic in microsecond and PCR-rollover units, and for closed
 * date ranges given as (oldest, newest) tuples. Range methods throw ArgumentException when a
 * range's newest value is before its oldest. Flatten sorts ranges and merges overlapping or
 * touching ones through IntersectsOrNeighbors and Newest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Atom.LibRecord.Utils
{
  public static class DateTimeExtensions
  {
    /// <summary>
    /// DateTime ticks are 100 ns, so one microsecond is 10 ticks; for example 1,500 µs becomes
    /// 15,000 ticks.
    /// </summary>
    public const long TicksPerMicrosecond = 10;

    public static DateTime AddPcrRollovers(this DateTime date, int rolloverCount)
    {
      // Moves the date by whole PCR wrap periods of 95,443,717,688 µs each; a negative count moves
      // it back.
      return date.AddMicroseconds(MpegHelper.PcrRolloverIntervalMicroseconds * rolloverCount);
    }

    public static DateTime AddMicroseconds(this DateTime date, long microseconds)
    {
      return date.AddTicks(microseconds * TicksPerMicrosecond);
    }

    public static bool IsInRange(this DateTime date, (DateTime OldestDateTime, DateTime NewestDateTime) range)
    {
      if (range.NewestDateTime < range.OldestDateTime) throw new ArgumentException("Range must be valid", nameof(range));
      // Both ends are inclusive, so a date equal to either bound is in range.
      return range.OldestDateTime <= date && date <= range.NewestDateTime;
    }

    public static bool Intersects(this (DateTime OldestDateTime, DateTime NewestDateTime) range1, (DateTime OldestDateTime, DateTime NewestDateTime) range2)
    {
      if (range1.NewestDateTime < range1.OldestDateTime) throw new ArgumentException("Range must be valid", nameof(range1));
      if (range2.NewestDateTime < range2.OldestDateTime) throw new ArgumentException("Range must be valid", nameof(range2));
      // A zero-length range counts as intersecting when its single instant lies inside the other
      // range, bounds included.
      if (range1.OldestDateTime == range1.NewestDateTime && range1.OldestDateTime.IsInRange(range2)) return true;
      if (range2.OldestDateTime == range2.NewestDateTime && range2.OldestDateTime.IsInRange(range1)) return true;
      // Otherwise the overlap must be strict: (1,3) and (3,5) give 1 < 5 but 3 > 3 is false, so
      // ranges that only share an endpoint do not intersect.
      return range1.OldestDateTime < range2.NewestDateTime && range1.NewestDateTime > range2.OldestDateTime;
    }

    public static bool IntersectsOrNeighbors(this (DateTime OldestDateTime, DateTime NewestDateTime) range1, (DateTime OldestDateTime, DateTime NewestDateTime) range2)
    {
      if (range1.NewestDateTime < range1.OldestDateTime) throw new ArgumentException("Range must be valid", nameof(range1));
      if (range2.NewestDateTime < range2.OldestDateTime) throw new ArgumentException("Range must be valid", nameof(range2));
      // Comparisons are inclusive, so touching ranges qualify: (1,3) and (3,5) give 1 <= 5 and 3
      // >= 3, which is true.
      return range1.OldestDateTime <= range2.NewestDateTime && range1.NewestDateTime >= range2.OldestDateTime;
    }

    public static DateTime Oldest(DateTime dt1, DateTime dt2) => dt1 <= dt2 ? dt1 : dt2;
    public static DateTime Newest(DateTime dt1, DateTime dt2) => dt1 >= dt2 ? dt1 : dt2;

    public static IReadOnlyList<(DateTime OldestDateTime, DateTime NewestDateTime)> Flatten(this IEnumerable<(DateTime OldestDateTime, DateTime NewestDateTime)> ranges)
    {
      // Sorting by start means only adjacent pairs need checking; the result is a new list, so the
      // input is left unchanged.
      var result = ranges.OrderBy(x => x.OldestDateTime).ToList();
      for (var i = 0; i < result.Count - 1; i++)
      {
        if (result[i].IntersectsOrNeighbors(result[i + 1]))
        {
          // The merged range keeps the earlier start and takes the later end, because a contained
          // range can end earlier than the range before it.
          result[i] = (
            result[i].OldestDateTime,
            Newest(result[i].NewestDateTime, result[i + 1].NewestDateTime));
          result.RemoveAt(i + 1);
          // Stepping back re-checks the merged range against its new neighbour. For
          // (1,4),(2,3),(4,6): first (1,4) is merged with (2,3) into (1,4), then merged with (4,6)
          // into (1,6).
          i--;
        }
      }

      return result;
    }
  }
}
