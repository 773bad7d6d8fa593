/*
 * Reads media record infos per session, saves them in bulk returning what was stored, and deletes
 * them by an array of ids, with an error message out.
 */
using System.Collections.Generic;
using Atom.Mvp;
using LorroRix.ObjectData;
using LorroRix.StaticData;

namespace LorroRix.IService
{
    public interface IServiceMediaRecord : Atom.Mvp.IService
    {
        IEnumerable<MediaRecordInfo> GetAllMediaRecordInfos(long sessionId);
        IEnumerable<MediaRecordInfo> SetMediaRecordInfos(IEnumerable<MediaRecordInfo> mediaRecordInfos, out string errMsg);
        bool DeleteMediaRecordInfos(long[] mediaRecordInfos, out string errMsg);
    }
}
