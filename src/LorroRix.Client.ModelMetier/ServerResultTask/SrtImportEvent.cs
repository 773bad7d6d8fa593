/*
 * Handles the server's reply to an event import. An error is logged and raised as an alert only
 * when the reply belongs to this client instance. Separately, any new event in the reply is stored
 * in the event manager and rebroadcast as a set-event result, so listeners update as if the event
 * had been set directly.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtImportEvent
	/// </summary>
	public class SrtImportEvent : MvpServerResultTask<LorroRixClientModel, WcfMsgImportEvent>
	{
		/// <summary>
		/// SrtImportEvent
		/// </summary>
		public SrtImportEvent(WcfMsgImportEvent msg) : base(msg)
		{
		}


		/// <summary>
		/// ExecuteTask
		/// </summary>
		public override void ExecuteTask()
		{
			try
			{
				if (Msg != null && Msg.Result != null)
				{
					// Errors from other instances are ignored here, but their new event is still
					// applied below.
					if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem mni = new NotificationItem() { Date = DateTime.Now, Level = NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "Import Event", Title = "Import Event" };
						Mdl.SendMvpMsg(LorroRixClientModel.SetAlertNotification, mni);
					}
					if (Msg.Result.NewEvent != null)
					{
						// The event is stored before the message goes out, so receivers reading
						// the event manager already find it.
						Mdl.EventManager.SetEvent(Msg.Result.NewEvent);
						Mdl.SendMvpMsg(LorroRixClientModel.SetEventResult, new WcfMsgSetEvent.Results(Msg.Result.NewEvent, null, null, -1, null, Msg.Result.InstanceId, null));
					}
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(GetType().Name + ".ExecuteTask: " + ex.Message);
			}
		}
	}
}
