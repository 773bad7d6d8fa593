/*
 * Opens a SQLite database file through sqlite-net, brings its schema up to the version this code
 * expects, and then hands out one repository object per data area, all sharing one connection.
 * InitConnection drives the sequence: it opens the connection, creates any missing tables and
 * indexes, stamps or migrates the version, and only then builds the repositories. Migrations are
 * looked up by target version in a table filled in the constructor and run one version at a time.
 * Before migrating, it copies the database file so that a failed upgrade can be undone by copying
 * the backup over the original.
 */
using LorroRix.DatabaseSqlite.Repositories;
using LorroRix.IDatabase;
using LorroRix.IDatabase.Repositories;
using SQLite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LorroRix.DatabaseSqlite;

public class DbManagerSqlite : IDbManager
{
    /// <summary>
    /// Starts as a null logger so the field is never null; the constructor then replaces it with
    /// the class logger.
    /// </summary>
    private NLog.Logger _logger = NLog.LogManager.CreateNullLogger();
    /// <summary>
    /// Set once Dispose has run, so that later calls do nothing.
    /// </summary>
    private bool _disposedValue;
    /// <summary>
    /// Single connection shared by every repository; it is replaced by a fresh connection when a
    /// failed migration restores the backup file.
    /// </summary>
    private SQLiteConnection _db;

    private IEventSessionRepo _eventSessionRepo;
    private ICarDriverRepo _carDriverRepo;
    private ITimeRepo _timeRepo;
    private IRaceMessageRepo _raceMsgRepo;
    private IRaceItemRepo _raceItemRepo;
    private ISpeedAcRepo _speedAcRepo;
    private IDatabaseVersionRepo _dbVersionRepo;
    private IDataStreamConfigRepo _dataStreamConfigRepo;
    private ITrackRepo _trackRepo;
    private ICustomFieldValueRepo _customFieldValueRepo;
    private ICustomViewRepo _customViewRepo;
    private IGpsRepo _gpsRepo;
    private IMediaRepo _mediaRepo;
    private ITextMessageRepo _textMessageRepo;
    private IClassRepo _classRepo;
    private IPitBoardRepo _pitBoardRepo;
    private IReportRepo _reportRepo;


    /// <summary>
    /// Maps a target schema version to the step that upgrades the previous version to it, so key 2
    /// upgrades a version-1 database. The migration loop steps over a version with no entry without
    /// running anything, and it writes no version row for it.
    /// </summary>
    private Dictionary<int, Action<SQLiteConnection>> _migrationTable = new Dictionary<int, Action<SQLiteConnection>>();

    public DbManagerSqlite() : base()
    {
        this._logger = NLog.LogManager.GetCurrentClassLogger();

        // register migration
        _migrationTable.Add(2, (db) => Scripts.MigrateToVersion2.MigrateDatabase(db));
        _migrationTable.Add(3, (db) => Scripts.MigrateToVersion3.MigrateDatabase(db));
        _migrationTable.Add(4, (db) => Scripts.MigrateToVersion4.MigrateDatabase(db));
        _migrationTable.Add(5, (db) => Scripts.MigrateToVersion5.MigrateDatabase(db));
        // Unlike the other steps, the version 6 step also receives the logger.
        _migrationTable.Add(6, (db) => Scripts.MigrateToVersion6.MigrateDatabase(db, _logger));
    }

    /// <summary>
    /// Optional progress callback, invoked before and after each migration step; it may stay null.
    /// </summary>
    public Action<string> UpdateStatus { get; set; }

    #region Database
    /// <summary>
    /// Target schema version: a new database is stamped with it directly and an older one is
    /// migrated up to it, so raising it goes together with registering a migration under the new
    /// number.
    /// </summary>
    public int DatabaseCurrentVersion => 6;

    /// <summary>
    /// Chemin de la base de données
    /// </summary>
    public string DatabasePath => _db?.DatabasePath;

    /// <summary>
    /// These repository properties stay null until InitConnection has reached InitiRepositories.
    /// </summary>
    public IEventSessionRepo EventSessionRepo => _eventSessionRepo;

    public ICarDriverRepo CarDriverRepo => _carDriverRepo;

    public ITimeRepo TimeRepo => _timeRepo;

    public IRaceMessageRepo RaceMsgRepo => _raceMsgRepo;

    public IRaceItemRepo RaceItemRepo => _raceItemRepo;

    public ISpeedAcRepo SpeedAcRepo => _speedAcRepo;

    public IDatabaseVersionRepo DbVersionRepo => _dbVersionRepo;

    public IDataStreamConfigRepo DataStreamConfigRepo => _dataStreamConfigRepo;

    public ITrackRepo TrackRepo => _trackRepo;

    public ICustomFieldValueRepo CustomFieldValueRepo => _customFieldValueRepo;

    public ICustomViewRepo CustomViewRepo => _customViewRepo;

    public IGpsRepo GpsRepo => _gpsRepo;

    public IMediaRepo MediaRepo => _mediaRepo;

    public ITextMessageRepo TextMessageRepo => _textMessageRepo;

    public IClassRepo ClassRepo => _classRepo;

    public IPitBoardRepo PitBoardRepo => _pitBoardRepo;

    public IReportRepo ReportRepo => _reportRepo;

    /// <summary>
    /// Initialize the connection with database
    /// </summary>
    /// <param name="cxstring"></param>
    /// <returns></returns>
    public bool InitConnection(string cxstring)
    {
        // A null or blank string returns false and leaves any existing connection untouched.
        if (string.IsNullOrWhiteSpace(cxstring))
            return false;

        try
        {
            // FullMutex opens the connection in serialized mode, which matters because migration
            // steps run on a thread-pool thread through Task.Run. Create makes a new empty file
            // when none exists.
            _db = new SQLiteConnection(cxstring, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);

            this.CreateOrUpdateDatabase();
            // Repositories are built after the schema step because a failed migration can replace
            // _db with a reopened connection, and the repositories must receive that one.
            this.InitiRepositories();

            return true;
        }
        catch (Exception ex)
        {
            // Any exception from opening the file, creating the schema or building the
            // repositories is logged and reported as false rather than thrown.
            this._logger.Error("InitConnection error : " + ex.ToString());
            return false;
        }
    }

    public bool Close()
    {
        try
        {
            // Also returns true when no connection was ever opened.
            _db?.Close();
            return true;
        }
        catch (Exception ex)
        {
            _logger.Error("Close error : " + ex.ToString());
            return false;
        }
    }

    public bool ReduceSize()
    {
        try
        {
            // VACUUM rebuilds the database file to release unused pages; with no connection it
            // does nothing and still returns true.
            _db?.Execute("VACUUM;");
            return true;
        }
        catch (Exception ex)
        {
            _logger.Error("ReduceSize error : " + ex.ToString());
            return false;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            // The connection is only released on the explicit disposing path.
            if (disposing)
            {
                _db?.Dispose();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Create database if not exist
    /// </summary>
    /// <returns></returns>
    private bool CreateOrUpdateDatabase()
    {
        // Without an open connection there is nothing to create or migrate.
        if (_db == null)
            return false;

        // Stays empty unless a migration backup was made; the catch block checks it to decide
        // whether to restore.
        var dbPathWithBackup = string.Empty;
        try
        {
            // CreateTable creates each missing table and adds model columns that an existing table
            // lacks, so a fresh file ends up with the full current schema.
            _db.CreateTable<Model.DatabaseVersionDB>();
            _db.CreateTable<Model.EventDB>();
            _db.CreateTable<Model.SessionDB>();
            _db.CreateTable<Model.CarDB>();
            _db.CreateTable<Model.DriverDB>();
            _db.CreateTable<Model.LapTimeDB>();
            _db.CreateTable<Model.SpeedAcDB>();
            _db.CreateTable<Model.RaceItemDB>();
            _db.CreateTable<Model.RaceMessageDB>();
            _db.CreateTable<Model.InOutTimeDB>();
            _db.CreateTable<Model.InterTimeDB>();
            _db.CreateTable<Model.DataStreamConfigDB>();
            _db.CreateTable<Model.TrackDB>();
            _db.CreateTable<Model.CustomFieldDB>();
            _db.CreateTable<Model.CustomValueDB>();
            _db.CreateTable<Model.CustomViewDB>();
            _db.CreateTable<Model.GpsInfoDB>();
            _db.CreateTable<Model.MediaRecordInfoDB>();
            _db.CreateTable<Model.MediaRecordFileDB>();
            _db.CreateTable<Model.MediaRecordLogDB>();
            _db.CreateTable<Model.TextMessageDB>();
            _db.CreateTable<Model.ClassDB>();
            _db.CreateTable<Model.PitBoardPresetDB>();
            _db.CreateTable<Model.ReportDB>();
            // This failure is thrown before any backup exists, so the catch below only logs it.
            if (!CreateIndexes())
                throw new Exception("Error while creating indexes.");

            // check db version
            var vers = _db.ExecuteScalar<int>("Select ifnull(Max(Id), 0) from DatabaseVersion;");
            // ifnull turns an empty DatabaseVersion table into 0, so 0 means the tables were just
            // created from the current models; the database is stamped with the current version
            // and no migration runs.
            if (vers == 0)
            {
                _db.Insert(new Model.DatabaseVersionDB
                {
                    Id = DatabaseCurrentVersion,
                    DateVersion = DateTime.UtcNow,
                    Version = "V" + DatabaseCurrentVersion
                });
            }
            else if (vers < DatabaseCurrentVersion)
            {
                // Create backup
                dbPathWithBackup = Path.Combine(_db.DatabasePath.Replace(Path.GetFileName(_db.DatabasePath), string.Empty), Path.GetFileNameWithoutExtension(_db.DatabasePath) + "_autoBackup.db");
                // For /data/race.db the previous line builds /data/race_autoBackup.db in the same
                // folder; the copy overwrites any earlier backup.
                File.Copy(_db.DatabasePath, dbPathWithBackup, true);

                // Do migration
                while (vers < DatabaseCurrentVersion)
                {
                    // The pre-increment makes vers the target version. For example, a database at
                    // version 3 runs steps 4, 5 and 6 in that order, inserting a version row after
                    // each one.
                    if (_migrationTable.TryGetValue(++vers, out var migration))
                    {
                        UpdateStatus?.Invoke($"Starting database migration version {vers}...{Environment.NewLine}Please wait.");
                        // Wait blocks until the step and its version row are done, so steps never
                        // overlap and the captured vers still holds this iteration's value. An
                        // exception inside surfaces from Wait wrapped in an AggregateException,
                        // lands in the catch below, and leaves no version row for that step.
                        Task.Run(() =>
                        {
                            // Call migration
                            migration(_db);

                            // Update db version
                            _db.Insert(new Model.DatabaseVersionDB()
                            {
                                Id = vers,
                                DateVersion = DateTime.UtcNow,
                                Version = "V" + vers
                            });
                        }).Wait();

                        UpdateStatus?.Invoke($"Database migration version {vers} completed.");
                    }
                }
            }

            return true;
        }
        catch (Exception ex)
        {
            _logger.Error("CreateOrUpdateDatabase error : " + ex.ToString());

            // Restore backup
            if (!string.IsNullOrEmpty(dbPathWithBackup))
            {
                // The connection is closed so the file can be overwritten, the backup is copied
                // back, and a new connection is opened on the restored file. Errors during the
                // restore are caught and ignored, so the false result is the only signal the
                // caller gets.
                try
                {
                    var dbPath = _db.DatabasePath;
                    _db.Close();
                    File.Copy(dbPathWithBackup, dbPath, true);
                    _db = new SQLiteConnection(dbPath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, true);
                }
                catch (Exception) { }
            }
            return false;
        }
    }

    /// <summary>
    /// Initialize the repositories
    /// </summary>
    private void InitiRepositories()
    {
        // With no connection the repositories stay null.
        if (_db == null)
            return;

        // Each repository gets the same connection instance, so they all read and write the same
        // open database.
        _carDriverRepo = new CarDriverRepo(_db);
        _eventSessionRepo = new EventSessionRepo(_db);
        _raceMsgRepo = new RaceMessageRepo(_db);
        _timeRepo = new TimeRepo(_db);
        _raceItemRepo = new RaceItemRepo(_db);
        _speedAcRepo = new SpeedAcRepo(_db);
        _dbVersionRepo = new DbVersionRepo(_db);
        _dataStreamConfigRepo = new DataStreamConfigRepo(_db);
        _trackRepo = new TrackRepo(_db);
        _customFieldValueRepo = new CustomFieldValueRepo(_db);
        _customViewRepo = new CustomViewRepo(_db);
        _gpsRepo = new GpsRepo(_db);
        _mediaRepo = new MediaRepo(_db);
        _textMessageRepo = new TextMessageRepo(_db);
        _classRepo = new ClassRepo(_db);
        _pitBoardRepo = new PitBoardRepo(_db);
        _reportRepo = new ReportRepo(_db);
    }

    /// <summary>
    /// Create the indexes
    /// </summary>
    /// <returns></returns>
    private bool CreateIndexes()
    {
        try
        {
            // Any CreateIndex call that returns a negative value counts as a failure. Its
            // exception stops the remaining indexes, and the catch turns it into a logged false,
            // which CreateOrUpdateDatabase rethrows as its own error.
            if (_db.CreateIndex("CustomValuesSearchFullIndex", "CustomValue", ["EventId", "CustomFieldId", "CarId", "SessionId", "LapNumber"]) < 0)
                throw new Exception("Error while creating CustomValue index.");
            if (_db.CreateIndex("CustomFieldSearchFullIndex", "CustomField", ["EventId", "Name"]) < 0)
                throw new Exception("Error while creating CustomField index.");
            if (_db.CreateIndex("CarSearchFullIndex", "Car", ["EventId", "CarNumber"]) < 0)
                throw new Exception("Error while creating Car index.");
            if (_db.CreateIndex("DriverSearchFullIndex", "Driver", ["CarId", "ProviderId"]) < 0)
                throw new Exception("Error while creating Driver index.");
            if (_db.CreateIndex("InOutTimeSearchFullIndex", "InOutTime", ["SessionId", "CarId", "LapNumber", "TimeType", "PassingTime"]) < 0)
                throw new Exception("Error while creating InOutTime index.");
            if (_db.CreateIndex("InterTimeSearchFullIndex", "InterTime", ["SessionId", "CarId", "LapNumber", "TimeType"]) < 0)
                throw new Exception("Error while creating InterTime index.");
            if (_db.CreateIndex("LapTimeSearchFullIndex", "LapTime", ["SessionId", "CarId", "LapNumber"]) < 0)
                throw new Exception("Error while creating LapTime index.");
            if (_db.CreateIndex("SpeedAcSearchFullIndex", "SpeedAc", ["SessionId", "CarId", "LapNumber", "SpeedAcType"]) < 0)
                throw new Exception("Error while creating SpeedAc index.");
            if (_db.CreateIndex("MediaRecordInfoFullIndex", "MediaRecordInfo", ["StreamId", "SequenceId"]) < 0)
                throw new Exception("Error while creating MediaRecordInfo index.");
            if (_db.CreateIndex("MediaRecordFileFullIndex", "MediaRecordFile", ["RecordId", "FileName"]) < 0)
                throw new Exception("Error while creating MediaRecordFile index.");
            if (_db.CreateIndex("MediaRecordLogFullIndex", "MediaRecordLog", ["StreamId", "RecordId"]) < 0)
                throw new Exception("Error while creating MediaRecordLog index.");
            if (_db.CreateIndex("TextMessageFullIndex", "TextMessage", ["SessionId", "CarId", "StartTime"]) < 0)
                throw new Exception("Error while creating TextMessage index.");
            if (_db.CreateIndex("ClassSearchFullIndex", "Class", ["EventId", "Name"]) < 0)
                throw new Exception("Error while creating Class index.");

            return true;
        }
        catch (Exception ex)
        {
            _logger.Error("CreateIndexes error : " + ex.ToString());
            return false;
        }
    }

    #endregion
}
