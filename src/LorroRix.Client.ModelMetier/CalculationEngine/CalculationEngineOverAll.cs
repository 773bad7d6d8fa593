/*
 * Runs calculation blocs across cars instead of laps: each stored non-null per-car result is fed
 * in turn to the blocs registered through AddBlock, and a single overall result is stored and may
 * be announced. The context carries no car (long.MinValue id, null car, NaN lap reference, no
 * drivers), but it does carry session data and the ids of cars with timing data. Blocs must be
 * added before StartCalculation and run in the order added.
 */
using Atom.Core;
using Atom.Mvp;
using LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs;
using LorroRix.Client.ObjectData.Calculation;
using LorroRix.ObjectData;

namespace LorroRix.Client.ModelMetier.CalculationEngine
{
    /// <summary>
    /// Calculation engine processing OverAll (one result per car) instead of lap times.
    /// </summary>
    public class CalculationEngineOverAll : CalculationEngineBase<CalculationResult>
    {
        #region Attributes
        /// <summary>
        /// This is the only bloc list used by this engine's Calculate, and AddBlock is what fills
        /// it.
        /// </summary>
        private List<CalculationBlocBase> _calBlocsOverall = [];
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model"></param>
        public CalculationEngineOverAll(LorroRixClientModel model) : base(model)
        {
        }

        #endregion

        #region ICalculationEngine
        /// <inheritdoc/>
        public override void StartCalculation()
        {
            try
            {
                Session session = _mdl.SessionManager.GetValue(_mdl.SrvContextSelector.CurrentSessionId);
                if (session == null)
                    return;

                bool absoluteLoopTime = _mdl.DataStreamConfigManager.IsAbsoluteLoopTime(_mdl.SrvContextSelector.CurrentSessionId);
                IEnumerable<RaceItem> raceItems = _mdl.SrvRaceItem.GetAllRaceItems(session.Id, _useRaceTimeFilter);

                double movingAverageDurationMs = _mdl.ConfigMng.MovingAverageDeltaLaptime * 1000;

                _ctx = new CalculationContext(long.MinValue, null, session, raceItems,
                                              absoluteLoopTime, movingAverageDurationMs, double.NaN, null);


                // Copies the per-car results into a new list, so the iteration runs over a
                // snapshot.
                _ctx.OverAllResults = new List<CalculationResult>(_mdl.CalculByCarResultManager.GetAllCalculationResultNotNull());
                // Preset with CarId long.MinValue, so the Result check below passes unless a bloc
                // clears it.
                _ctx.Result = new()
                {
                    CarId = long.MinValue,
                };

                // Ids of the session event's cars for which SrvTimes reports data; a null car list
                // gives an empty array.
                _ctx.CarsWithData = _mdl.SrvCarDriver.GetAllCars(session.EventId, false)?.Where(car => HasCarData(car))?.Select(car => car.Id).ToArray() ?? [];

                Calculate(_ctx.OverAllResults, _calBlocsOverall);

                if (_ctx.Result != null)
                {
                    _mdl.CalculationOverallResultManager.SetOverallCalculationResult(_ctx.Result);
                    if (_sendNotification)
                    {
                        _mdl.SendMvpMsg(Service.ServiceMsg.MsgCalculationResults,
                            new CalculationResultArgs(_mdl.CalculationOverallResultManager.GetOverallCalculationResult() ?? new CalculationResult() { CarId = long.MinValue }, false)
                            {
                                IsOverallResult = true
                            }
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                _mdl.Logger.Error("LorroRixClient::StartCalculationLap Error: " + ex.Message);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add a new calculs block to the "Over all" section
        /// </summary>
        /// <param name="calBloc">The calculation bloc</param>
        /// <returns>The same <see cref="CalculationEngineOverAll"/> with the added <paramref name="calBloc"/>. This permit the usage of the Fluent Interface Design. <br/> <br/> Fluent Interface Example : <br/><i>myEngine.AddBlock(myCalBlocA).AddBlock(myCalBlocB);</i></returns>
        internal CalculationEngineOverAll AddBlock(CalculationBlocBase calBloc)
        {
            // Null blocs are ignored, and the order of AddBlock calls is the execution order.
            if (calBloc is not null)
            {
                _calBlocsOverall.Add(calBloc);
            }
            return this;
        }

        /// <inheritdoc/>
        protected override void Calculate(IEnumerable<CalculationResult> result, IEnumerable<CalculationBlocBase> calBlocs)
        {
            // No results or no blocs skips both iteration and finalization.
            if (result.IsNullOrEmpty() || calBlocs.IsNullOrEmpty())
            {
                return;
            }

            try
            {
                _ctx.CurrentOverAllResult = null;

                foreach (CalculationResult res in result)
                {
                    // Every bloc sees each car's result in turn through CurrentOverAllResult, then
                    // all blocs finalize once.
                    _ctx.CurrentOverAllResult = res;
                    foreach (CalculationBlocBase calBloc in calBlocs)
                    {
                        calBloc.CalculateIteration(_ctx);
                    }
                }

                foreach (CalculationBlocBase calBloc in calBlocs)
                {
                    calBloc.FinalizeCalculation(_ctx);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged here, and StartCalculation still stores whatever Result the
                // context holds.
                _mdl.Logger.Error("LorroRixClient::StartCalculationOverAll Error: " + ex.Message);
            }
        }

        private bool HasCarData(Car car)
        {
            return _mdl.SrvTimes.CarHasData(car.Id);
        }
        #endregion
    }
}
