/*
 * Handles a server result carrying race items. An error tagged with this client's instance id is
 * logged, raised as an error notification, and ends the task. Otherwise only the items belonging
 * to the session currently selected in SrvContextSelector are stored through RaceItemManager. One
 * message then carries the whole result to listeners. Exceptions are logged as warnings and not
 * rethrown.
 */
using System;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtSetRaceItems : MvpServerResultTask<LorroRixClientModel, WcfMsgSetRaceItems>
    {
        #region CONSTRUCTORS

        public SrtSetRaceItems(WcfMsgSetRaceItems msg) : base(msg)
        { }

        #endregion
        #region METHODS

        public override void ExecuteTask()
        {
            try
            {
                if ((Msg is not null) && (Msg.Result is not null))
                {
                    // The instance check keeps errors meant for other clients from being shown
                    // here; such results continue into the item handling below.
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
                                Title = "RaceItems Error"
                            };
                        Mdl.SendMvpMsg("ErrorNotificationReceived", notif);

                        return;
                    }

                    RaceItem[] ris = Msg.Result.RaceItems;
                    // A null or empty array skips both the store loop and the received message.
                    if (!ris.IsNullOrEmpty())
                    {
                        foreach (RaceItem ri in ris)
                        {
                            // Items from other sessions are ignored; with current session 12,
                            // items for sessions 12 and 11 store only the first.
                            if (ri.SessionId == Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                Mdl.RaceItemManager.SetRaceItem(ri);
                            }
                        }
                        // Sent with the full result after the loop, even when no item matched the
                        // current session.
                        Mdl.SendMvpMsg("SwmSetSrvResultsRaceInfosReceived", Msg.Result);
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
