/*
 * Handles the reply to a report rename. An error addressed to this instance is logged, alerted and
 * stops the task. In any other case the reply's report is forwarded to listeners as a
 * set-result-report message.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtRenameReport
	/// </summary>
	public class SrtRenameReport : MvpServerResultTask<LorroRixClientModel, WcfMsgRenameReport>
	{
		/// <summary>
		/// SrtRenameReport
		/// </summary>
		public SrtRenameReport(WcfMsgRenameReport msg) : base(msg)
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
					// An error from another instance falls through, so its report is still
					// forwarded.
					if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem mni = new NotificationItem() { Date = DateTime.Now, Level = NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "Import Event", Title = "RenameReport" };
						Mdl.SendMvpMsg(LorroRixClientModel.SetAlertNotification, mni);
						// Returning here means a failed rename forwards no report to this
						// instance's listeners.
						return;
					}
					if (Msg.Result != null)
					{
						Mdl.SendMvpMsg(LorroRixClientModel.SetResultReport, Msg.Result.Report);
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
