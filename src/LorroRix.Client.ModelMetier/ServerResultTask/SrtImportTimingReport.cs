/*
 * Applies an imported timing report to the client's timing managers. An error reply from this
 * instance is logged, alerted and ends the task. Otherwise the report is applied only when its
 * session is the currently selected one. Lap, intermediate, in/out and speed records are then
 * passed one by one to their own managers.
 */
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
	/// <summary>
	/// SrtImportTimingReport
	/// </summary>
	public class SrtImportTimingReport : MvpServerResultTask<LorroRixClientModel, WcfMsgImportTimingReport>
	{
		/// <summary>
		/// SrtImportTimingReport
		/// </summary>
		public SrtImportTimingReport(WcfMsgImportTimingReport msg) : base(msg)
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
					// An error belonging to another instance is not reported and falls through to
					// the session check.
					if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
					{
						Mdl.Logger.Error(Msg.Result.ErrorMsg);
						NotificationItem mni = new NotificationItem() { Date = DateTime.Now, Level = NotificationItem.NotificationLevel.Error, Message = Msg.Result.ErrorMsg, NotificationSource = "Import Event", Title = "Import Timing Report" };
						Mdl.SendMvpMsg(LorroRixClientModel.SetAlertNotification, mni);
						// After an alert no timing data is applied, even if the reply carries
						// some.
						return;
					}

					// Reports for any other session are dropped rather than mixed into the
					// selected session's data.
					if (Msg.Result.SessionId != Mdl.SrvContextSelector.CurrentSessionId) return;

					LapTime[] lapTimes = Msg.Result.LapTimes;
					// Each record kind is optional, and null or empty arrays are skipped.
					if (!lapTimes.IsNullOrEmpty())
					{
						foreach (LapTime lapTime in lapTimes)
						{
							Mdl.LapTimeManager.SetLapTime(lapTime);
						}
					}

					InterTime[] interTimes = Msg.Result.InterTimes;
					if (!interTimes.IsNullOrEmpty())
					{
						foreach (InterTime interTime in interTimes)
						{
							Mdl.InterManager.SetInterTime(interTime);
						}
					}

					InOutTime[] inOutTimes = Msg.Result.InOutTimes;
					if (!inOutTimes.IsNullOrEmpty())
					{
						foreach (InOutTime inOutTime in inOutTimes)
						{
							Mdl.InOutManager.SetInOutTime(inOutTime);
						}
					}

					SpeedAc[] speedAcs = Msg.Result.SpeedAcs;
					if (!speedAcs.IsNullOrEmpty())
					{
						foreach (SpeedAc speedAc in speedAcs)
						{
							Mdl.SpeedAcManager.SetSpeedAc(speedAc);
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
