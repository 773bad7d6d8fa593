/*
 * Sends media record requests to the server through the model's WCF client, and reads media record
 * info from the model's manager. The three Ask methods only build and send one message each. An
 * exception while building or sending is logged as a warning and not rethrown. Reads call the
 * manager and send no message.
 */
namespace LorroRix.Client.ModelMetier.Service
{
    using Atom;
    using Atom.Core;
    using Atom.Mvp;
    using Client.IService.Service;
    using LorroRix.ObjectData;
    using LorroRix.ObjectData.WcfMessages;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ServiceMediaRecord : Service<LorroRixClientModel>, IServiceMediaRecord
    {
        public Client.IService.DataManager.IMediaRecordInfoManager MediaRecordInfoManager { get => this.Mdl.MediaRecordInfoManager; }
        public ServiceMediaRecord()
        {
        }

        /// <summary>
        /// Has no input check, so any session id, including zero, is sent.
        /// </summary>
        public void AskAllMediaRecordInfos(long sessionId)
        {
            try
            {
                WcfMsgGetAllMediaRecordInfos wcfMsgGetAllMediaRecordInfos = new(sessionId);
                this.Mdl.SrvWcfClient.SendWcfMsg(wcfMsgGetAllMediaRecordInfos);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }

        public void AskSetMediaRecordInfos(IEnumerable<MediaRecordInfo> mediaRecordInfos)
        {
            // Null or empty input returns before a message is built, so nothing is sent.
            if (mediaRecordInfos.IsNullOrEmpty()) return;
            try
            {
                // ToArray enumerates the records once here, and the model's InstanceID goes along
                // with them.
                WcfMsgSetMediaRecordInfos msg = new(new WcfMsgSetMediaRecordInfos.Arguments(mediaRecordInfos.ToArray(), this.Mdl.InstanceID));
                this.Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }

        public void AskDeleteMediaRecordInfos(IEnumerable<long> ids)
        {
            if (ids.IsNullOrEmpty()) return;
            try
            {
                WcfMsgDeleteMediaRecordInfos msg = new(new WcfMsgDeleteMediaRecordInfos.Arguments(ids.ToArray(), this.Mdl.InstanceID));
                this.Mdl.SrvWcfClient.SendWcfMsg(msg);
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(e);
            }
        }

        public IEnumerable<MediaRecordInfo> GetAllMediaRecordInfos(long sessionId)
        {
            // Sessions are filtered by the manager.
            return MediaRecordInfoManager.GetAllMediaRecordInfoBySession(sessionId);
        }
    }
}
