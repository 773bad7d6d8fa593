/*
 * Applies a server reply carrying cars to the client model. An error reply for this instance is
 * logged and shown as a notification. Otherwise each car and its drivers are stored and the view
 * is told to refresh. Cars whose overridable values differ from the stored copy are collected and
 * reported in a second view message.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetCars : MvpServerResultTask<LorroRixClientModel, WcfMsgSetCars>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetCars(WcfMsgSetCars msg) : base(msg)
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
					// Only an error tagged with this model's InstanceID is reported; an error from
					// another instance goes to the else branch, and its cars are still applied.
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) && (Mdl.InstanceID == Msg.Result.InstanceId))
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem oNotif = new NotificationItem() { Date = DateTime.Now, Level = Atom.Mvp.NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "SrtSetCars", Title = "SetCars" };
						Mdl.SendMvpMsg(rPresenter.Msg_ShowNotification, oNotif);
					}
					else
					{
						var carsChangedOverride = new List<long>();
						var cars = Msg.Result.Cars;
						if (!(cars.IsNullOrEmpty()))
						{
							foreach (Car oCar in cars)
							{
								// The stored car must be read before SetCar replaces it, or the
								// comparison would see the new values; an unknown car returns null
								// and never counts as an override change.
								Car oldC = Mdl.CarManager.GetValue(oCar.Id);
								if ((oldC != null) && (oldC.HasOverridableValueDiff(oCar)))
								{
									carsChangedOverride.Add(oCar.Id);
								}
								Mdl.CarManager.SetCar(oCar);
								if (oCar.Drivers != null)
								{
									foreach (var driver in oCar.Drivers)
									{
										Mdl.DrvManager.SetDriver(driver);
									}
								}

							}
							Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateCars, Msg.Result);
							if (carsChangedOverride.Count > 0)
							{
								Mdl.SendMvpMsg(rPresenter.Msg_M2V_CarsPropertyOverrideChanged, carsChangedOverride);
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				// If something fails partway through the loop, the cars already set stay in place
				// and neither view message is sent.
				Mdl.Logger.Warn(GetType().Name + "::Handle_MvpMsgM2VUpdateCars : " + err.Message);
			}
		}
	}
}
