/*
 * Stores every team from the server's reply in the team manager, with no session filter. It then
 * broadcasts, with no payload, that all teams are set. A null message or list returns without a
 * broadcast; exceptions are logged as warnings.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;

using LorroRix.ObjectData.WcfMessages;
using LorroRix.ObjectData;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllTeams : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllTeams>
    {
        public SrtGetAllTeams(WcfMsgGetAllTeams msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<Team> result = Msg.Result;
                    if (result == null)
                        return;

                    foreach (var team in result)
                    {
                        // A failure on one team stops the remaining teams and skips the broadcast.
                        Mdl.TeamManager.SetTeam(team);

                    }
                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_TEAM_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
