/*
 * Handles a server result carrying a single session. An error tagged with this instance's id is
 * logged, raised as an error notification, and ends the task. Otherwise a non-null session is
 * stored through SessionManager, and listeners are then told through a message that carries the
 * whole result. The session is not compared with the session currently selected in
 * SrvContextSelector. Exceptions are logged as warnings and not rethrown.
 */
using System;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetSession : MvpServerResultTask<LorroRixClientModel, WcfMsgSetSession>
    {
        #region CONSTRUCTORS

        public SrtSetSession(WcfMsgSetSession msg) : base(msg)
        { }

        #endregion
        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // An error tagged with another instance's id falls through, so its session is
                    // still stored if present.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem notif =
                            new()
                            {
                                Date = DateTime.Now,
                                Level = NotificationItem.NotificationLevel.Error,
                                Message = Msg.Result.ErrorMsg,
                                NotificationSource = "RceCTRLClient",
                                Title = "SetSession Error"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    Session? session = Msg.Result.Session;
                    // A null session skips both the store and the received message.
                    if (session is not null)
                    {
                        Mdl.SessionManager.SetSession(session);
                        // Sent after SetSession, so listeners see the manager already updated.
                        Mdl.SendMvpMsg("SwmSetSrvResultsSessionReceived", Msg.Result);
                    }
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(this.GetType().Name + " : " + ex.Message);
            }
        }

        #endregion
    }
}
