/*
 * Keeps intermediate, loop and extra-section timing records, each keyed by its id and grouped
 * under a car id, and answers queries that filter them by session, lap number and time-type range.
 * Time types are compared as ordered values: types below XTRAFEED_I1 count as intermediates, L1 to
 * L49 as loops, and XTRAFEED_I1 to XTRAFEED_I10 as extra sections. Car-scoped queries go through
 * the parent grouping, while session-scoped ones scan every stored value. SetLoopTime merges
 * incoming loop times with stored ones and writes the result back through SetInterTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.DataManager;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.DataManager
{
  public class InterTimeManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, InterTime>,
    IInterTimeManager
  {
    /// <summary>
    /// Covers every type below the extra sections, across all sessions of the car.
    /// </summary>
    public IEnumerable<InterTime> GetAllInterTimeByCar(long carId) =>
      GetValueByParent(carId, interTime => interTime.TimeType < TimeType.XTRAFEED_I1);


    public IEnumerable<InterTime> GetAllInterTimeByCarAndSession(long carId, long sessionId) => GetValueByParent(
      carId, interTime => interTime.SessionId == sessionId && interTime.TimeType < TimeType.XTRAFEED_I1);

    /// <summary>
    /// Records are grouped by car, not by session, so this scans every stored value. A sessionId of
    /// zero or below yields an empty list rather than null.
    /// </summary>
    public IEnumerable<InterTime> GetAllInterTimeBySession(long sessionId)
    {
      var ret = new List<InterTime>();
      if (sessionId <= 0)
      {
        return ret;
      }

      foreach (var interTime in Values)
      {
        if (interTime.SessionId == sessionId && interTime.TimeType < TimeType.XTRAFEED_I1)
        {
          ret.Add(interTime);
        }
      }

      return ret;
    }

    /// <summary>
    /// Returns the first match, or null when nothing matches or the parent lookup yields null. The
    /// time type is not range-checked, so a type of any kind can be fetched.
    /// </summary>
    public InterTime GetInterTimeByCarSessionLapNumberAndTimeType(long carId, long sessionId, int lapNumber,
      TimeType timeType)
    {
      var list = GetValueByParent(carId,
        interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber &&
                     interTime.TimeType == timeType);
      return list == null || list.Count <= 0 ? null : list[0];
    }

    public IEnumerable<InterTime> GetAllInterTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber) =>
      GetValueByParent(carId,
        interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber);

    public InterTime GetInterTime(long id) => GetValue(id);

    /// <summary>
    /// L49 is the highest loop type, so this covers intermediates and loops but no
    /// extra sections.
    /// </summary>
    public IEnumerable<InterTime> GetAllInterAndLoopTimesByCarAndSession(long carId, long sessionId) => GetValueByParent(
      carId, interTime => interTime.SessionId == sessionId && interTime.TimeType <= TimeType.L49);

    public IEnumerable<InterTime> GetAllLoopTimeByCar(long carId) => GetValueByParent(carId,
      interTime => (interTime.TimeType >= TimeType.L1) &&
                   (interTime.TimeType <= TimeType.L49));


    public IEnumerable<InterTime> GetAllInterOrLoopByCarSessionLapNumbers(long sessionId, long carId,
      IEnumerable<int> lapNumbers, double racetimeFilter)
    {
      // Here missing laps or a zero id give null, not an empty list, and negative ids pass
      // through.
      if (lapNumbers.IsNullOrEmpty() || sessionId == 0 || carId == 0)
      {
        return null;
      }

      // Each record's lap is also matched against racetimeFilter, read as seconds in 30-minute
      // windows: lap n passes when the filter lies in [(n-1)*1800, n*1800]. For example, a filter
      // of 2000 keeps only lap 2, and exactly 1800 keeps both laps 1 and 2.
      return GetValueByParent(carId, interTime =>
        interTime.SessionId == sessionId && interTime.TimeType <= TimeType.L49 &&
        lapNumbers.Contains(interTime.LapNumber) &&
        (racetimeFilter >= ((double)interTime.LapNumber - 1) * 30 * 60 &&
         racetimeFilter <= (double)interTime.LapNumber * 30 * 60));
    }

    /// <summary>
    /// This is the same full scan as GetAllInterTimeBySession, limited to L1..L49.
    /// </summary>
    public IEnumerable<InterTime> GetAllLoopTimeBySession(long sessionId)
    {
      var ret = new List<InterTime>();
      if (sessionId <= 0)
      {
        return ret;
      }

      foreach (var interTime in Values)
      {
        if (interTime.SessionId == sessionId && interTime.TimeType >= TimeType.L1 &&
            interTime.TimeType <= TimeType.L49)
        {
          ret.Add(interTime);
        }
      }

      return ret;
    }

    public InterTime GetLoopTimeByCarSessionLapNumberAndTimeType(long carId, long sessionId, int lapNumber,
      TimeType timeType)
    {
      var list = GetValueByParent(carId,
        interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber &&
                     interTime.TimeType == timeType);
      return list == null || list.Count <= 0 ? null : list[0];
    }

    public IEnumerable<InterTime> GetAllLoopTimesByCarSessionAndLapNumber(long carId, long sessionId, int lapNumber) =>
      GetValueByParent(carId,
        interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber &&
                     interTime.TimeType >= TimeType.L1 &&
                     interTime.TimeType <= TimeType.L49);

    #region Loop and Inter Time

    /// <summary>
    /// For each car and lap, fills the incoming loops out with the stored loops for the same car,
    /// session and lap, then stores and returns the contiguous run in per-segment form. Incoming
    /// IntermediaryTime values are treated as cumulative from lap start and stored ones as
    /// per-segment. Cars or laps with empty entries are skipped, and a null or empty argument
    /// returns an empty list.
    /// </summary>
    public List<InterTime> SetLoopTime(long sessionId,
      Dictionary<long, Dictionary<int, SortedList<TimeType, InterTime>>> orderedLoops)
    {
      var ret = new List<InterTime>();
      if (orderedLoops.IsNullOrEmpty())
      {
        return ret;
      }


      foreach (var orderedLoop in orderedLoops)
      {
        var carId = orderedLoop.Key;
        if (orderedLoop.Value.IsNullOrEmpty())
        {
          continue;
        }

        foreach (var orderedLoopsByLap in orderedLoop.Value)
        {
          var lapNumber = orderedLoopsByLap.Key;
          if (orderedLoopsByLap.Value.IsNullOrEmpty())
          {
            continue;
          }

          var currentType = TimeType.Not_Defined;
          var previousTime = 0D;
          var newOrderedDictionnary = new SortedList<TimeType, InterTime>();
          // These are the stored loops sorted by type. The result may be null, and each later use
          // guards against that with ?. or IsNullOrEmpty.
          var allLoopsTimeByLap = GetAllLoopTimesByCarSessionAndLapNumber(carId, sessionId, lapNumber)
            ?.OrderBy(x => x.TimeType).ToArray();

          //le timetype max doit être au moins jusqu'au lap time, voir plus loin si il existe des trous dans les données
          var maxTimeType = orderedLoopsByLap.Value.Max(x => x.Key);
          // The walk's upper bound is the higher of the incoming and stored maxima, so stored
          // loops after the last incoming one are still merged. With no stored loops L1 is used,
          // which can only raise the bound when the incoming maximum lies below L1.
          var maxTimeTypeCalc = allLoopsTimeByLap.IsNullOrEmpty()
            ? TimeType.L1
            : allLoopsTimeByLap.Max(x => x.TimeType);

          if (maxTimeTypeCalc > maxTimeType)
          {
            maxTimeType = maxTimeTypeCalc;
          }


          var stopLoop = false;
          // The walk starts at Not_Defined and goes one type at a time up to L49.
          // It stops once past the highest known type.
          while (!stopLoop && currentType <= TimeType.L49)
          {
            // An incoming value wins over a stored one of the same type. Its time replaces the
            // running total because it is already cumulative.
            if (orderedLoopsByLap.Value.TryGetValue(currentType, out var nextValue))
            {
              newOrderedDictionnary.Add(nextValue.TimeType, nextValue);
              previousTime = nextValue.IntermediaryTime;
            }
            else
            {
              // A stored value holds a segment time, so it is added to the running total and the
              // sum is written into the object returned by CreateWritableCopy, making it
              // cumulative. Example: stored L1 = 30 and L2 = 25 become 30 and 55.
              var findLoop = allLoopsTimeByLap
                ?.FirstOrDefault(interTime => interTime.TimeType == currentType)
                ?.CreateWritableCopy<InterTime>();
              if (findLoop != null)
              {
                previousTime += findLoop.IntermediaryTime;
                findLoop.BeginUpdate();
                findLoop.IntermediaryTime = previousTime;
                findLoop.EndUpdate();
                newOrderedDictionnary.Add(findLoop.TimeType, findLoop);
              }
              else
              {
                //si on n'a pas trouvé le loop dans la liste et que l'on a fini de parcourir les loops on peut sortir
                if (currentType >= maxTimeType)
                {
                  stopLoop = true;
                }
              }
            }

            currentType = currentType + 1;
            // A type missing from both sources below the bound is skipped and leaves a gap, and
            // the second pass stops at that gap.
            if (currentType > maxTimeType)
            {
              stopLoop = true;
            }
          }

          // The second pass turns cumulative times back into segment times by subtracting the
          // running total. Continuing the example with incoming L3 = 90: L1 stays 30, L2 becomes
          // 55 - 30 = 25, and L3 becomes 90 - 55 = 35.
          currentType = TimeType.Not_Defined;
          previousTime = 0D;
          foreach (var keyValueData in newOrderedDictionnary)
          {
            var currentLoop = keyValueData.Value;
            // The first entry is kept unchanged, since its cumulative and segment times are equal.
            if (currentType != TimeType.Not_Defined)
            {
              // Entries after a gap in types are neither stored nor returned.
              if (currentLoop.TimeType - currentType != 1)
              {
                break;
              }

              var intermediaryTime = currentLoop.IntermediaryTime - previousTime;
              // A non-positive difference means the times do not rise along the lap, so this entry
              // and all later ones are dropped.
              if (intermediaryTime <= 0)
              {
                break;
              }

              // The object is made writable against this manager before its time changes, so
              // incoming objects can be updated as well as copies.
              currentLoop.SetWritable(this);
              currentLoop.BeginUpdate();
              currentLoop.IntermediaryTime = intermediaryTime;
              currentLoop.EndUpdate();
            }

            currentType = keyValueData.Key;
            // After the update this adds the segment time, so previousTime again holds the
            // cumulative time up to this loop.
            previousTime += currentLoop.IntermediaryTime;
            // Each kept loop is stored under its id and also returned, so callers receive exactly
            // what was written.
            SetInterTime(currentLoop);
            ret.Add(currentLoop);
          }
        }
      }


      return ret;
    }

    #endregion

    #region Extra Section Time

    /// <summary>
    /// Both ends of the extra-section range are inclusive, and the filter spans all sessions of the
    /// car.
    /// </summary>
    public IEnumerable<InterTime> GetAllXtraSectionTimeByCar(long carId) => GetValueByParent(carId,
      interTime => (interTime.TimeType >= TimeType.XTRAFEED_I1) &&
                   (interTime.TimeType <= TimeType.XTRAFEED_I10));

    public IEnumerable<InterTime> GetAllXtraSectionTimeBySession(long sessionId)
    {
      var ret = new List<InterTime>();
      if (sessionId <= 0)
      {
        return ret;
      }

      foreach (var interTime in Values)
      {
        if (interTime.SessionId == sessionId && interTime.TimeType >= TimeType.XTRAFEED_I1 &&
            interTime.TimeType <= TimeType.XTRAFEED_I10)
        {
          ret.Add(interTime);
        }
      }

      return ret;
    }

    public InterTime GetXtraSectionTimeByCarSessionLapNumberAndTimeType(long carId, long sessionId, int lapNumber,
      TimeType timeType)
    {
      var list = GetValueByParent(carId,
        interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber &&
                     interTime.TimeType == timeType);
      return list == null || list.Count <= 0 ? null : list[0];
    }

    public IEnumerable<InterTime> GetAllXtraSectionTimesByCarSessionAndLapNumber(long carId, long sessionId,
      int lapNumber) => GetValueByParent(carId,
      interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber &&
                   interTime.TimeType >= TimeType.XTRAFEED_I1 &&
                   interTime.TimeType <= TimeType.XTRAFEED_I10);

    #endregion


    #region InterTimes

    /// <summary>
    /// Both range ends are inclusive, and no lap filter is applied.
    /// </summary>
    public IEnumerable<InterTime> GetAllInterTimeByCarSessionAndTimeTypeRange(long carId, long sessionId,
      TimeType start, TimeType end) => GetValueByParent(carId,
      interTime => interTime.SessionId == sessionId && interTime.TimeType >= start &&
                   interTime.TimeType <= end);

    /// <summary>
    /// Uses the same guards and 30-minute race-time window as
    /// GetAllInterOrLoopByCarSessionLapNumbers, with a caller-given inclusive type range in place
    /// of the fixed loop bound.
    /// </summary>
    public IEnumerable<InterTime> GetAllInterTimeByCarSessionLapNumbersAndTimeTypeRange(long sessionId, long carId,
      IEnumerable<int> lapNumbers, TimeType start, TimeType end, double racetimeFilter)
    {
      if (lapNumbers.IsNullOrEmpty() || sessionId == 0 || carId == 0)
      {
        return null;
      }

      return GetValueByParent(carId, interTime =>
        interTime.SessionId == sessionId && lapNumbers.Contains(interTime.LapNumber) &&
        interTime.TimeType >= start && interTime.TimeType <= end &&
        racetimeFilter >= ((double)interTime.LapNumber - 1) * 30 * 60 &&
        racetimeFilter <= (double)interTime.LapNumber * 30 * 60);
    }

    /// <summary>
    /// This is a full scan like the other session queries, and it returns an empty list for
    /// sessionId &lt;= 0.
    /// </summary>
    public IEnumerable<InterTime> GetAllInterTimeBySessionAndTimeTypeRange(long sessionId, TimeType start,
      TimeType end)
    {
      var ret = new List<InterTime>();
      if (sessionId <= 0)
      {
        return ret;
      }

      foreach (var interTime in Values)
      {
        if (interTime.SessionId == sessionId && interTime.TimeType >= start && interTime.TimeType <= end)
        {
          ret.Add(interTime);
        }
      }

      return ret;
    }

    public IEnumerable<InterTime> GetAllInterTimesByCarSessionLapNumberAndTimeTypeRange(long carId, long sessionId,
      int lapNumber, TimeType start, TimeType end) => GetValueByParent(carId,
      interTime => interTime.SessionId == sessionId && interTime.LapNumber == lapNumber &&
                   interTime.TimeType >= start && interTime.TimeType <= end);

    #endregion


    /// <summary>
    /// Null items are ignored, and records are keyed by their own Id.
    /// </summary>
    public void SetInterTime(InterTime item)
    {
      if (item == null)
      {
        return;
      }

      AddValue(item.Id, item);
    }

    public void DeleteInterTime(long id)
    {
      DeleteValue(id);
    }

    public void DeleteInterTimeByCar(long carId)
    {
      DeleteByParent(carId);
    }

    /// <summary>
    /// Records are not grouped by session, so this scans all values and deletes each match by its
    /// id. A sessionId of zero or below does nothing.
    /// </summary>
    public void DeleteInterTimeBySession(long sessionId)
    {
      if (sessionId <= 0)
      {
        return;
      }

      foreach (var interTime in Values)
      {
        if (interTime.SessionId == sessionId)
        {
          DeleteInterTime(interTime.Id);
        }
      }
    }

    /// <summary>
    /// Returns true when the car has stored records of any time type.
    /// </summary>
    public bool HasIntertimes(long carId)
    {
      return HasDataByParent(carId);
    }
  }
}
