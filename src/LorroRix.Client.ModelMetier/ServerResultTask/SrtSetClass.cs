/*
 * Applies a server reply carrying classes by storing each one. For each class it finds the cars
 * whose Category matches the class name, so the view can learn which cars need a class-colour
 * refresh and which have changed overridable values. An error reply for this instance is logged,
 * shown as a notification, and still passed on as a class update.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetClass : MvpServerResultTask<LorroRixClientModel, WcfMsgSetClass>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetClass(WcfMsgSetClass msg) : base(msg)
		{ // Constructor.
		}
		#endregion

		//---------------------------------------------------------------------------------------------
		public override void ExecuteTask()
		{
			try
			{
				if ((Msg != null) && (Msg.Result!=null) )
				{
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) && (Mdl.InstanceID == Msg.Result.InstanceId) )
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem oNotif = new NotificationItem() { Date = DateTime.Now, Level = Atom.Mvp.NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "SrtSetCars", Title = "SetClass" };
						Mdl.SendMvpMsg(rPresenter.Msg_ShowNotification, oNotif);
						Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateClass, Msg.Result);
					}
					else
					{
						var classList = Msg.Result.ClassList;
						var carsChangedOverride = new List<long>();
						var carsChangedClassColor = new List<Car>();
						if (!(classList.IsNullOrEmpty()))
						{
							// The car list is fetched once before the loop, so every class is
							// matched against the same cars of the current event.
							var allCars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, false);
							foreach (var oClass in classList)
							{
								var oldCLass = Mdl.ClassManager.GetClass(oClass.Id);
								var localClassColorChanged = false;
								// The local colour flag counts only on this instance's own reply;
								// the list holds class ids as strings, so class Id 5 matches the
								// entry "5".
								if ((Mdl.InstanceID == Msg.Result.InstanceId) && !(Msg.Result.LocalClassColorChanged.IsNullOrEmpty()))
								{
									localClassColorChanged = Msg.Result.LocalClassColorChanged.Any(item => item == oClass.Id.ToString());
								}
								if (allCars != null)
								{
									// Cars link to a class by name, compared without regard to
									// case, so a class named "GT3" picks up cars whose Category is
									// "gt3".
									var cars = allCars.Where(car => string.Equals(car.Category, oClass.Name, StringComparison.InvariantCultureIgnoreCase)).ToArray();
									if (!cars.IsNullOrEmpty())
									{
										// A class not yet stored counts as changed, so all of its
										// cars are reported.
										if (((oldCLass != null) && (oldCLass.HasOverridableValueDiff(oClass))) || oldCLass == null)
										{
											carsChangedOverride.AddRange(cars.Select(item => item.Id));
										}
										// A new class triggers a colour refresh only when its
										// ClassColor is non-empty.
										if ((((oldCLass != null) && (oldCLass.HasClassColorValueDiff(oClass))) || (oldCLass == null && !string.IsNullOrEmpty(oClass.ClassColor))) || localClassColorChanged)
										{
											carsChangedClassColor.AddRange(cars);

										}
									}
								}
								// The class is stored only after the comparisons, because GetClass
								// above must return the previous version.
								Mdl.ClassManager.SetClass(oClass);
							}
							Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateClass, Msg.Result);
							if (carsChangedClassColor.Count > 0)
							{
								// Cars whose colour changed are sent as a car update, built with
								// Guid.Empty and empty error text.
								Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateCars, new WcfMsgSetCars.Results(carsChangedClassColor.ToArray(), Guid.Empty, string.Empty));
							}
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
				Mdl.Logger.Warn(GetType().Name + "::Hangle_MvpMsgM2VUpdateClasse : " + err.Message);
			}
		}
	}
}
