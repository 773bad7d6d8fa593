/*
 * Applies a server reply of in/out times. Entries for the currently selected session are stored in
 * the in/out manager, and then the full result is broadcast to MVP listeners. An error addressed
 * to this client instance instead produces a logged error and a server notification. Exceptions
 * are logged as warnings.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetInOutTimes : MvpServerResultTask<LorroRixClientModel, WcfMsgSetInOutTimes>
    {
        public SrtSetInOutTimes(WcfMsgSetInOutTimes msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg is not null && Msg.Result is not null)
                {
                    // An error for a different instance falls through, and its times are still
                    // processed.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem ni = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = StaticNotifType.Server,
                            Title = StaticServerResultTask.ResultTitleInOutTimes
                        };
                        Mdl.SendMvpMsg(CstRC.MPV_NEW_NOTIF, ni);

                        return;
                    }

                    InOutTime[] iots = Msg.Result.InOutTimes;
                    if (!iots.IsNullOrEmpty())
                    {
                        foreach (InOutTime t in iots)
                        {
                            // Times for other sessions are skipped here but stay in Msg.Result, so
                            // the broadcast below still carries them. For example, with session 7
                            // current, two times from session 7 and one from session 8 store two
                            // and send all three.
                            if (t.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                Mdl.InOutManager.SetInOutTime(t);
                            }
                        }

                        Mdl.SendMvpMsg(CstRC.MPV_NEW_IN_OUT_TIMES, Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + CstRC.TASK_EXEC_EXCEPTION + ex.Message);
            }
        }
    }
}
