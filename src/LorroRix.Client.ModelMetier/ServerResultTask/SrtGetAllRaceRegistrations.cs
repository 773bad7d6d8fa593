/*
 * Puts every race registration from the server's reply into the race registration manager, with no
 * session filter. It then broadcasts, with no payload, that all registrations are set. A null
 * message or list ends the task with no broadcast. Exceptions are logged as warnings prefixed with
 * the type name.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System.Collections.Generic;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllRaceRegistrations : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllRaceRegistrations>
    {
        public SrtGetAllRaceRegistrations(WcfMsgGetAllRaceRegistrations msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    IEnumerable<RaceRegistration> raceRegList = Msg.Result;
                    if (raceRegList == null)
                        return;

                    foreach (var raceReg in raceRegList)
                    {
                        // Registrations are applied in the order received, one call each.
                        Mdl.RaceRegManager.SetRaceRegistration(raceReg);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_RACEREGISTRATIONS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
