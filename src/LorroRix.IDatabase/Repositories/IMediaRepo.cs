/*
 * Media recordings are read per session or found by their stream and sequence Guids. Their files
 * are found by record id and file name, and their logs by stream Guid and record id. Files can be
 * deleted for a single record at once.
 */
using LorroRix.ObjectData;

namespace LorroRix.IDatabase.Repositories;

public interface IMediaRepo
{
    IEnumerable<MediaRecordInfo> GetAllMediaRecordInfosBySession(long sessionId);
    MediaRecordInfo GetMediaRecordInfo(Guid streamId, Guid sequenceId);
    MediaRecordInfo SetMediaRecordInfo(MediaRecordInfo mediaRecordInfo);
    IEnumerable<MediaRecordFile> GetAllMediaRecordFiles(long recordId);
    MediaRecordFile GetMediaRecordFile(long recordId, string fileName);
    MediaRecordFile SetMediaRecordFile(MediaRecordFile mediaRecordFile);
    bool DeleteAllMediaRecord(IEnumerable<long> ids);
    bool DeleteAllMediaRecordFileByRecord(long recordId);
    IEnumerable<MediaRecordLog> GetAllMediaRecordLogsBySession(long sessionId);
    MediaRecordLog GetMediaRecordLog(Guid streamId, long recordId);
    MediaRecordLog SetMediaRecordLog(MediaRecordLog mediaRecordLog);
}
