/*
 * Stores media record info in a hierarchical concurrent dictionary keyed by Id, with session id as
 * the parent key used to list and delete. Each method forwards to a single base class call.
 */
using System.Collections.Generic;

using Atom.Mvp;

using LorroRix.Client.IService.DataManager;

using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.DataManager
{
    public class MediaRecordInfoManager : DataManagerHierarchicalConcurrentDictionnaryReadOnly<long, long, MediaRecordInfo>, IMediaRecordInfoManager
    {
        #region Constructors

        public MediaRecordInfoManager()
            : base()
        {
        }

        #endregion

        #region Methods

        public IEnumerable<MediaRecordInfo> GetAllMediaRecordInfoBySession(long sessionId)
        {
            return GetValueByParent(sessionId);
        }

        public MediaRecordInfo GetMediaRecordInfo(long id)
        {
            return GetValue(id);
        }

        public void SetMediaRecordInfo(MediaRecordInfo item)
        {
            // Null items are ignored, so setting null never removes or changes an entry.
            if (item == null)
            {
                return;
            }
            AddValue(item.Id, item);
        }

        public void DeleteMediaRecordInfo(long id)
        {
            DeleteValue(id);
        }

        public void DeleteMediaRecordInfoBySession(long sessionId)
        {
            DeleteByParent(sessionId);
        }

        #endregion
    }
}
