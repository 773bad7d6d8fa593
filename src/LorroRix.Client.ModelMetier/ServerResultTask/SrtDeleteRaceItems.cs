/*
 * Applies a server's race-item deletion result to the client model. If the result carries an error
 * for this instance, the task logs it, raises a notification and sends the end message. Otherwise
 * it removes every returned id through the race item manager, then sends the end message. Items of
 * the current session whose type is CheckeredFlag or RaceFinished are collected before removal and
 * sent in a second message, after the general one.
 */
using System;
using System.Collections.Generic;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using LorroRix.StaticData;


namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteRaceItems : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteRaceItems>
    {
        public override void ExecuteTask()
        {
            try
            {
                if ((Msg != null) && (Msg.Result != null))
                {
                    // The error path needs both a non-empty message and this model's instance id.
                    // An error tagged with another instance falls through to the else branch and
                    // is handled like a success, with its id list processed if present.
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && (Mdl.InstanceID == Msg.Result.InstanceId))
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);
                        NotificationItem nI = new NotificationItem()
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = $"{typeof(LorroRixClientModel)}",
                            Title = WcfMsgDeleteRaceItems.Title
                        };
                        Mdl.SendMvpMsg(LorroRixClientModel.DisplayNotification, nI);
                        Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteRaceItems, Msg.Result);
                    }
                    else
                    {
                        List<RaceItem> raceItemsCheckered = new List<RaceItem>();
                        long[] ids = Msg.Result.RaceitemIds;
                        if (!ids.IsNullOrEmpty())
                        {
                            foreach (long item in ids)
                            {
                                // The item is read before DeleteRaceItem runs on the same id, so
                                // its session and type are still available. A null lookup is
                                // skipped for collection, but the id is still deleted.
                                RaceItem? raceItem = Mdl.RaceItemManager.GetRaceItem(item);
                                if ((raceItem != null) && (raceItem.SessionId == Mdl.SrvContextSelector.CurrentSessionId))
                                {
                                    // Example: ids {5, 6, 7}, where 5 is a CheckeredFlag item of
                                    // the current session, 6 a RaceFinished item of another
                                    // session and 7 any other type. All three are deleted, and the
                                    // list holds only item 5.
                                    if ((raceItem.ItemType == ItemType.CheckeredFlag) || (raceItem.ItemType == ItemType.RaceFinished))
                                    {
                                        raceItemsCheckered.Add(raceItem);
                                    }
                                }
                                Mdl.RaceItemManager.DeleteRaceItem(item);
                            }
                            // Sent only when the id array had entries; a null or empty array
                            // produces no end message here.
                            Mdl.SendMvpMsg(LorroRixClientModel.EndOfDeleteRaceItems, Msg.Result);
                            if (raceItemsCheckered.Count > 0)
                            {
                                Mdl.SendMvpMsg(LorroRixClientModel.EndOfCheckeredItemDeletion, raceItemsCheckered);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception stops the remaining deletions and any pending end messages, and is
                // only logged as a warning prefixed with the task's type name.
                Mdl.Logger.Warn($"{GetType().Name}: " + e.Message);
            }
        }

        public SrtDeleteRaceItems(WcfMsgDeleteRaceItems msg) : base(msg)
        {
        }
    }
}
