/*
 * Applies an automatic session setup from the server. For every client instance, the track,
 * session and data stream config in the reply are each stored and announced whenever present. The
 * instance whose id matches the reply then raises the error alert. For a session with a positive
 * id, that instance also switches its current session, announces the refreshed context and the
 * auto-session result, and asks for the data stream to start unless the call came from log replay.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtSetAutoSession
	/// </summary>
	public class SrtSetAutoSession : MvpServerResultTask<LorroRixClientModel, WcfMsgSetAutoSession>
	{
		/// <summary>
		/// SrtSetAutoSession
		/// </summary>
		public SrtSetAutoSession(WcfMsgSetAutoSession msg) : base(msg)
		{
		}


		/// <summary>
		/// ExecuteTask
		/// </summary>
		public override void ExecuteTask()
		{
			try
			{
				if (Msg != null &&  Msg.Result != null)
				{
					if(Msg.Result.SessionTrack != null)
					{
						Mdl.TrackManager.SetTrack(Msg.Result.SessionTrack);
						Mdl.SendMvpMsg(LorroRixClientModel.SetSessionTrack, Msg.Result.SessionTrack);
					}
					
					if(Msg.Result.Session != null)
					{
						Mdl.SessionManager.SetSession(Msg.Result.Session);
						// The reply's error text is copied into these rebroadcast results, so
						// their listeners receive it as well.
						Mdl.SendMvpMsg(LorroRixClientModel.SetSession, new WcfMsgSetSession.Results(Msg.Result.Session, Msg.Result.InstanceId, Msg.Result.SessionTrack, 0, Msg.Result.ErrorMsg));
					}

					if (Msg.Result.SessionConfig != null)
					{
						Mdl.SrvDataStream.SetDataStreamConfig(Msg.Result.SessionConfig);
						Mdl.SendMvpMsg(LorroRixClientModel.SetDataStreamConfig, new WcfMsgSetDataStreamConfig.Results(Msg.Result.SessionConfig, Msg.Result.InstanceId, Msg.Result.ErrorMsg));
					}

					// Everything before this point runs on every instance, and only the steps
					// below are limited to the matching one.
					if (Mdl.InstanceID == Msg.Result.InstanceId)
					{
						if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg))
						{
							Mdl.Logger.Error(Msg.Result.ErrorMsg);
							NotificationItem mni = new NotificationItem() { Date = DateTime.Now, Level = NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "Import Event", Title = "Set AutoSession" };
							Mdl.SendMvpMsg(LorroRixClientModel.SetAlertNotification, mni);
						}
						// An error alert does not block the switch, so a session with a positive
						// id is still selected.
						if (Msg.Result.Session != null && Msg.Result.Session.Id >0)
						{
							Mdl.SrvContextSelector.CurrentSessionId = Msg.Result.Session.Id;
							Mdl.SendMvpMsg(LorroRixClientModel.SrvContextSelectorRefreshed, Mdl.SrvContextSelector.CurrentSessionId);
							Mdl.SendMvpMsg(LorroRixClientModel.SetAutoSessionResult, Msg.Result);
							// A replay call switches the session but leaves the data stream
							// untouched.
							if (!Msg.Result.IsReplayerLogsCall)
							{ 
								Mdl.SrvDataStream.AskStartStopDataStream(true);
							}
						}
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
