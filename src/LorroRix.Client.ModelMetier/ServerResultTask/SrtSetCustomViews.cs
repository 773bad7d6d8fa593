/*
 * Handles a server reply carrying custom views. Each view is stored with SetView and the full
 * result is forwarded to the view layer. For an error reply belonging to this instance, the error
 * is logged and shown as a notification instead.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetCustomViews : MvpServerResultTask<LorroRixClientModel, WcfMsgSetCustomViews>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetCustomViews(WcfMsgSetCustomViews msg) : base(msg)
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
					// Error replies from another instance are not reported; their views are
					// applied in the else branch.
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) && (Mdl.InstanceID == Msg.Result.InstanceId))
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem oNotif = new NotificationItem() { Date = DateTime.Now, Level = Atom.Mvp.NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "SrtSetCustomViews", Title = "SetCars" };
						Mdl.SendMvpMsg(rPresenter.Msg_ShowNotification, oNotif);
					}
					else
					{
						var views = Msg.Result.Views;
						if (!(views.IsNullOrEmpty()))
						{
							// Each view is stored before the single refresh message, so that
							// message is sent only after every view is in the manager.
							foreach (CustomView oView in views)
							{
								Mdl.CustomViewManager.SetView(oView);
							}
							Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateCustomViews, Msg.Result);
						}
					}
				}
			}
			catch (Exception err)
			{
				Mdl.Logger.Warn(GetType().Name + "::Handle_MvpMsgM2VUpdateCustomViews : " + err.Message);
			}
		}
	}
}
