/*
 * Applies lap extrapolations broadcast by the server, but only when the license grants lap
 * extrapolation. For a positive car id it can first delete that car's existing extrapolated laps.
 * It then hands the received laps to the calculation service and forwards to listeners a result
 * carrying the laps that service returned.
 */
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;
using System;
using System.Collections.Generic;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtSendExtrapolationToAll
	/// </summary>
	public class SrtSendExtrapolationToAll : MvpServerResultTask<LorroRixClientModel, WcfMsgSendExtrapolationToAll>
	{
		/// <summary>
		/// SrtSendExtrapolationToAll
		/// </summary>
		public SrtSendExtrapolationToAll(WcfMsgSendExtrapolationToAll msg) : base(msg)
		{
		}

		/// <summary>
		/// ExecuteTask
		/// </summary>
		public override void ExecuteTask()
		{
			try
			{
				if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.LAP_EXTRAPOLATION)) return;
				// A car id of zero or less ends the task with nothing deleted or sent.
				if (Msg.Result.CarId > 0)
				{
					if (Msg.Result.ClearAllBeforeSet)
					{
						Mdl.LapExtrapolatedManager.DeleteExtrapolatedLaps(Msg.Result.CarId);
					}
					IEnumerable<LorroRix.ObjectData.Calculation.LapExtrapolated> extrapolatedLaps = Mdl.SrvCalcul.SetExtrapolatedLaps(Msg.Result.CarId, Msg.Result.ExtrapolatedLaps);
					// The result is rebuilt with the same car id, instance id and clear flag, so
					// listeners get the laps as returned by SetExtrapolatedLaps rather than as
					// received.
					Msg.Result = new WcfMsgSendExtrapolationToAll.Results(Msg.Result.CarId, extrapolatedLaps, Msg.Result.InstanceId, Msg.Result.ClearAllBeforeSet);
					Mdl.SendMvpMsg(LorroRixClientModel.SendExtrapolationToAllResult, Msg.Result);
				}
			}
			catch (Exception ex)
			{
				Mdl.Logger.Warn(GetType().Name + ".ExecuteTask: " + ex.Message);
			}
		}
	}
}
