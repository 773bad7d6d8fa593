/*
 * Stores GPS information for laps from the server's reply and adds empty placeholders for
 * requested laps that the reply did not include. The reply carries found GpsInfo items plus a list
 * of lap ids. These are merged into one list, each entry is passed to the GPS info manager, and
 * only the found items are broadcast. Exceptions are logged as warnings.
 */
using System;
using System.Collections.Generic;
using Atom.Network.Rpc;
using Atom.Core;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;
using System.Linq;
using Atom.Mvp;

namespace LorroRix.Client.ModelMetier.ServerResultTask
{
    public class SrtGetAllGpsInfos : MvpServerResultTask<LorroRixClientModel, WcfMsgGetAllGpsInfos>
    {
        public SrtGetAllGpsInfos(WcfMsgGetAllGpsInfos msg)
            : base(msg)
        {
        }

        public override void ExecuteTask()
        {
            try
            {
                if (Msg != null && Msg.Result != null)
                {
                    var newItemsList = Msg.Result.GpsInfos;
                    // A new list is built so placeholders can be appended without changing the
                    // received collection.
                    var gpsInfoList = new List<GpsInfo>();
                    if (newItemsList != null)
                        gpsInfoList.AddRange(newItemsList);
                    //Missing items (not founded in db)
                    if (!EnumerableTools.IsNullOrEmpty(Msg.Result.LapIds))
                    {
                        foreach (var lapId in Msg.Result.LapIds)
                        {
                            // A placeholder is added only when no entry already has this lap id.
                            // Example: items for laps 1 and 3 with LapIds {1,2,3} add one
                            // placeholder, for lap 2. A lap id repeated in LapIds still yields
                            // only one placeholder, because the first one then matches.
                            if (gpsInfoList.All(li => li.LapId != lapId))
                                gpsInfoList.Add(new GpsInfo()
                                {
                                    LapId = lapId
                                });
                        }
                    }

                    //Add to manager
                    foreach (var gpsInfo in gpsInfoList)
                    {
                        Mdl.GpsInfoManager.SetGpsInfo(gpsInfo);
                    }

                    //Broadcast to other views
                    Mdl.SendMvpMsg(SdMessage.SD_ALL_GPS_INFOS_SET, newItemsList);
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(GetType().Name + " - " + e.Message);
            }
        }
    }
}
