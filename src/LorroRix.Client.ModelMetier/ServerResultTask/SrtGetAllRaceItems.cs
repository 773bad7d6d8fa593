/*
 * Stores the race items of the currently selected session from the server's reply in the race item
 * manager. It then broadcasts, with no payload, that all race items are set. Items for other
 * sessions are ignored. A null message or list returns without broadcasting; exceptions are logged
 * as warnings.
 */
using System;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllRaceItems : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllRaceItems>
    {
        public SrtGetAllRaceItems(WcfMsgGetAllRaceItems msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null)
                {
                    var raceItemList = Msg.Result;
                    if (raceItemList == null)
                        return;

                    foreach (var raceItem in raceItemList)
                    {
                        // Matching uses the session selected when the task runs, read from
                        // SrvContextSelector for each item.
                        if(raceItem.SessionId ==  Mdl.SrvContextSelector.CurrentSessionId)
                        {
                            Mdl.RaceItemManager.SetRaceItem(raceItem);
                        }
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_RACEITEMS_SET, null);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
