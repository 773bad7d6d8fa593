/*
 * Stores each custom value from a server reply through the custom value manager, then sends the
 * whole result to the view in one update message. An error reply tagged with this instance's id is
 * logged and raised as an error notification instead.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetCustomValues : MvpServerResultTask<LorroRixClientModel, WcfMsgSetCustomValues>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetCustomValues(WcfMsgSetCustomValues msg) : base(msg)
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
					// The error path needs both non-empty error text and a matching InstanceId.
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) && (Mdl.InstanceID == Msg.Result.InstanceId))
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem oNotif = new NotificationItem() { Date = DateTime.Now, Level = Atom.Mvp.NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "SrtSetCustomValues", Title = "SetCustomValue" };
						Mdl.SendMvpMsg(rPresenter.Msg_ShowNotification, oNotif);
					}
					else
					{
						var customValues = Msg.Result.CustomValues;
						// With no values, nothing is stored and the view is not notified.
						if (!(customValues.IsNullOrEmpty()))
						{
							foreach (CustomValue oCustomValue in customValues)
							{
								Mdl.CustomValueManager.SetCustomValue(oCustomValue);
							}
							Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateCustomValues, Msg.Result);
						}
					}
				}
			}
			catch (Exception err)
			{
				// A thrown exception is only logged as a warning, so the caller never sees it.
				Mdl.Logger.Warn(GetType().Name + "::Handle_MvpMsgM2VUpdateCustomValues : " + err.Message);
			}
		}
	}
}
