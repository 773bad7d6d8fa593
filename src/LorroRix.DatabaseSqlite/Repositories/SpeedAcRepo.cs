/*
 * Four SQLite repositories share one pattern: each takes a SQLiteConnection, passes it to
 * BaseRepoSqlite, and maps between ObjectData models and the matching DB row types through the
 * base helpers. Ids that are zero or negative are rejected before any query runs, giving null or
 * false. Deletes by car or session use raw SQL through Db.Execute. Lap times saved from a data
 * stream are adjusted from the in/out rows already stored for the same car, session and lap, so
 * those rows need to be written first for the adjustment to see them. Lap deletes also clear
 * custom values and Gps rows through repositories built on the same connection, and track copies
 * and default-track saves are given numbered names.
 */
#region using directives

using Atom.Core;
using LorroRix.DatabaseSqlite.Model;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using System;
using System.Collections.Generic;
using System.Linq;

using SQLite;
#endregion

namespace LorroRix.DatabaseSqlite.Repositories
{
  #region classes
  /// <summary>
  /// Stores SpeedAc rows keyed by SessionId and CarId, using the same guard-then-delegate shape as
  /// the other repositories here.
  /// </summary>
  public class SpeedAcRepo : BaseRepoSqlite, ISpeedAcRepo
  {
    public SpeedAcRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #region Get
    /// <summary>
    /// Returns null rather than an empty sequence for a non-positive session id, so callers must
    /// handle both null and empty.
    /// </summary>
    public IEnumerable<LorroRix.ObjectData.SpeedAc> GetAllSpeedAcSession(long sessionId)
    {
      if (sessionId <= 0) return null;
      var query = "Select * from SpeedAc where SessionId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.SpeedAc, SpeedAcDB>(query, sessionId);
    }

    public IEnumerable<LorroRix.ObjectData.SpeedAc> GetAllSpeedAcByCar(long carId)
    {
      if (carId <= 0) return null;
      var query = "Select * from SpeedAc where CarId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.SpeedAc, SpeedAcDB>(query, carId);
    }
    #endregion Get

    #region Set
    public LorroRix.ObjectData.SpeedAc SetSpeedAc(LorroRix.ObjectData.SpeedAc sp)
    {
      if (sp == null) return null;
      return base.SetEntity<LorroRix.ObjectData.SpeedAc, SpeedAcDB>(sp);
    }
    /// <summary>
    /// The fromDataStream flag is passed unchanged to SetEntities; nothing in this method inspects
    /// it.
    /// </summary>
    public IEnumerable<LorroRix.ObjectData.SpeedAc> SetSpeedAcs(IEnumerable<LorroRix.ObjectData.SpeedAc> sp,bool fromDataStream = false)
    {
      // IsNullOrEmpty covers both a null and an empty sequence, so SetEntities is only reached
      // with at least one item.
      if (sp.IsNullOrEmpty()) return null;
      return base.SetEntities<LorroRix.ObjectData.SpeedAc, SpeedAcDB>(sp,fromDataStream: fromDataStream);
    }
    #endregion Set

    #region Delete
    public bool DeleteSpeedAc(long id)
    {
      if (id <= 0) return false;
      return base.DeleteEntity<SpeedAcDB>(id);
    }

    /// <summary>
    /// Ids are boxed to object because DeleteEntities takes a sequence of object keys.
    /// </summary>
    public bool DeleteAllSpeedAc(IEnumerable<long> ids)
    {
      if (ids.IsNullOrEmpty()) return false;
      var objs = ids.Cast<object>();
      return base.DeleteEntities<SpeedAcDB>(objs);
    }
    /// <summary>
    /// Db.Execute returns the number of rows changed, so this is true even when no row matched,
    /// since zero passes the test.
    /// </summary>
    public bool DeleteSpeedAcByCar(long carId)
    {
      if (carId <= 0) return false;
      var query = "Delete from SpeedAc where CarId = ?";
      return Db.Execute(query, carId) >= 0;
    }
    public bool DeleteSpeedAcBySession(long sessionId)
    {
      if (sessionId <= 0) return false;
      var query = "Delete from SpeedAc where SessionId = ?";
      return Db.Execute(query, sessionId) >= 0;
    }
    #endregion Delete
  }
  /// <summary>
  /// Stores TextMessage rows, which can be looked up by SessionId, by RecordId, or by a record
  /// together with its exact time span.
  /// </summary>
  public class TextMessageRepo : BaseRepoSqlite, ITextMessageRepo
  {

    public TextMessageRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #region TextMessages
    #region Get
    public IEnumerable<LorroRix.ObjectData.TextMessage> GetAllTextMessageBySession(long sessionId)
    {
      if (sessionId <= 0) return null;
      var query = "Select * from TextMessage where SessionId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.TextMessage, LorroRix.DatabaseSqlite.Model.TextMessageDB>(query, sessionId);
    }

    public IEnumerable<LorroRix.ObjectData.TextMessage> GetAllTextMessageByRecord(long recordId)
    {
      if (recordId <= 0) return null;
      var query = "Select * from TextMessage where RecordId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.TextMessage, LorroRix.DatabaseSqlite.Model.TextMessageDB>(query, recordId);
    }

    /// <summary>
    /// Both times must equal the stored values exactly, and the first matching row wins when there
    /// are several. A null result can mean a bad id or no match.
    /// </summary>
    public TextMessage GetTextMessageByRecordAndTime(long recordId, DateTime startTime, DateTime endTime)
    {
      if (recordId <= 0) return null;
      var query = "Select * from TextMessage where RecordId = ? and StartTime = ? and EndTime = ?";
      var data = base.GetAllByQuery<LorroRix.ObjectData.TextMessage, LorroRix.DatabaseSqlite.Model.TextMessageDB>(query, recordId,startTime,endTime);
      return data?.FirstOrDefault();
    }
    #endregion
    #region Set
    public LorroRix.ObjectData.TextMessage SetTextMessage(LorroRix.ObjectData.TextMessage rm)
    {
      if (rm == null) return null;
      return base.SetEntity<LorroRix.ObjectData.TextMessage, TextMessageDB>(rm);
    }

    /// <summary>
    /// Unlike the other bulk setters here, this one takes no fromDataStream flag and uses the base
    /// default.
    /// </summary>
    public IEnumerable<LorroRix.ObjectData.TextMessage> SetTextMessages(IEnumerable<LorroRix.ObjectData.TextMessage> rms)
    {
      if (rms.IsNullOrEmpty()) return null;
      return base.SetEntities<LorroRix.ObjectData.TextMessage, TextMessageDB>(rms);
    }
    #endregion
    #region Delete
    public bool DeleteTextMessage(long id)
    {
      if (id <= 0) return false;
      return base.DeleteEntity<LorroRix.DatabaseSqlite.Model.TextMessageDB>(id);
    }

    public bool DeleteAllTextMessage(IEnumerable<long> ids)
    {
      if (ids.IsNullOrEmpty()) return false;
      var objs = ids.Cast<object>();
      return base.DeleteEntities<TextMessageDB>(objs);
    }
    /// <summary>
    /// As with the other raw deletes, any count of zero or more gives true, so it does not report
    /// whether anything was removed.
    /// </summary>
    public bool DeleteAllTextMessageBySession(long sessionId)
    {
      if (sessionId <= 0) return false;
      var query = "Delete from TextMessage where SessionId = ?";
      return Db.Execute(query, sessionId) >= 0;
    }
    public bool DeleteAllTextMessageByRecord(long recordId)
    {
      if (recordId <= 0) return false;
      var query = "Delete from TextMessage where RecordId = ?";
      return Db.Execute(query, recordId) >= 0;
    }
    #endregion
    #endregion TextMessages

  }
  /// <summary>
  /// Holds four kinds of timing rows (in/out, intermediate, lap and the cross-table HasData check)
  /// on one connection. SetLapTimes and DeleteLapTime are the methods that tie the tables together.
  /// </summary>
  public class TimeRepo : BaseRepoSqlite, ITimeRepo
  {

    public TimeRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #region InoutTime
    #region Get
    public IEnumerable<LorroRix.ObjectData.InOutTime> GetAllInoutBySession(long sessionId)
    {
      if (sessionId <= 0) return null;
      var query = "Select * from InOutTime where SessionId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.InOutTime, LorroRix.DatabaseSqlite.Model.InOutTimeDB>(query, sessionId);
    }

    /// <summary>
    /// FindWithQuery yields the first matching row or null, and the null-conditional call turns a
    /// miss into a null model.
    /// </summary>
    public InOutTime GetInoutBySessionAndExternalId(long sessionId,string externalId)
    {
      if (sessionId <= 0) return null;
      if (string.IsNullOrEmpty(externalId)) return null;
      var query = "Select * from InOutTime where SessionId = ? and ExternalId = ?";
      return Db.FindWithQuery<LorroRix.DatabaseSqlite.Model.InOutTimeDB>(query, sessionId,externalId)?.ConvertToModel();
    }
    public IEnumerable<LorroRix.ObjectData.InOutTime> GetAllInoutByCar(long carId)
    {
      if (carId <= 0) return null;
      var query = "Select * from InOutTime where CarId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.InOutTime, LorroRix.DatabaseSqlite.Model.InOutTimeDB>(query, carId);
    }

    /// <summary>
    /// Returns the largest PassingTime that is at or below the given one among rows with TimeType
    /// 200. For example, stored times 100, 250 and 400 with a given 300 give 250. ifnull makes the
    /// result 0 when no row qualifies, while bad input gives null, so 0 and null mean different
    /// things.
    /// </summary>
    public long? GetClosestPitInSmallerThanGivenPassingTime(long carId, long sessionId, long passingTime)
    {
      if (carId <= 0 || sessionId <= 0 || passingTime <= 0) return null;
      var query = "select ifnull(MAX(PassingTime), 0) from InOutTime where CarId = ? and SessionId = ? and TimeType = 200 and PassingTime <= ?";
      return Db.ExecuteScalar<long>(query, carId, sessionId, passingTime);
    }
    /// <summary>
    /// A lap counts as having an in/out once at least one row of TimeType 200 or 201 exists for
    /// that car, session and lap.
    /// </summary>
    public bool HasInoutOnLap(long carId, long sessionId, int lapNumber)
    {
      if (carId <= 0 || sessionId <= 0 || lapNumber <= 0) return false;
      var query = "Select count(Id) from InOutTime where CarId = ? and SessionId = ? and LapNumber = ? and (TimeType = 200 or TimeType = 201)";
      return Db.ExecuteScalar<int>(query, carId, sessionId, lapNumber) > 0;
    }
    /// <summary>
    /// Only carId is checked here, so a zero session or lap still runs the query and simply matches
    /// nothing. Ordering by racetime matters, because SetLapTimes reads these types in sequence to
    /// build its two-step lap type.
    /// </summary>
    public IEnumerable<LorroRix.StaticData.TimeType> GetInoutTypesByCarSessionLap(long carId, long sessionId, int lapNumber)
    {
      if (carId <= 0) return null;

      var query = "Select TimeType from InOutTime where CarId = ? and SessionId = ? and LapNumber = ? and (TimeType = 200 or TimeType = 201) order by racetime";
      var data = Db.QueryScalars<int>(query, carId, sessionId, lapNumber);

      // An empty result becomes null, which SetLapTimes treats the same as "no in/out on this
      // lap".
      if (data.IsNullOrEmpty()) return null;
      List<LorroRix.StaticData.TimeType> types = new List<LorroRix.StaticData.TimeType>();
      foreach (var item in data)
      {
        // Each stored integer is cast straight to the TimeType enum, so values with no named
        // member pass through as unnamed enum values.
        types.Add((LorroRix.StaticData.TimeType)item);
      }
      return types;
    }
    #endregion Get

    #region Set
    public LorroRix.ObjectData.InOutTime SetInout(LorroRix.ObjectData.InOutTime intout)
    {
      if (intout == null) return null;
      return base.SetEntity<LorroRix.ObjectData.InOutTime, LorroRix.DatabaseSqlite.Model.InOutTimeDB>(intout);
    }    
    public IEnumerable<LorroRix.ObjectData.InOutTime> SetInouts(IEnumerable<LorroRix.ObjectData.InOutTime> inouts, bool fromDataStream = false)
    {
      if (inouts.IsNullOrEmpty()) return null;
      return base.SetEntities<LorroRix.ObjectData.InOutTime, LorroRix.DatabaseSqlite.Model.InOutTimeDB>(inouts, fromDataStream: fromDataStream);
    }
    #endregion Set

    #region Delete
    public bool DeleteInout(long id)
    {
      if (id <= 0) return false;
      return base.DeleteEntity<LorroRix.DatabaseSqlite.Model.InOutTimeDB>(id);
    }

    public bool DeleteAllInout(IEnumerable<long> ids)
    {
      if (ids.IsNullOrEmpty()) return false;
      var objs = ids.Cast<object>();
      return base.DeleteEntities<LorroRix.DatabaseSqlite.Model.InOutTimeDB>(objs);
    }
    public bool DeleteInoutByCar(long carId)
    {
      if (carId <= 0) return false;
      var query = "Delete from InOutTime where CarId = ?";
      return Db.Execute(query, carId) >= 0;
    }
    public bool DeleteInoutBySession(long sessionId)
    {
      if (sessionId <= 0) return false;
      var query = "Delete from InOutTime where SessionId = ?";
      return Db.Execute(query, sessionId) >= 0;
    }
    #endregion Delete
    #endregion InoutTime
    #region InterTime
    #region Get
    /// <summary>
    /// Intermediate times come back ordered by racetime, unlike the lap and in/out lists, which are
    /// unordered.
    /// </summary>
    public IEnumerable<LorroRix.ObjectData.InterTime> GetAllInterBySession(long sessionId)
    {
      if (sessionId <= 0) return null;
      var query = "Select * from InterTime where SessionId = ? order by racetime";
      return base.GetAllByQuery<LorroRix.ObjectData.InterTime, LorroRix.DatabaseSqlite.Model.InterTimeDB>(query, sessionId);
    }

    public IEnumerable<LorroRix.ObjectData.InterTime> GetAllInterTimeByCar(long carId)
    {
      if (carId <= 0) return null;
      var query = "Select * from InterTime where CarId = ? order by racetime";
      return base.GetAllByQuery<LorroRix.ObjectData.InterTime, LorroRix.DatabaseSqlite.Model.InterTimeDB>(query, carId);
    }

    public IEnumerable<LorroRix.ObjectData.InterTime> GetAllInterTimeByCarSessionLap(long carId, long sessionId,int lapNumber)
    {
      if ((carId <= 0) || (sessionId <= 0) || lapNumber <= 0) return null;
      var query = "Select * from InterTime where CarId = ? and SessionId = ? and LapNumber = ? order by racetime";
      return base.GetAllByQuery<LorroRix.ObjectData.InterTime, LorroRix.DatabaseSqlite.Model.InterTimeDB>(query, carId, sessionId, lapNumber);
    }
    #endregion Get

    #region Set
    public LorroRix.ObjectData.InterTime SetIntermediary(LorroRix.ObjectData.InterTime interTime)
    {
      if (interTime == null) return null;
      return base.SetEntity<LorroRix.ObjectData.InterTime, LorroRix.DatabaseSqlite.Model.InterTimeDB>(interTime);
    }
    public IEnumerable<LorroRix.ObjectData.InterTime> SetIntermediaries(IEnumerable<LorroRix.ObjectData.InterTime> inters,bool fromDataStream = false)
    {
      if (inters.IsNullOrEmpty()) return null;
      return base.SetEntities<LorroRix.ObjectData.InterTime, LorroRix.DatabaseSqlite.Model.InterTimeDB>(inters, fromDataStream: fromDataStream);
    }
    #endregion Set

    #region Delete
    public bool DeleteInterTime(long id)
    {
      if (id <= 0) return false;
      return base.DeleteEntity<LorroRix.DatabaseSqlite.Model.InterTimeDB>(id);
    }

    public bool DeleteAllInterTime(IEnumerable<long> ids)
    {
      if (ids.IsNullOrEmpty()) return false;
      var objs = ids.Cast<object>();
      return base.DeleteEntities<LorroRix.DatabaseSqlite.Model.InterTimeDB>(objs);
    }
    public bool DeleteInterTimeByCar(long carId)
    {
      if (carId <= 0) return false;
      var query = "Delete from InterTime where CarId = ?";
      return Db.Execute(query, carId) >= 0;
    }
    public bool DeleteInterTimeBySession(long sessionId)
    {
      if (sessionId <= 0) return false;
      var query = "Delete from InterTime where SessionId = ?";
      return Db.Execute(query, sessionId) >= 0;
    }
    #endregion Delete
    #endregion InterTime

    #region LapTime
    #region Get
    public IEnumerable<LorroRix.ObjectData.LapTime> GetAllLapTimeBySession(long sessionId)
    {
      if (sessionId <= 0) return null;
      var query = "Select * from LapTime where SessionId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.LapTime, LorroRix.DatabaseSqlite.Model.LapTimeDB>(query, sessionId);
    }

    public IEnumerable<LorroRix.ObjectData.LapTime> GetAllLapTimeByCar(long carId)
    {
      if (carId <= 0) return null;
      var query = "Select * from LapTime where CarId = ?" ;
      return base.GetAllByQuery<LorroRix.ObjectData.LapTime, LorroRix.DatabaseSqlite.Model.LapTimeDB>(query, carId);
    }

    public IEnumerable<LorroRix.ObjectData.LapTime> GetAllLapTimeByCarAndSession(long carId, long sessionId)
    {
      if (carId <= 0) return null;
      if (sessionId <= 0) return null;
      var query = "Select * from LapTime where CarId = ? and SessionId = ?";
      return base.GetAllByQuery<LorroRix.ObjectData.LapTime, LorroRix.DatabaseSqlite.Model.LapTimeDB>(query, carId,sessionId);
    }

    /// <summary>
    /// Gives the highest LapNumber stored for the car and session, or 0 at once for a non-positive
    /// id.
    /// </summary>
    public int GetLastLapNumberFromCarAndSession(long carId, long sessionId)
    {
      if (carId <= 0) return 0;
      if (sessionId <= 0) return 0;
      var query = "Select Max(LapNumber) from LapTime where CarId = ? and SessionId = ?";
      return Db.ExecuteScalar<int>(query, carId, sessionId);
    }

    /// <summary>
    /// Lap number 0 is accepted here (the test is &lt; 0), whereas the other lap queries reject it.
    /// </summary>
    public LapTime GetLapTimeByCarAndSessionAndLapNumber(long carId, long sessionId, int lapNumber)
    {
      if ((carId <= 0) || (sessionId <= 0) || lapNumber < 0) return null;
      var query = "Select * from LapTime where CarId = ? and SessionId = ? and LapNumber = ?";
      var data = Db.FindWithQuery<LorroRix.DatabaseSqlite.Model.LapTimeDB>(query,carId,sessionId,lapNumber);
      if (data != null)
        return data.ConvertToModel();
      return null;
    }
    #endregion Get

    #region Set
    public LorroRix.ObjectData.LapTime SetLapTime(LorroRix.ObjectData.LapTime lp)
    {
      if (lp == null) return null;
      return base.SetEntity<LorroRix.ObjectData.LapTime, LapTimeDB>(lp);
    }

    /// <summary>
    /// With fromDataStream set, each lap is changed in place before saving, so the caller's objects
    /// keep the changed IsUsed, LapType and TimeType values. Without the flag the laps are saved as
    /// given.
    /// </summary>
    public IEnumerable<LorroRix.ObjectData.LapTime> SetLapTimes(IEnumerable<LorroRix.ObjectData.LapTime> laptimes,bool fromDataStream = false)
    {
      if (laptimes.IsNullOrEmpty()) return null;
      if (fromDataStream)
      {
        foreach (LorroRix.ObjectData.LapTime lap in laptimes)
        {
          try
          {
            // A used lap 1 is only made unused. It skips the in/out lookup entirely, so its lap
            // type is never rewritten.
            if (lap.IsUsed && lap.LapNumber == 1)
            {
              //Start Lap can only be unused!
              lap.IsUsed = false;
            }
            else
            {

              // This is one query per lap, run for every lap outside the lap-1 case, including an
              // unused lap 1.
              var inouts = GetInoutTypesByCarSessionLap(lap.CarId, lap.SessionId, lap.LapNumber);
              if (!inouts.IsNullOrEmpty())
              {
                // Any lap with an in/out passing is made unused, whatever its TimeType.
                if (lap.IsUsed)
                  lap.IsUsed = false;
                // Only FL laps get a new LapType; laps of other time types keep their type and
                // only lose IsUsed.
                if (lap.TimeType == LorroRix.StaticData.TimeType.FL)
                {
                  LorroRix.StaticData.LapType newLaptype = LorroRix.StaticData.LapType.Not_Defined;
                  LorroRix.StaticData.TimeType newTimeType = LorroRix.StaticData.TimeType.Not_Defined;
                  // This is a two-step state. The first passing gives Out for OUT or In for IN.
                  // Any later passing gives In_Out for OUT or Out_In for IN. Example: IN then OUT
                  // gives In_Out, and OUT then IN gives Out_In. Passings of any other type leave the
                  // lap type unchanged.
                  foreach (var inout in inouts)
                  {

                    switch (inout)
                    {
                      case LorroRix.StaticData.TimeType.OUT:
                        {
                          newLaptype = newLaptype == LorroRix.StaticData.LapType.Not_Defined ? LorroRix.StaticData.LapType.Out : LorroRix.StaticData.LapType.In_Out;
                          newTimeType = LorroRix.StaticData.TimeType.FLBox;
                          break;
                        }
                      case LorroRix.StaticData.TimeType.IN:
                        {
                          newLaptype = newLaptype == LorroRix.StaticData.LapType.Not_Defined ? LorroRix.StaticData.LapType.In : LorroRix.StaticData.LapType.Out_In;
                          newTimeType = LorroRix.StaticData.TimeType.FLBox;
                          break;
                        }
                    }
                  }

                  // When at least one IN or OUT was seen, the time type becomes FLBox together
                  // with the new lap type. Otherwise the lap keeps its FL type.
                  if (newLaptype != LorroRix.StaticData.LapType.Not_Defined)
                  {
                    lap.LapType = newLaptype;
                    lap.TimeType = newTimeType;
                  }
                }
              }

            }
          }
          catch (Exception)
          {

          }

        }
      }
       // The laps are saved after the loop, so an exception inside the try for one lap leaves
       // whatever changes were made before it and the save still goes ahead.
       return base.SetEntities<LorroRix.ObjectData.LapTime, LapTimeDB>(laptimes, fromDataStream: fromDataStream);
    }
    #endregion Set

    #region Delete
    /// <summary>
    /// The lap is read before it is deleted because its CarId, SessionId and LapNumber are needed
    /// to find the custom values afterwards; reversing the order would lose them. Each step returns
    /// false to stop the chain, and ExecuteSqlInTransaction decides what that means for the
    /// transaction.
    /// </summary>
    public bool DeleteLapTime(long id)
    {
      if (id <= 0) return false;

      return ExecuteSqlInTransaction(() =>
      {
        var data = base.GetAllByQuery<LorroRix.ObjectData.LapTime, LorroRix.DatabaseSqlite.Model.LapTimeDB>("Select * from laptime where id = ?", id)?.FirstOrDefault();
        if (data == null) return false;
        if (Db.Delete<LorroRix.DatabaseSqlite.Model.LapTimeDB>(id) < 0) return false;
        // The helper repositories are given this same connection, so their deletes share it with
        // the lap delete above.
        var customValuesRepo = new CustomFieldValueRepo(Db);
        if (!customValuesRepo.DeleteAllCustomValueByCarSessionLapNumber(data.CarId, data.SessionId, data.LapNumber)) return false;
        var gpsRepo = new GpsRepo(Db);
        // Gps rows are matched by the lap's own id, not by car, session and lap number as the
        // custom values are.
        return gpsRepo.DeleteAllGpsInfoByLap(id);
      });
    }

    /// <summary>
    /// Deleting several laps follows the same read, delete, custom values, Gps order for each id.
    /// The first id with no row, or the first failing step, ends the loop with false, and the ids
    /// before it have already been processed.
    /// </summary>
    public bool DeleteAllLapTime(IEnumerable<long> ids)
    {
      if (ids.IsNullOrEmpty()) return false;

      return ExecuteSqlInTransaction(() =>
      {
        // Both helper repositories are created once and reused for every id in the loop.
        var customValuesRepo = new CustomFieldValueRepo(Db);
        var gpsRepo = new GpsRepo(Db);
        foreach (long id in ids)
        {
          var data = base.GetAllByQuery<LorroRix.ObjectData.LapTime, LorroRix.DatabaseSqlite.Model.LapTimeDB>("Select * from laptime where id = ?", id)?.FirstOrDefault();
          if (data == null) return false;
          if (Db.Delete<LorroRix.DatabaseSqlite.Model.LapTimeDB>(id) < 0) return false;
          if (!customValuesRepo.DeleteAllCustomValueByCarSessionLapNumber(data.CarId,data.SessionId,data.LapNumber)) return false;
          if (!gpsRepo.DeleteAllGpsInfoByLap(id)) return false;
        }
        return true;
      });
    }
    /// <summary>
    /// The Gps delete has to run first because its subquery finds lap ids through LapTime rows that
    /// the next statement removes. Its own result is ignored, so the return value reflects only the
    /// LapTime delete.
    /// </summary>
    public bool DeleteLapTimeByCar(long carId)
    {
      if (carId <= 0) return false;
      var subQueryDeleteGpsData = "Delete from Gps where LapId in (Select Id from LapTime where CarId = ?)";
      Db.Execute(subQueryDeleteGpsData, carId);
      var query = "Delete from LapTime where CarId = ?";
      return Db.Execute(query, carId) >= 0;
    }
    /// <summary>
    /// This uses the same two-statement order as the delete by car, keyed on SessionId instead.
    /// </summary>
    public bool DeleteLapTimeBySession(long sessionId)
    {
      if (sessionId <= 0) return false;
      var subQueryDeleteGpsData = "Delete from Gps where LapId in (Select Id from LapTime where SessionId = ?)";
      Db.Execute(subQueryDeleteGpsData, sessionId);
      var query = "Delete from LapTime where SessionId = ?";
      return Db.Execute(query, sessionId) >= 0;
    }
    /// <summary>
    /// Runs four count queries, one per timing table, and is true when any of them has a row for
    /// the session. For example, counts 0, 0, 3 and 0 give true.
    /// </summary>
    public bool HasData(long sessionId)
    {
      if (sessionId <= 0) return false;
      var query1 = "Select count(Id) from LapTime where SessionId = ?"; //LapTimeDB
      var query2 = "Select count(Id) from InterTime where SessionId = ?"; //InterTimeDB
      var query3 = "Select count(Id) from InOutTime where SessionId = ?"; //InOutTimeDB
      var query4 = "Select count(Id) from SpeedAc where SessionId = ?"; //SpeedAcDB

      var data1 = Db.ExecuteScalar<int>(query1, sessionId);
      var data2 = Db.ExecuteScalar<int>(query2, sessionId);
      var data3 = Db.ExecuteScalar<int>(query3, sessionId);
      var data4 = Db.ExecuteScalar<int>(query4, sessionId);
      return (data1 + data2 + data3 + data4) > 0;
    }

    #endregion Delete
    #endregion LapTime
  }
  /// <summary>
  /// Stores tracks, which are either default tracks (IsDefault) or copies tied to a parent through
  /// ParentId. It keeps names apart by adding numbered suffixes.
  /// </summary>
  public class TrackRepo : BaseRepoSqlite, ITrackRepo
  {

    public TrackRepo(SQLiteConnection dbConnection) : base(dbConnection)
    {
    }

    #region Track
    #region Get
    public IEnumerable<LorroRix.ObjectData.Track> GetAllDefaultTracks()
    {
      var query = "Select * from Track where IsDefault = 1";
      return base.GetAllByQuery<LorroRix.ObjectData.Track, LorroRix.DatabaseSqlite.Model.TrackDB>(query);
    }

    /// <summary>
    /// Returns the first track whose ParentId equals the given id, with no guard on a non-positive
    /// id. The null check before FirstOrDefault makes the null-conditional call redundant.
    /// </summary>
    public LorroRix.ObjectData.Track GetTrackEvent(long eventID)
    {
      var query = "Select * from Track where ParentId = ?";
      var tracks = base.GetAllByQuery<LorroRix.ObjectData.Track, LorroRix.DatabaseSqlite.Model.TrackDB>(query, eventID);
      if (tracks == null)return null;
      return tracks?.FirstOrDefault();
    }

    public Track GetTrack(long id)
    {
      if (id <= 0) return null;
      // The TrackDB row is turned into a Track by an explicit conversion, the same one
      // DuplicateTrack uses on its inserted row.
      return (Track)Db.Find<LorroRix.DatabaseSqlite.Model.TrackDB>(id);
    }

    public bool ExistTrackByName(string trackName)
    {
      if (string.IsNullOrWhiteSpace(trackName)) return false;
      LorroRix.DatabaseSqlite.Model.TrackDB existingTrack = Db.FindWithQuery<LorroRix.DatabaseSqlite.Model.TrackDB>("Select * from Track where TrackName = ?", trackName);
      return existingTrack != null;
    }

    /// <summary>
    /// The current track's id is excluded so that a track does not clash with its own stored name.
    /// Only default tracks are compared.
    /// </summary>
    public bool ExistDefaultTrackByName(string trackName, long currentTrackId)
    {
      if (string.IsNullOrWhiteSpace(trackName)) return false;
      LorroRix.DatabaseSqlite.Model.TrackDB existingTrack = Db.FindWithQuery<LorroRix.DatabaseSqlite.Model.TrackDB>("Select * from Track where TrackName = ? and Id <> ? and IsDefault = 1", trackName,currentTrackId);
      return existingTrack != null;
    }

    /// <summary>
    /// A positive parentId makes a non-default copy linked to that parent, named with an " (Event)"
    /// suffix. Zero or less makes a new default track with a numbered name.
    /// </summary>
    public Track DuplicateTrack(long id, long parentId)
    {
      Track track = null;

      if (id <= 0) return null;
      TrackDB sourceTrack = Db.Find<LorroRix.DatabaseSqlite.Model.TrackDB>(id);
      if (sourceTrack == null) return null;

      bool isDefault = parentId <= 0;
      string name = sourceTrack.TrackName;
      // A name that already ends with " (Event)" is kept as it is, so repeated event copies do not
      // stack the suffix.
      if (parentId > 0 && !name.EndsWith(" (Event)"))
        name += " (Event)";
      else if (parentId <= 0)
      {
        // The " (Event)" text is removed wherever it appears in the name, not only at its end.
        name = name.Replace(" (Event)", string.Empty);
        int i = 0;
        string tmpName = name;
        // The do-while always adds a number, starting at 0, even when the bare name is free. For
        // example, "Ring (Event)" with "Ring (0)" taken becomes "Ring (1)". Once i reaches 1000
        // the last candidate, "name (999)", is used whether taken or not.
        do
        {
          tmpName = $"{name} ({i++})";
        } while (ExistTrackByName(tmpName) && i < 1000);
        name = tmpName;
      }

      // Every copied field comes from the source row, except IsDefault, TrackName and ParentId,
      // which follow the rules above. A zero ParentId is stored as null.
      TrackDB copiedTrackDB = new TrackDB()
      {
        DisFile = sourceTrack.DisFile,
        DisFileOffset = sourceTrack.DisFileOffset,
        IsDefault = isDefault,
        KmlFile = sourceTrack.KmlFile,
        TrackLaptime = sourceTrack.TrackLaptime,
        TrackLength = sourceTrack.TrackLength,
        TrackName = name,
        TrackSections = sourceTrack.TrackSections,
        ParentId = parentId <= 0 ? null : parentId,
        TrackWidth = sourceTrack.TrackWidth,
        DistanceIn = sourceTrack.DistanceIn,
        DistanceOut = sourceTrack.DistanceOut,
        PitlaneSpeed = sourceTrack.PitlaneSpeed,
        RatioIN = sourceTrack.RatioIN,
        RatioOUT = sourceTrack.RatioOUT,
        LoopsMapping = sourceTrack.LoopsMapping,
      };
      try
      {
        // The write lock is taken before the transaction begins, and the finally block releases it
        // after commit or rollback, so both stay paired on every path.
        SyncLock.EnterWriteLock();
        Db.BeginTransaction();
        // Insert returns the number of rows added, so zero or less is treated as a failed insert
        // and leads to a rollback.
        if (Db.Insert(copiedTrackDB) <= 0)
          track = null;
        else
          track = (Track)copiedTrackDB;
        // The return value is decided here, but the finally block still runs before the method
        // returns and commits because track is non-null.
        return track;
      }
      catch (Exception)
      {
        // Setting track to null before the rethrow makes the finally block roll back instead of
        // commit.
        track = null;
        throw;
      }
      finally
      {
        if (track == null)
          Db.Rollback();
        else
          Db.Commit();
        SyncLock.ExitWriteLock();
      }

    }
    #endregion Get

    #region Set
    public LorroRix.ObjectData.Track SetTrack(LorroRix.ObjectData.Track track)
    {
      if (track == null) return null;
      return base.SetEntity<LorroRix.ObjectData.Track, TrackDB>(track);
    }

    /// <summary>
    /// Only a null sequence is rejected; an empty one still reaches SetEntities. Names are trimmed
    /// for every track, while only default tracks are renumbered.
    /// </summary>
    public IEnumerable<LorroRix.ObjectData.Track> SetTracks(IEnumerable<LorroRix.ObjectData.Track> tracks)
    {
      if (tracks == null) return null;
      foreach (LorroRix.ObjectData.Track track in tracks)
      {
        var trackName = track.TrackName.Trim();
        string newName = trackName;
        if (track.IsDefault)
        {
          int i = 1;
          // Numbering starts at 1 and only applies on a clash with another stored default track.
          // For example, "Ring" with "Ring" and "Ring (1)" already stored becomes "Ring (2)". The
          // cap stops at "Ring (999)" in the same way as in DuplicateTrack.
          while (ExistDefaultTrackByName(newName, track.TrackId) && i < 1000)
          {
            newName = $"{trackName} ({i++})";
          }
        }
        // The new name is written back into the caller's object before the batch is saved.
        track.TrackName = newName;
      }

      return base.SetEntities<LorroRix.ObjectData.Track, LorroRix.DatabaseSqlite.Model.TrackDB>(tracks);
    }
    #endregion Set

    #region Delete
    /// <summary>
    /// Removes only the track row itself; no event copies that point to it through ParentId are
    /// touched here.
    /// </summary>
    public bool DeleteTrack(long id)
    {
      if (id <= 0) return false;
      return base.DeleteEntity<LorroRix.DatabaseSqlite.Model.TrackDB>(id);
    }

    public bool DeleteAllTracks(IEnumerable<long> ids)
    {
      if (ids.IsNullOrEmpty()) return false;
      var objs = ids.Cast<object>();
      return base.DeleteEntities<LorroRix.DatabaseSqlite.Model.TrackDB>(objs);
    }
    #endregion Delete
    #endregion Track
  }
  #endregion
}
