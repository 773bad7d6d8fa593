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
                string? stepErrors;

                // Each setter gives back its own text through its out parameter, and every
                // step's text is added to the reply. A setter gives null with no reason for an
                // empty list, which the client takes as optional, so only the last step, the
                // speeds, adds its fallback line.
                var lapTimes = Mdl.SrvTimes.SetLapTimes(Msg.Arg.LapTimes, out stepErrors);
                errors += stepErrors;

                var interTimes = Mdl.SrvTimes.SetInterTimes(Msg.Arg.InterTimes, out stepErrors);
                errors += stepErrors;

                var inOutTimes = Mdl.SrvTimes.SetInOutTimes(Msg.Arg.InOutTimes, out stepErrors);
                errors += stepErrors;

                var speedAcs = Mdl.SrvTimes.SetSpeedAcs(Msg.Arg.SpeedAcs, out stepErrors);
                // The fallback line is added only when the setter gives back null without giving
                // a reason.
                if (speedAcs is null && string.IsNullOrEmpty(stepErrors))
                {
                    stepErrors += "Unable to set the speed(s)." + Environment.NewLine;
                }
                errors += stepErrors;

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
