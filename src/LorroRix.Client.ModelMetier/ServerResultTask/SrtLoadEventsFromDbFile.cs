/*
 * Handles the reply to loading events from a database file by reporting failures only. When the
 * reply carries an error and belongs to this client instance, it is logged and raised as an alert.
 * A successful reply triggers nothing here.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtLoadEventsFromDbFile
	/// </summary>
	public class SrtLoadEventsFromDbFile : MvpServerResultTask<LorroRixClientModel, WcfMsgLoadEventsFromDbFile>
	{
		/// <summary>
		/// SrtLoadEventsFromDbFile
		/// </summary>
		public SrtLoadEventsFromDbFile(WcfMsgLoadEventsFromDbFile msg) : base(msg)
		{
		}


		/// <summary>
		/// ExecuteTask
		/// </summary>
		public override void ExecuteTask()
		{
			try
			{
				// The null checks short-circuit, so a missing message or result ends the task
				// before the instance id is read.
				if (Msg != null && Msg.Result != null && !string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
				{
					Mdl.Logger.Error(Msg.Result.ErrorMsg);
					NotificationItem mni = new NotificationItem() { Date = DateTime.Now, Level = NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "Import Event", Title = "Import Event" };
					Mdl.SendMvpMsg(LorroRixClientModel.SetAlertNotification, mni);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(GetType().Name + ".ExecuteTask: " + ex.Message);
			}
		}
	}
}
