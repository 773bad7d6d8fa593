using Atom.Network.Rpc;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    /// <summary>
    /// Stores lap, intermediate, in/out and speed times in that order and returns every stored list
    /// with the paging counters.
    /// </summary>
    public class CrtImportTimingReport(WcfMsgImportTimingReport msg) : MvpClientRequestTask<LorroRixModel, WcfMsgImportTimingReport>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string? errors = string.Empty;

                // Each setter overwrites errors through its out parameter, so only the last
                // setter's text, or the fallback line for the last empty step, reaches the reply.
                var lapTimes = Mdl.SrvTimes.SetLapTimes(Msg.Arg.LapTimes, out errors);
                // The fallback line is added only when a setter gives back null without giving a
                // reason.
                if (lapTimes is null && string.IsNullOrEmpty(errors))
                {
                    errors += "Unable to set the laptimes(s)." + Environment.NewLine;
                }

                var interTimes = Mdl.SrvTimes.SetInterTimes(Msg.Arg.InterTimes, out errors);
                if (interTimes is null && string.IsNullOrEmpty(errors))
                {
                    errors += "Unable to set the interTimes(s)." + Environment.NewLine;
                }

                var inOutTimes = Mdl.SrvTimes.SetInOutTimes(Msg.Arg.InOutTimes, out errors);
                if (inOutTimes is null && string.IsNullOrEmpty(errors))
                {
                    errors += "Unable to set the inOutTimes(s)." + Environment.NewLine;
                }

                var speedAcs = Mdl.SrvTimes.SetSpeedAcs(Msg.Arg.SpeedAcs, out errors);
                if (speedAcs is null && string.IsNullOrEmpty(errors))
                {
                    errors += "Unable to set the speed(s)." + Environment.NewLine;
                }

                // A null list stays null in the reply, so the client can tell a failed step from
                // an empty one.
                Msg.Result = new WcfMsgImportTimingReport.Results(Msg.Arg.InstanceId, Msg.Arg.CarId, Msg.Arg.SessionId, lapTimes?.ToArray(), interTimes?.ToArray(), speedAcs?.ToArray(), inOutTimes?.ToArray(), errors, Msg.Arg.TotalNbMessage, Msg.Arg.CurrentMessage);
            }
            catch (Exception ex)
            {
                // An exception is only logged as a warning, leaving Msg.Result unset.
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
