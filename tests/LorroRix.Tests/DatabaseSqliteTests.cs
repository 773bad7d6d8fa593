/*
 * Runs the SQLite repositories against a database file in a new temporary directory for each test,
 * since xUnit builds a fresh class instance per test. The constructor opens a single connection,
 * creates the tables and builds the session, time and race message repositories on it. Tests that
 * need another repository construct it on the same connection, so every write is visible to every
 * read. Each test seeds rows through the repositories and then checks them either through the
 * repositories or with direct SQL. Dispose closes the connection before deleting the directory.
 */
using LorroRix.DatabaseSqlite.Model;
using LorroRix.DatabaseSqlite.Repositories;
using LorroRix.DatabaseSqlite.Scripts;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using LorroRix.StaticData;
using SQLite;
using Xunit;

namespace LorroRix.Tests;

/// <summary>
/// The SQLite repositories on a temporary database file. DbManagerSqlite itself also creates the
/// Driver table, whose model holds a WPF Color, so here the repositories are built on a connection
/// holding every other table, the way DbManagerSqlite builds them.
/// </summary>
public class DatabaseSqliteTests : IDisposable
{
    /// <summary>
    /// Created per instance, so no two tests ever share a database file.
    /// </summary>
    private readonly string _dir = Directory.CreateTempSubdirectory("lorrorix-db").FullName;
    private readonly SQLiteConnection _db;
    private readonly IEventSessionRepo _sessions;
    private readonly ITimeRepo _times;
    private readonly IRaceMessageRepo _messages;

    public DatabaseSqliteTests()
    {
        // FullMutex serialises use of the one connection, and the final true stores DateTime
        // values as ticks.
        _db = new SQLiteConnection(Path.Combine(_dir, "timing.db"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
        // The Class table is left out here; the migration test creates it itself.
        _db.CreateTables(CreateFlags.None, typeof(EventDB), typeof(SessionDB), typeof(LapTimeDB), typeof(InOutTimeDB), typeof(InterTimeDB),
            typeof(GpsInfoDB), typeof(SpeedAcDB), typeof(RaceItemDB), typeof(RaceMessageDB), typeof(CustomValueDB), typeof(DataStreamConfigDB),
            typeof(MediaRecordInfoDB), typeof(MediaRecordFileDB), typeof(MediaRecordLogDB), typeof(TextMessageDB), typeof(TrackDB), typeof(ReportDB));
        _sessions = new EventSessionRepo(_db);
        _times = new TimeRepo(_db);
        _messages = new RaceMessageRepo(_db);
    }

    public void Dispose()
    {
        // The connection is closed first so that the database file is released before its
        // directory is removed.
        _db.Close();
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Each call also creates a new event, so two sessions from this helper never share an event.
    /// </summary>
    private Session NewSession()
    {
        var ev = _sessions.SetEvent(new Event { Name = "24h" });
        return _sessions.SetSession(new Session { EventId = ev.Id, Name = "Race" });
    }

    /// <summary>
    /// Car 7 is fixed, and the times scale with the lap number: lap 3 gives PassingTime 300000 and
    /// RaceTime 300.
    /// </summary>
    private static LapTime Lap(long sessionId, int number, double time) => new()
    {
        SessionId = sessionId, CarId = 7, LapNumber = number, Laptime = time, IsUsed = true,
        LapType = LapType.Normal, TimeType = TimeType.FL, PassingTime = number * 100_000, RaceTime = number * 100,
    };

    [Fact]
    public void StreamUpdateOfALapKeepsTheUserEdits()
    {
        var session = NewSession();
        var lap = _times.SetLapTimes(new[] { Lap(session.Id, 3, 95.2) }).Single();
        lap.Comment = "slow puncture";
        // This saves a user edit on the stored row, which keeps its Id.
        _times.SetLapTime(lap);

        // Same session, car and lap number 3 as the stored lap; only the time differs, and the
        // stream update keeps the Id and comment while taking 94.8.
        _times.SetLapTimes(new[] { Lap(session.Id, 3, 94.8) }, fromDataStream: true);

        var stored = Assert.Single(_times.GetAllLapTimeByCarAndSession(7, session.Id));
        Assert.Equal((lap.Id, 94.8, "slow puncture"), (stored.Id, stored.Laptime, stored.Comment));
    }

    [Fact]
    public void StreamLapOverAPitInIsStoredUnusedAsAnInLap()
    {
        var session = NewSession();
        // A pit-in on lap 4 at race time 390, just before lap 4 ends at 400, turns that stream lap
        // into an unused box in-lap; lap 5 is left normal.
        _times.SetInouts(new[] { new InOutTime { SessionId = session.Id, CarId = 7, LapNumber = 4, TimeType = TimeType.IN, PassingTime = 390_000, RaceTime = 390 } });

        _times.SetLapTimes(new[] { Lap(session.Id, 4, 120), Lap(session.Id, 5, 95) }, fromDataStream: true);

        var laps = _times.GetAllLapTimeBySession(session.Id).OrderBy(l => l.LapNumber).ToArray();
        Assert.Equal((false, LapType.In, TimeType.FLBox), (laps[0].IsUsed, laps[0].LapType, laps[0].TimeType));
        Assert.Equal((true, LapType.Normal), (laps[1].IsUsed, laps[1].LapType));
    }

    [Fact]
    public void DeletingASessionRemovesOnlyItsTimesAndMessages()
    {
        var kept = NewSession();
        var deleted = NewSession();
        // Both sessions get one lap and one message, so the checks after the delete show which
        // rows survived.
        foreach (var s in new[] { kept, deleted })
        {
            _times.SetLapTimes(new[] { Lap(s.Id, 2, 96) });
            _messages.SetRaceMessages(new[] { new RaceMessage { SessionId = s.Id, Message = "Car 7 track limits", PassingTime = 1 } });
        }

        Assert.True(_sessions.DeleteSession(deleted.Id));

        Assert.Null(_sessions.GetSession(deleted.Id));
        Assert.False(_times.HasData(deleted.Id));
        // A session with no messages yields null here, not an empty list.
        Assert.Null(_messages.GetAllRaceMessageBySession(deleted.Id));
        Assert.True(_times.HasData(kept.Id));
        Assert.Single(_messages.GetAllRaceMessageBySession(kept.Id));
    }

    [Fact]
    public void ABatchOfRaceItemsForANewSessionDropsItsRepeatsAndUnknownItems()
    {
        var session = NewSession();
        // PassingTime is the race time times 1000.
        RaceItem Item(ItemType type, int t) => new() { SessionId = session.Id, ItemType = type, RaceTime = t, PassingTime = t * 1000 };

        // The batch holds two RaceStarts, two YellowFlags and one Not_Defined. Only the earlier
        // item of each repeated type is stored (race times 10 and 30), and Not_Defined is dropped.
        new RaceItemRepo(_db).SetRaceItems(new[] { Item(ItemType.RaceStart, 10), Item(ItemType.RaceStart, 20), Item(ItemType.YellowFlag, 30), Item(ItemType.YellowFlag, 40), Item(ItemType.Not_Defined, 50) });

        Assert.Equal(new[] { (ItemType.RaceStart, 10d), (ItemType.YellowFlag, 30d) },
            new RaceItemRepo(_db).GetAllRaceItemBySession(session.Id).OrderBy(r => r.RaceTime).Select(r => (r.ItemType, r.RaceTime)));
    }

    [Fact]
    public void ReportNamesAndTrackCopies()
    {
        IReportRepo reports = new ReportRepo(_db);
        var first = reports.SetReport(new Report { Name = "Stints", LastUpdateDateUtc = DateTime.UtcNow });
        var second = reports.SetReport(new Report { Name = "Gaps", LastUpdateDateUtc = DateTime.UtcNow });
        // The name counts as taken only by a different report: checking against the report that
        // already holds it returns false.
        Assert.False(reports.IsReportNameExist(first.Id, "Stints"));
        Assert.True(reports.IsReportNameExist(second.Id, "Stints"));
        reports.UpdateReportName(second.Id, "Laps", DateTime.UtcNow);
        Assert.Equal("Laps", reports.GetReport(second.Id).Name);

        ITrackRepo tracks = new TrackRepo(_db);
        var spa = tracks.SetTracks(new[] { new Track { TrackName = "Spa", IsDefault = true, TrackLength = 7004 } }).Single();
        var ev = _sessions.SetEvent(new Event { Name = "Spa 24h" });
        // The copy is tied to the new event, and its name gains " (Event)" while its default flag
        // is cleared.
        tracks.DuplicateTrack(spa.TrackId, ev.Id);
        var copy = tracks.GetTrackEvent(ev.Id);
        Assert.Equal(("Spa (Event)", false, 7004), (copy.TrackName, copy.IsDefault, copy.TrackLength));
    }

    [Fact]
    public void DeletingTheMediaRecordsOfASessionAlsoDeletesTheirLogs()
    {
        var media = new MediaRepo(_db);
        var stream = Guid.NewGuid();
        // No session row with Id 4 exists; the media rows only carry the number.
        var record = media.SetMediaRecordInfo(new MediaRecordInfo { SessionId = 4, StreamId = stream, SequenceId = Guid.NewGuid(), StartTime = DateTime.UtcNow });
        media.SetMediaRecordLog(new MediaRecordLog { StreamId = stream, RecordId = record.Id, Logs = "recording" });

        Assert.True(media.DeleteAllMediaRecordBySession(4));

        // The log is linked only through RecordId, and it is counted straight from the table.
        Assert.Equal(0, _db.ExecuteScalar<int>("select count(*) from MediaRecordLog"));
    }

    [Fact]
    public void AnEventValueSavedAgainAfterARestartReplacesTheStoredOne()
    {
        // No car, session or lap: the value belongs to the event. The cache is emptied between
        // the saves, as by a restart.
        var values = new CustomFieldValueRepo(_db);
        values.SetCustomValue(new CustomValue(0, 1, 0, 0, 0, 9, 1.5, null, null));
        // Emptying the cache means the second save must find the stored row in the database.
        // Single below fails if a second row was added instead.
        values.CustomValueCacheManager.Clear();
        values.SetCustomValue(new CustomValue(0, 1, 0, 0, 0, 9, 2.5, null, null));

        Assert.Equal(2.5, _db.Query<CustomValueDB>("select * from CustomValue").Single().NumberValue);
    }

    [Fact]
    public void MigrationToVersion5SetsTheClassDrivingTimes()
    {
        // Adds a GT3 class with no driving times, for the migration to fill.
        _db.CreateTable<ClassDB>();
        _db.Execute("insert into Class (EventId, Name) values (1, 'GT3')");

        MigrateToVersion5.MigrateDatabase(_db);

        // The expected values in seconds: a 21600 window, 14400 at most inside it and 43200 at
        // most in the race.
        Assert.Equal(new[] { 6d * 3600, 4d * 3600, 12d * 3600 },
            _db.Query<ClassDB>("select * from Class").Select(c => new[] { c.DrivingTimeWindowSize, c.DrivingTimeMaxTimeInWindow, c.DrivingTimeMaxTimeInRace }).Single());
    }
}
