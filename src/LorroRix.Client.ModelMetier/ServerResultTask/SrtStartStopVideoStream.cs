/*
 * Reports a reply to a start/stop video stream request in the same way as the CSV stream handler.
 * Any error text is logged as a warning and pushed as an error notification. The result is then
 * broadcast on the DataStartStopVideoStream channel, and an info notification with the status
 * follows. A null message or result does nothing, and exceptions are logged as warnings.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using WcfMessages = LorroRix.ObjectData.WcfMessages;

using System;



namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    /// <summary>
    /// Serveur result task 'SrtStartStopVideoStream'.
    /// </summary>
    public class SrtStartStopVideoStream : MvpServerResultTask<LorroRixClientModel, WcfMessages.WcfMsgStartStopVideoStream>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SrtStartStopVideoStream"/> class.
        /// </summary>
        /// <param name="msg">The MSG.</param>
        public SrtStartStopVideoStream(WcfMessages.WcfMsgStartStopVideoStream msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Traitement du message 'WcfMsgStartStopVideoStream' coté client.
        /// </summary>
        public override void ExecuteTask()
        {
            try
            {
                if ((this.Msg != null) && (this.Msg.Result != null))
                {
                    // An error neither ends the task nor depends on the reply's instance, so the
                    // status broadcast and the info notification still follow it.
                    if (!string.IsNullOrEmpty(this.Msg.Result.ErrorMsg))
                    {
                        this.Mdl.Logger.Warn(this.Msg.Result.ErrorMsg);

                        // Affichage du message d'erreur 
                        NotificationItem notification1 = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = this.Msg.Result.ErrorMsg,
                            NotificationSource = "Serveur",
                            Title = "Erreur avec le serveur",
                        };

                        this.Mdl.SendMvpMsg(LorroRixClientModel.MsgDataNotification, notification1);
                    }

                    // The result goes out before the status notification, so dashboard subscribers
                    // receive the data message first.
                    this.Mdl.SendMvpMsg(LorroRixClientModel.DataStartStopVideoStream, this.Msg.Result);

                    // The status is inserted between quotes. For example, a Status of X yields the
                    // message: Le statut stream vidéo est 'X'.
                    NotificationItem notification = new NotificationItem
                    {
                        Date = DateTime.Now,
                        Level = NotificationItem.NotificationLevel.Info,
                        Message = "Le statut stream vidéo est '" + this.Msg.Result.Status + "'.",
                        NotificationSource = "Serveur",
                        Title = "Statut stream vidéo",
                    };

                    // Impact : Notification
                    this.Mdl.SendMvpMsg(LorroRixClientModel.MsgDataNotification, notification);
                }
            }
            catch (Exception e)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + " - " + e.Message);
            }
        }
    }
}
