/*
 * Applies extrapolated laps from a server reply, but returns at once unless the license grants the
 * extrapolation permission. Laps are grouped by their own session id. Each group goes to the
 * calculation service, and what it returns is published as one OnExtrapolatedLaps message per
 * session.
 */
using System;
using System.Linq;
using Atom.Core;
using Atom.Network.Rpc;
using LorroRix.ObjectData.Helpers;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetExtrapolatedLaps : MvpServerResultTask<LorroRixClientModel, WcfMsgGetExtrapolatedLaps>
    {
        public SrtGetExtrapolatedLaps(WcfMsgGetExtrapolatedLaps msg) : base(msg) { }


        public override void ExecuteTask()
        {
            try
            {
                if (!LicenseInformation.Instance.GetPermission(LorroRixPermissions.Extrapolation))
                    return;

                // This requires a non-null lap list and a positive SessionId on the reply. That id
                // only gates the work, because grouping uses each lap's own SessionId.
                if (Msg?.Result?.ExtrapolatedLaps != null && Msg.Result.SessionId > 0)
                {
                    // Example: laps with session ids 4, 4 and 7 form two groups with keys 4 and 7.
                    // SetExtrapolatedLaps is then called twice, and two messages are sent.
                    var extrapolations = Msg?.Result?.ExtrapolatedLaps.GroupBy(x => x.SessionId);
                    foreach (var extrapolation in extrapolations)
                    {
                        if (extrapolation.IsNullOrEmpty()) continue;
                        var extrapolationToSend = Mdl.SrvCalcul.SetExtrapolatedLaps(extrapolation.Key, extrapolation);
                        // Each result carries the group key, the laps the calculation service
                        // returned, this instance's id and true.
                        var results = new WcfMsgSendExtrapolationToAll.Results(extrapolation.Key, extrapolationToSend, Mdl.InstanceID, true);
                        Mdl.SendMvpMsg(LorroRixMvpMessages.Action.OnExtrapolatedLaps, results);
                    }
                    
                }
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + " : " + ex.Message);
            }
        }
    }
}
