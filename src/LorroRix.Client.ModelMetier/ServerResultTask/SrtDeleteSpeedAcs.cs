/*
 * Applies a server's SpeedAc deletion result to the client model. An error tagged with this
 * instance is logged, shown as a notification and followed by the end message. Otherwise every
 * returned id is passed to the SpeedAc manager, and one end message follows the loop. Exceptions
 * are caught and logged as warnings.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteSpeedAcs : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteSpeedAcs>
    {
        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // An error from another instance is handled like a success, so its id list, if
                    // any, is still deleted locally.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteSpeedAcs.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                        Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteSpeedAcs, Msg.Result);
                    }
                    else
                    {
                        long[] nIds = Msg.Result.SpeedAcs;
                        // A null or empty SpeedAcs array means no deletions and no end message.
                        if (!nIds.IsNullOrEmpty())
                        {
                            foreach (long item in nIds)
                            {
                                Mdl.SpeedAcManager.DeleteSpeedAc(item);
                            }
                            // Sent once for the whole batch, not per id, and only after every
                            // deletion has returned without throwing.
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteSpeedAcs, Msg.Result);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        public SrtDeleteSpeedAcs(WcfMsgDeleteSpeedAcs msg) : base(msg)
        {
        }
    }
}
