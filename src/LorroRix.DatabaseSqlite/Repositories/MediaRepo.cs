/*
 * Stores and reads three related kinds of media rows in SQLite: MediaRecordInfo rows, tied to a
 * session and a stream, and the MediaRecordFile and MediaRecordLog rows that point at them through
 * RecordId. Reads build SQL and pass it to the base class's GetAllByQuery, which returns the
 * object type mapped from the DB model type. Writes go through SetEntity, DeleteEntity or raw
 * Execute calls. Each method that deletes records clears their file and log rows first and the
 * record row last. It stops with false at the first step that fails.
 */
using Atom.Core;
using LorroRix.IDatabase.Repositories;
using LorroRix.ObjectData;
using LorroRix.DatabaseSqlite.Model;
using SQLite;

namespace LorroRix.DatabaseSqlite.Repositories;

public class MediaRepo(SQLiteConnection dbConnection) : BaseRepoSqlite(dbConnection), IMediaRepo
{
    //\\//\\//\\//\\//\\//\\//\\//\\//\\//\\ PUBLIC METHODS //\\//\\//\\//\\//\\//\\//\\//\\//\\//\\

    //------------------------------- MEDIA RECORD ------------------------------\\

    public IEnumerable<MediaRecordInfo> GetAllMediaRecordInfosBySession(long sessionId)
    {
        return GetAllByQuery<MediaRecordInfo, MediaRecordInfoDB>($"select * from MediaRecordInfo where SessionId = '{sessionId}'");
    }

    public IEnumerable<MediaRecordInfo> GetAllMediaRecordInfos(Guid streamId)
    {
        return GetAllByQuery<MediaRecordInfo, MediaRecordInfoDB>($"select * from MediaRecordInfo where StreamId = '{streamId}'");
    }

    public MediaRecordInfo GetMediaRecordInfo(Guid streamId, Guid sequenceId)
    {
        var mris = GetAllByQuery<MediaRecordInfo, MediaRecordInfoDB>($"select * from MediaRecordInfo where StreamId = '{streamId}' and SequenceId='{sequenceId}'");
        // Only the first match is returned; null comes back when the query gives null or no rows.
        return mris == null ? null : mris.FirstOrDefault();
    }

    public MediaRecordInfo SetMediaRecordInfo(MediaRecordInfo mediaRecordInfo)
    {
        // A null input returns null without touching the database; otherwise the result of
        // SetEntity is returned.
        return mediaRecordInfo == null ? null : SetEntity<MediaRecordInfo, MediaRecordInfoDB>(mediaRecordInfo);
    }


    //------------------------------- MEDIA RECORD FILE ------------------------------\\

    public IEnumerable<MediaRecordFile> GetAllMediaRecordFiles(long recordId)
    {
        return GetAllByQuery<MediaRecordFile, MediaRecordFileDB>($"select * from MediaRecordFile where RecordId = {recordId}");
    }

    public MediaRecordFile GetMediaRecordFile(long recordId, string fileName)
    {
        // The file name is bound as a parameter, so names containing quotes need no escaping; the
        // first matching row wins.
        var mrfs = GetAllByQuery<MediaRecordFile, MediaRecordFileDB>($"select * from MediaRecordFile where RecordId = {recordId} and Filename = ?", fileName);
        return mrfs == null ? null : mrfs.FirstOrDefault();
    }

    public MediaRecordFile SetMediaRecordFile(MediaRecordFile mediaRecordFile)
    {
        return mediaRecordFile == null ? null : SetEntity<MediaRecordFile, MediaRecordFileDB>(mediaRecordFile);
    }

    public double GetMediaRecordDuration(long recordId)
    {
        try
        {
            // Adds up Duration over every file of the record, e.g. files of 12.5 and 7.5 give
            // 20.0.
            return Db.ExecuteScalar<double>($"select sum(Duration) from MediaRecordFile where RecordId = {recordId}");
        }
        catch
        {
            // Any failure of the scalar query, including its conversion to double, yields 0
            // instead of an exception.
            return 0;
        }
    }

    public bool DeleteMediaRecord(long id)
    {
        // Non-positive ids are rejected before any row is touched.
        if (id <= 0)
            return false;

        // Children go first; if either child delete fails, the record row is kept.
        if (!DeleteAllMediaRecordFileByRecord(id))
            return false;

        if (!DeleteAllMediaRecordLogByRecord(id))
            return false;

        // Only reached after both child deletes reported success.
        return DeleteEntity<MediaRecordInfoDB>(id);
    }

    public bool DeleteAllMediaRecord(IEnumerable<long> ids)
    {
        if (ids.IsNullOrEmpty())
            return false;

        // Child rows are cleared id by id. A failing id, such as 0, returns false before any
        // MediaRecordInfo row is deleted, though the children of earlier ids are already gone.
        foreach (var id in ids)
        {
            if (!DeleteAllMediaRecordFileByRecord(id))
                return false;

            if (!DeleteAllMediaRecordLogByRecord(id))
                return false;
        }

        // All record rows are deleted in one call, and only once every child delete has succeeded.
        return DeleteEntities<MediaRecordInfoDB>(ids.Cast<object>());
    }

    public bool DeleteAllMediaRecordBySession(long sessionId)
    {
        if (sessionId <= 0)
            return false;

        // File rows are found through the records of the session, so they must go before the
        // records; the log rows of these records are removed the same way.
        if (Db.Execute("Delete from MediaRecordFile where RecordId in " +
                       "(Select Id from MediaRecordInfo where SessionId = ?)",
                       sessionId) < 0)
            return false;

        if (Db.Execute("Delete from MediaRecordLog where RecordId in " +
                       "(Select Id from MediaRecordInfo where SessionId = ?)",
                       sessionId) < 0)
            return false;

        // Execute returns the affected row count, so a session with no records still counts as
        // success.
        return Db.Execute("Delete from MediaRecordInfo where SessionId = ?", sessionId) >= 0;
    }

    public bool DeleteMediaRecordFile(long id)
    {
        if (id <= 0)
            return false;

        return DeleteEntity<MediaRecordFileDB>(id);
    }

    public bool DeleteAllMediaRecordFileByRecord(long recordId)
    {
        if (recordId <= 0)
            return false;

        // Zero deleted rows still counts as success; only a negative count fails.
        return Db.Execute("Delete from MediaRecordFile where RecordId = ?", recordId) >= 0;
    }

    //------------------------------- MEDIA RECORD LOG ------------------------------\\

    public IEnumerable<MediaRecordLog> GetAllMediaRecordLogs(Guid streamId)
    {
        // The left join is used only to sort logs by their record's StartTime. A log with no
        // matching record is kept, and SQLite sorts its null StartTime first.
        return GetAllByQuery<MediaRecordLog, MediaRecordLogDB>($"select MRL.* from MediaRecordLog MRL left join MediaRecordInfo MRI on MRL.RecordId = MRI.Id where MRL.StreamId = '{streamId}' order by MRI.StartTime");
    }

    public IEnumerable<MediaRecordLog> GetAllMediaRecordLogsBySession(long sessionId)
    {
        // Filtering on MRI.SessionId drops logs without a matching record, since their joined
        // SessionId is null.
        return GetAllByQuery<MediaRecordLog, MediaRecordLogDB>($"select MRL.* from MediaRecordLog MRL left join MediaRecordInfo MRI on MRL.RecordId = MRI.Id where MRI.SessionId = {sessionId} order by MRI.StartTime");
    }

    public MediaRecordLog GetMediaRecordLog(Guid streamId, long recordId)
    {
        var mrls = GetAllByQuery<MediaRecordLog, MediaRecordLogDB>($"select * from MediaRecordLog where StreamId = '{streamId}' and RecordId = {recordId}");
        // First match only; null when nothing matches or the query returns null.
        return mrls == null ? null : mrls.FirstOrDefault();
    }

    public MediaRecordLog SetMediaRecordLog(MediaRecordLog mediaRecordLog)
    {
        return mediaRecordLog == null ? null : SetEntity<MediaRecordLog, MediaRecordLogDB>(mediaRecordLog);
    }

    public bool DeleteAllMediaRecordLogByRecord(long recordId)
    {
        if (recordId <= 0)
            return false;

        return Db.Execute("Delete from MediaRecordLog where RecordId = ?", recordId) >= 0;
    }
}
