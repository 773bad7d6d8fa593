/*
 * Applies a data stream configuration from a server reply by passing it to SrvDataStream, then
 * asks the view to refresh it. An error reply for this instance is logged and shown as a
 * notification.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetDataStreamConfig : MvpServerResultTask<LorroRixClientModel, WcfMsgSetDataStreamConfig>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetDataStreamConfig(WcfMsgSetDataStreamConfig msg) : base(msg)
		{ // Constructor.
		}
		#endregion

		//---------------------------------------------------------------------------------------------
		public override void ExecuteTask()
		{
			try
			{
				if ((Msg != null) && (Msg.Result != null))
				{
					// The error path needs both error text and this model's InstanceID; otherwise
					// the else branch runs.
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) && (Mdl.InstanceID == Msg.Result.InstanceId))
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem oNotif = new NotificationItem() { Date = DateTime.Now, Level = Atom.Mvp.NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "SrtSetCustomViews", Title = "SetDataStraemConfig" };
						Mdl.SendMvpMsg(rPresenter.Msg_ShowNotification, oNotif);
					}
					else
					{
						DataStreamConfig oConfig = Msg.Result.Config;
						// A reply without a config neither changes the stream setup nor sends a
						// refresh.
						if (oConfig != null)
						{
							Mdl.SrvDataStream.SetDataStreamConfig(oConfig);
							Mdl.SendMvpMsg(rPresenter.Msg_M2VRefreshDataStreamConfig, Msg.Result);
						}
					}
				}
			}
			catch (Exception err)
			{
				// Any exception, including one from SetDataStreamConfig, ends the task with only a
				// warning in the log.
				Mdl.Logger.Warn(GetType().Name + "::Hangle_MvpMsgM2VUpdateCustomValues : " + err.Message);
			}
		}
	}
}
