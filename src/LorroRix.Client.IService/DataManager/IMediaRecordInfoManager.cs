/*
 * Declares a MediaRecordInfo store keyed by long with get, set, delete and per-session listing.
 */
namespace LorroRix.Client.IService.DataManager;

public interface IMediaRecordInfoManager : IReadOnlyDataManager<long, MediaRecordInfo>
{
    void DeleteMediaRecordInfo(long id);
    IEnumerable<MediaRecordInfo> GetAllMediaRecordInfoBySession(long sessionId);
    MediaRecordInfo GetMediaRecordInfo(long id);
    void SetMediaRecordInfo(MediaRecordInfo item);
}
