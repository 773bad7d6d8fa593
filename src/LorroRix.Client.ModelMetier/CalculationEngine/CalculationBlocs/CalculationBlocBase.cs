/*
 * Defines one calculation step. Subclasses build up state in CalculateIteration, then write it out
 * in FinalizeCalculation, and can reach the supplied model through Model.
 */
namespace LorroRix.Client.ModelMetier.CalculationEngine.CalculationBlocs
{
    public abstract class CalculationBlocBase
    {
        private LorroRixClientModel _model;

        public abstract void CalculateIteration(CalculationContext ctx);
        public abstract void FinalizeCalculation(CalculationContext ctx);

        public CalculationBlocBase(LorroRixClientModel model)
        {
            _model = model;
        }

        public LorroRixClientModel Model
        {
            get { return _model; }
        }
    }
}
