/*
 * Applies the server's reply to a class deletion and reports the cars that still belong to a
 * deleted class. Cars of the current event are loaded once. Each deleted class is looked up for
 * its name before it is removed from the class manager, and cars whose Category equals that name,
 * ignoring case, are collected. After all deletions the class result is sent, then the collected
 * cars as a set-cars result and their ids as IllegalClassNameFound. An error from this client's
 * instance becomes a notification plus the forwarded result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atom.Core;
using Atom.Mvp;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtDeleteClass : MvpServerResultTask<LorroRixClientModel, WcfMsgDeleteClass>
    {
        public SrtDeleteClass(WcfMsgDeleteClass msg) : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    if (!string.IsNullOrEmpty(Msg.Result.ErrorMsg) && Mdl.InstanceID == Msg.Result.InstanceId)
                    {
                        Mdl.Logger.Error(Msg.Result.ErrorMsg);

                        NotificationItem error = new NotificationItem
                        {
                            Date = DateTime.Now,
                            Level = NotificationItem.NotificationLevel.Error,
                            Message = Msg.Result.ErrorMsg,
                            NotificationSource = "Data Server",
                            Title = "Class(es) cannot be deleted"
                        };

                        Mdl.SendMvpMsg(LorroRixMsgType.NotificationItem, error);

                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteClassResult, Msg.Result);

                        return;
                    }

                    // Ids and car objects are gathered in two lists because the two follow-up
                    // messages need different payloads.
                    List<long> modifiedCarIds = new List<long>();
                    List<Car> modifiedCars = new List<Car>();

                    var classIds = Msg.Result.ClassList;
                    if (!classIds.IsNullOrEmpty())
                    {
                        // The car list is read once, before the loop, and reused for every class
                        // id.
                        var cars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, false);

                        foreach (var classId in classIds)
                        {
                            var cl = Mdl.ClassManager.GetClass(classId);

                            // Update modified cars
                            if (cl != null && cars != null)
                            {
                                // Example: deleting a class named "GT3" collects cars whose
                                // Category is "gt3" or "GT3", because the comparison ignores case.
                                var impactedCars = cars.Where(x => string.Compare(x.Category, cl.Name, true) == 0).ToArray();
                                if (!impactedCars.IsNullOrEmpty())
                                {
                                    modifiedCarIds.AddRange(impactedCars.Select(x => x.Id));
                                    modifiedCars.AddRange(impactedCars);
                                }
                            }

                            Mdl.ClassManager.DeleteClass(classId);
                        }

                        // Notify
                        Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgDeleteClassResult, Msg.Result);

                        // Notify cars
                        if (modifiedCars.Count > 0)
                            Mdl.SendMvpMsg(LorroRixMsgType.WcfMsgSetCarsResult, new WcfMsgSetCars.Results(modifiedCars.ToArray(), Guid.Empty, string.Empty));
                        // IllegalClassNameFound carries only the car ids, and like the set-cars
                        // message it is sent only when at least one car matched a deleted class.
                        if (modifiedCarIds.Count > 0)
                            Mdl.SendMvpMsg(LorroRixMsgType.IllegalClassNameFound, modifiedCarIds);
                    }
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + ": Catch Exception, message = " + e.Message);
            }
        }
    }
}
