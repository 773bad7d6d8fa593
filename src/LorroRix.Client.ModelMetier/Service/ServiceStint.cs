/*
 * Builds stint view models for display from the per-car calculation results. GetStintsViewModels
 * walks each non-null calculation result and each of its stints, skipping extrapolated stints, and
 * turns each remaining stint into a StintViewModel through CreateStintViewModel. That method looks
 * up the car, the optional driver, the track status over the stint's time span and the display
 * colour, all for the current session.
 */
using System;
using System.Collections.Generic;
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.IService.Service;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.Client.ObjectData.Entities;
using LorroRix.Client.ObjectData.ViewModel;
using LorroRix.ObjectData;
using LorroRix.ObjectData.WcfMessages;

namespace LorroRix.Client.ModelMetier.Service
{
    public class ServiceStint : Service<LorroRixClientModel>, IServiceStint
    {
        #region Constructors

        public ServiceStint()
        {

        }

        public IEnumerable<StintViewModel> GetStintsViewModels()
        {
            var list = new List<StintViewModel>();
            // On any exception the partially built list is dropped and null is returned instead of
            // an empty list.
            try
            {
                var calculationResults = Mdl.SrvCalcul.CalculResultByCarManager.GetAllCalculationResultNotNull();
                if (!EnumerableTools.IsNullOrEmpty(calculationResults))
                {
                    foreach (CalculationResult calculationResult in calculationResults)
                    {
                        if (!EnumerableTools.IsNullOrEmpty(calculationResult.StintResults))
                        {
                            foreach (StintResult stint in calculationResult.StintResults)
                            {
                                // Only non-extrapolated stints are kept; a stint whose car cannot
                                // be resolved is also left out, because CreateStintViewModel
                                // returns null for it.
                                if (!stint.IsExtrapolatedStint)
                                {
                                    var svm = CreateStintViewModel(calculationResult.CarId, stint);
                                    if (svm != null)
                                        list.Add(svm);
                                }
                            }
                        }
                    }
                }
                return list;
            }
            catch (Exception e)
            {
                Logger.Warn(GetType().Name + " GetStintsViewModels " + e.Message);
                return null;
            }
        }

        public StintViewModel? CreateStintViewModel(long carId, StintResult stint)
        {
            // A null stint or a carId of 0 produces no view model.
            if (stint is null || carId == 0)
                return null;

            Car? car = Mdl.SrvCarDriver.CarMng.GetValue(carId);
            if (car is null)
                return null;
            // A stint without a DriverId gets a null driver rather than being skipped.
            Driver? driver = stint.DriverId.HasValue ? Mdl.SrvCarDriver.DriverMng.GetDriver(stint.DriverId.Value) : null;
            // The track status covers the stint's own interval; for example, a start passing time
            // of 1000 and a duration of 300 query from 1000 to 1300.
            TrackStatus trackStatus = Mdl.SrvRaceItem.GetTrackStatus(Mdl.SrvContextSelector.CurrentSessionId, stint.StintStartPassingtime, stint.StintStartPassingtime + stint.StintDuration);

            var carLocalColor = Mdl.SrvCarDriver.GetCarLocalColor(car?.CarNumber);
            // A local colour set for the car number takes priority over the car's own Color. The
            // chosen value is then passed, with the car id and category, to GetDisplayCarColor.
            string? carColor = carLocalColor ?? car?.Color;

            return new StintViewModel(
                       Mdl.SrvContextSelector.CurrentSessionId,
                       car,
                       Mdl.SrvCarDriver.GetDisplayCarColor(car.Id, carColor, car.Category), driver,
                       stint,
                       trackStatus
                   );
        }
        #endregion
    }
}
