/*
 * Stores the cars from a pit-position reply in the car manager and forwards them to the view as an
 * UpdateCars message. Unlike SrtSetCars, it stores no drivers and tracks no override changes.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	public class SrtSetCarsPitPositionSubTask : MvpServerResultTask<LorroRixClientModel, WcfMsgSetCarsPitPositionSubTask>
	{
		#region Constructors

		//-----------------------------------------------------------------------------------------
		public SrtSetCarsPitPositionSubTask(WcfMsgSetCarsPitPositionSubTask msg) : base(msg)
		{ // Constructor.
		}
		#endregion

		//---------------------------------------------------------------------------------------------
		public override void ExecuteTask()
		{
			try
			{
				if ((Msg != null) && (Msg.Result != null) )
				{
					// Any error text is logged and ends the task, whatever its InstanceId, and no
					// notification is shown.
					if (!(string.IsNullOrEmpty(Msg.Result.ErrorMsg)) )
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						return;
					}
					var cars = Msg.Result.Cars;
					if (!(cars.IsNullOrEmpty()))
					{
						foreach (Car oCar in cars)
						{
							Mdl.CarManager.SetCar(oCar);
						}
						// A WcfMsgSetCars.Results is built around the same cars, with Guid.Empty
						// and empty error text, to match the payload that Msg_M2V_UpdateCars
						// carries in SrtSetCars.
						Mdl.SendMvpMsg(rPresenter.Msg_M2V_UpdateCars, new WcfMsgSetCars.Results(cars, System.Guid.Empty, ""));
					}
				}
			}
			catch (Exception err)
			{
				Mdl.Logger.Warn(GetType().Name + "::Handle_MvpMsgM2VUpdateCars : " + err.Message);
			}
		}
	}
}
