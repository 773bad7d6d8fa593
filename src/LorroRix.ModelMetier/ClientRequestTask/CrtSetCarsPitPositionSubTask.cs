/*
 * Brings the pit position of cars in line with the IsFLoutsideINOUT flag of each requested track,
 * then saves only the cars that changed. For each track id the track is looked up, and its
 * ParentId selects the cars to check. Each car whose position disagrees with the flag is rewritten
 * in place and collected. All collected cars go to SetCars in a single call.
 */
using Atom.Core;
using Atom.Network.Rpc;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.ModelMetier.ClientRequestTask
{
    public class CrtSetCarsPitPositionSubTask(WcfMsgSetCarsPitPositionSubTask msg) : MvpClientRequestTask<LorroRixModel, WcfMsgSetCarsPitPositionSubTask>(msg)
    {
        protected override void ExecuteTask()
        {
            try
            {
                string? errorMessage = null;

                // A null or empty list of ids ends the task here with no Result assigned. An empty
                // list of changed cars, checked further down, does the same.
                if (Msg.Arg.TrackIds.IsNullOrEmpty()) return;

                List<Car> cars = new List<Car>();
                foreach (var trackId in Msg.Arg.TrackIds)
                {
                    Track? track = Mdl.SrvTrack.GetTrack(trackId);
                    if (track is null || track.IsDefault) continue;
                    // Tracks that are missing or default are skipped, and so are tracks whose
                    // ParentId is null, zero or negative. The ParentId is the key that GetAllCars
                    // uses.
                    if (track.ParentId is null || track.ParentId <= 0) continue;

                    IEnumerable<Car>? carInInOutList = Mdl.SrvCarDriver.GetAllCars(track.ParentId.Value);
                    if(carInInOutList is not null)
                    {
                        foreach (var car in carInInOutList)
                        {
                            // The two branches are not symmetric. With the flag off, only cars at
                            // FL_IN_PIT_OUT change, moving to IN_FL_PIT_OUT. With the flag on, a
                            // car at any other position moves to FL_IN_PIT_OUT. For example, with
                            // the flag on, a car at IN_FL_PIT_OUT becomes FL_IN_PIT_OUT and is
                            // added to the list.
                            if (car.PitPosition == StaticData.CarPitStopPosition.FL_IN_PIT_OUT && !track.IsFLoutsideINOUT)
                            {
                                car.PitPosition = StaticData.CarPitStopPosition.IN_FL_PIT_OUT;
                                cars.Add(car);
                            }
                            else if (car.PitPosition != StaticData.CarPitStopPosition.FL_IN_PIT_OUT && track.IsFLoutsideINOUT)
                            {
                                car.PitPosition = StaticData.CarPitStopPosition.FL_IN_PIT_OUT;
                                cars.Add(car);
                            }
                        }
                    }
                }

                if (cars.IsNullOrEmpty())
                {
                    return;
                }

                var newCars = Mdl.SrvCarDriver.SetCars(cars, out errorMessage);

                // As in the plain car setter, a null result that comes with no reason gets a
                // generic message.
                if (newCars is null && string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = "Unable to set car(s).";
                }

                Msg.Result = new WcfMsgSetCarsPitPositionSubTask.Results(newCars?.ToArray(), errorMessage);
            }
            catch (Exception ex)
            {
                Mdl.Logger.Warn(GetType().Name + ": " + ex.Message);
            }
        }
    }
}
