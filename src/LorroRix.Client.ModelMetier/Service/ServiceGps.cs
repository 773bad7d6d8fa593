/*
 * Asks the server for GPS information on given laps through the WCF client and exposes the model's
 * GPS info manager. AskAllGpsInfos sends the request in one of two ways and logs any failure
 * instead of throwing. AskLastLapsGpsInfos builds its lap list from each car's latest lap in the
 * current session.
 */
namespace LorroRix.Client.ModelMetier.Service
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LorroRix.Client.IService.DataManager;
    using LorroRix.Client.IService.Service;
    using LorroRix.ObjectData;
    using LorroRix.ObjectData.WcfMessages;
 
    public class ServiceGps : Atom.Mvp.Service<LorroRixClientModel>, IServiceGps
    {
        public ServiceGps()
        {
        }
 
        public IGpsInfoManager GpsInfoMng => Mdl.GpsInfoManager;
 
        public override void OnMvpMsgreceived(string message, object args)
        {
            // The base handler runs first for every message.
            base.OnMvpMsgreceived(message, args);
            try
            {
            }
            catch (Exception e)
            {
                Logger.Warn("Parse GPS data : " + e.Message);
            }
        }
 
        public void AskAllGpsInfos(List<long> lapIds, bool synchrone = false)
        {
            try
            {
                // With synchrone false the request goes through SendWcfMsg; when it is true,
                // SendWcfMsgSynchrone gets the same arguments.
                if (!synchrone)
                {
                    Mdl.SrvWcfClient.SendWcfMsg(new WcfMsgGetAllGpsInfos(new WcfMsgGetAllGpsInfos.Arguments(lapIds)));
                }
                else
                {
                    Mdl.SrvWcfClient.SendWcfMsgSynchrone(new WcfMsgGetAllGpsInfos(new WcfMsgGetAllGpsInfos.Arguments(lapIds)));
                }
            }
            catch (Exception e)
            {
                Mdl.Logger.Warn(e);
            }
        }
 
        private void AskLastLapsGpsInfos()
        {
            IList<Car> cars = Mdl.SrvCarDriver.GetAllCars(Mdl.SrvContextSelector.CurrentEventId, true);
            long sessionId = Mdl.SrvContextSelector.CurrentSessionId;
            List<long> lapIds = new List<long>();
            foreach (Car car in cars)
            {
                // The latest lap is the one with the highest LapNumber; a car with no laps in the
                // session adds no id.
                LapTime lastLap = Mdl.SrvTimes.GetAllLapTimesByCarAndSession(car.Id, sessionId, true)?.OrderByDescending(l => l.LapNumber).FirstOrDefault();
                if (lastLap != null)
                {
                    lapIds.Add(lastLap.Id);
                }
            }
            // Uses the default path, with synchrone left false.
            AskAllGpsInfos(lapIds);
        }
    }
}
