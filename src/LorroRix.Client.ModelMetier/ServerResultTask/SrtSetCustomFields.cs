/*
 * Stores the custom fields from a server reply in the custom field manager and tells the view to
 * refresh them. An error reply for this instance is instead logged and shown as a notification.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetCustomFields : MvpServerResultTask<LorroRixClientModel, WcfMsgSetCustomFields>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetCustomFields(WcfMsgSetCustomFields msg) : base(msg)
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
					// An error from another instance goes to the else branch, where its fields are
					// applied like a normal reply.
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) && (Mdl.InstanceID == Msg.Result.InstanceId))
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem oNotif = new NotificationItem() { Date = DateTime.Now, Level = Atom.Mvp.NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "SrtSetCustomFields", Title = "SetCars" };
						Mdl.SendMvpMsg(rPresenter.Msg_ShowNotification, oNotif);
					}
					else
					{
						var customField = Msg.Result.CustomFields;
						// A null or empty list changes nothing and sends no view message.
						if (!(customField.IsNullOrEmpty()))
						{
							foreach (CustomField oCustomField in customField)
							{
								Mdl.CustomFieldManager.SetCustomField(oCustomField);
							}
							Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateCustomFields, Msg.Result);
						}
					}
				}
			}
			catch (Exception err)
			{
				// Exceptions are logged as warnings and not rethrown; fields stored before the
				// failure stay stored.
				Mdl.Logger.Warn(GetType().Name + "::Handle_MvpMsgM2VUpdateCustomFields : " + err.Message);
			}
		}
	}
}
