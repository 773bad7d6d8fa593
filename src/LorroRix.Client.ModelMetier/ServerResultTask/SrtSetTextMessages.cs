/*
 * Handles a server reply carrying text messages on the client. If the reply holds an error
 * addressed to this client instance, the error is logged and raised as an error notification.
 * Otherwise each text message belonging to the current session is handed to the model's text
 * message manager, and the whole result is broadcast on the DataTextMessage channel. Any exception
 * is caught and logged as a warning prefixed with the class name, so a malformed reply ends in a
 * log line rather than propagating.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using WcfMessages = LorroRix.ObjectData.WcfMessages;

using System;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    /// <summary>
    /// Serveur result task 'SrtSetTextMessages'.
    /// </summary>
    public class SrtSetTextMessages : MvpServerResultTask<LorroRixClientModel, WcfMessages.WcfMsgSetTextMessages>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SrtSetTextMessages"/> class.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        public SrtSetTextMessages(WcfMessages.WcfMsgSetTextMessages msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Traitement du message 'WcfMsgSetTextMessages' coté client.
        /// </summary>
        public override void ExecuteTask()
        {

            try
            {
                // Without a message or result there is nothing to process, and the task ends
                // without logging or notifying.
                if ((this.Msg != null) && (this.Msg.Result != null))
                {
                    // An error counts only when its InstanceId matches this client. An error
                    // tagged with another instance falls through, and its text messages are still
                    // processed below.
                    if (!string.IsNullOrEmpty(this.Msg.Result.ErrorMsg) &&
                        (this.Mdl.InstanceID == this.Msg.Result.InstanceId))
                    {
                        this.Mdl.Logger.Error(this.Msg.Result.ErrorMsg);

                        // Affichage du message d'erreur 
                        NotificationItem notification = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = this.Msg.Result.ErrorMsg,
                            NotificationSource = "Serveur",
                            Title = "Erreur avec le serveur",
                        };

                        this.Mdl.SendMvpMsg(LorroRixClientModel.MsgDataNotification, notification);

                        // Returning here skips the text message update, so an error reply for this
                        // instance never reaches the dashboard channel.
                        return;
                    }

                    TextMessage[] textMessages = this.Msg.Result.TextMessages;

                    // A null or empty array sends nothing, not even the dashboard message. When
                    // there are entries, the broadcast carries the unfiltered result, including
                    // messages of other sessions that were not stored.
                    if (!textMessages.IsNullOrEmpty())
                    {
                        // Mise à jour du TextMsgManager
                        foreach (var tm in textMessages)
                        {
                            // 1. Filtrage par SessionId
                            if (tm.SessionId == this.Mdl.SrvContextSelector.CurrentSessionId)
                            {
                                // 2. Délégation au TextMsgManager
                                this.Mdl.TextMsgManager.SetTextMessage(tm);
                            }
                        }

                        // Notification du tableau de bord
                        this.Mdl.SendMvpMsg(LorroRixClientModel.DataTextMessage, this.Msg.Result);
                    }
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + " - " + e.Message);
            }
        }
    }
}
