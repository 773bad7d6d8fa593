/*
 * Saves lap times sent by a client through the times service. A single lap added through the API
 * is first renumbered so that it follows the car's stored laps. The result returns the saved laps,
 * the instance id, the retired-update flag and any error. An exception is only logged.
 */
using System;
using System.Linq;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetLapTimes : MvpClientRequestTask<LorroRixModel, WcfMsgSetLapTimes>
    {
        public CrtSetLapTimes(WcfMsgSetLapTimes msg) : base(msg)
        {
            
        }

        protected override void ExecuteTask()
        {
            try
            {
                string error = null;
                // if the api was used to add a lava time we want to be sure the lap number along
                // lorrorix lap recording rules 
                if (this.Msg.Arg.IsAddedByApi && this.Msg.Arg.LapTimes.Length == 1)
                {
                    // Fetches the car's stored laps and takes the one with the highest lap number.
                    // For example, stored laps 1, 2 and 5 give lap number 6, and no stored laps
                    // give 1. The incoming lap number is overwritten in place.
                    var carLapTimes = this.Mdl.SrvTimes.GetAllLapTimes(this.Msg.Arg.LapTimes[0].CarId, false);
                    var lastLapTime = carLapTimes?.OrderBy(lt => lt.LapNumber).LastOrDefault();
                    this.Msg.Arg.LapTimes[0].LapNumber = (lastLapTime != null) ? (lastLapTime.LapNumber + 1) : 1;
                }
                var lapTimes = this.Mdl.SrvTimes.SetLapTimes(this.Msg.Arg.LapTimes, out error);
                if (lapTimes == null && string.IsNullOrEmpty(error))
                {
                    error = "Unable to set the lap time(s).";
                }
                // The retired-update flag from the request is passed back unchanged with the
                // result.
                this.Msg.Result = new WcfMsgSetLapTimes.Results(
                    lapTimes?.ToArray(),
                    this.Msg.Arg.InstanceId,
                    this.Msg.Arg.IsRetiredUpdate,
                    error
                    );
            }
            catch (Exception ex)
            {
                this.Mdl.Logger.Warn(this.GetType().Name + ": " + ex.Message);
            }
        }
    }
}
